using System;
using System.Collections.Generic;
using SearchSettings = GALRALIX.DatabaseModel.Database.SearchSettings;

namespace Model.Data
{
	/// <summary>
	/// One search run: a copy of the settings it ran with, when it ran, and the items it found
	/// (tree items and bookmarks).
	/// </summary>
	public class FindResult
	{
		private SearchSettings searchSettings_;
		private string creationTime_;
		private List<AbstractItemModel> nodes_ = new List<AbstractItemModel>();

		public FindResult(SearchSettings searchSettings)
		{
			searchSettings_ = searchSettings;
			creationTime_ = DateTime.Now.ToString();
		}

		public SearchSettings SearchSettings
		{
			get { return searchSettings_; }
		}

		public string CreationTime
		{
			get { return creationTime_; }
			set { creationTime_ = value; }
		}

		public List<AbstractItemModel> Nodes
		{
			get { return nodes_; }
		}

		public int CountResults
		{
			get { return nodes_.Count; }
		}
	}
}

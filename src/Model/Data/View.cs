using System;
using System.Collections;
using System.Collections.Generic;
using SearchSettings = GALRALIX.DatabaseModel.Database.SearchSettings;

namespace Model.Data
{
	/// <summary>
	/// How the open case is viewed: the search settings, the kept search results and the grid
	/// column settings of each table (by the table's ID).
	/// </summary>
	public class View
	{
		private SearchSettings searchSettings_ = new SearchSettings();
		private List<FindResult> findResults_ = new List<FindResult>();
		private Dictionary<int, ArrayList> gridColumnsSettings_ = new Dictionary<int, ArrayList>();

		public SearchSettings SearchSettings
		{
			get { return searchSettings_; }
			set { searchSettings_ = value; }
		}

		public List<FindResult> FindResults
		{
			get { return findResults_; }
		}

		/// <summary>
		/// Keeps the column settings (GridColumnSettings, in display order) of node's grid.
		/// </summary>
		public void AddNodeSettings(TreeItem node, ArrayList columnSettings)
		{
			if (node == null)
			{
				return;
			}
			gridColumnsSettings_[node.ID] = columnSettings;
		}

		/// <summary>
		/// The column settings kept for node's grid, or null.
		/// </summary>
		public ArrayList GridColumnsSettings(TreeItem node)
		{
			ArrayList settings;
			if (node != null && gridColumnsSettings_.TryGetValue(node.ID, out settings))
			{
				return settings;
			}
			return null;
		}

		/// <summary>
		/// Forgets the results and grid settings of the closed case.
		/// </summary>
		public void Clear()
		{
			findResults_.Clear();
			gridColumnsSettings_.Clear();
		}
	}
}

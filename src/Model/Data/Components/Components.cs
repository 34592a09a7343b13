using System;
using Model.Data.Sorter;

namespace Model.Data.Components
{
	/// <summary>
	/// The parts of a case that sit beside the tree: bookmarks, attachments, case info and the
	/// sorter results.
	/// </summary>
	public abstract class Components
	{
		public abstract BookmarksComponent Bookmarks { get; }
		public abstract AttachmentsComponent Attachments { get; }
		public abstract CaseInfoComponent CaseInfo { get; }
		public abstract SorterComponent Sorter { get; }
	}
}

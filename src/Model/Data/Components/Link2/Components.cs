using System;
using Model.Data.Sorter;

namespace Model.Data.Components.Link2
{
	/// <summary>
	/// Components of a Link2 workspace: it has no bookmarks, attachments or sorter, and keeps the
	/// case information of each case with the case (DatabaseWrapper.SetCaseInfo), so every
	/// component is null.
	/// </summary>
	public class Components : Model.Data.Components.Components
	{
		public override BookmarksComponent Bookmarks
		{
			get { return null; }
		}

		public override AttachmentsComponent Attachments
		{
			get { return null; }
		}

		public override CaseInfoComponent CaseInfo
		{
			get { return null; }
		}

		public override SorterComponent Sorter
		{
			get { return null; }
		}
	}
}

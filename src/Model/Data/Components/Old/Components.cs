using System;
using Model.Data.Sorter;

namespace Model.Data.Components.Old
{
	/// <summary>
	/// Components of the old (read-only) case format. Bookmarks and case info are kept in
	/// memory for the session; nothing is written back to the old file.
	/// </summary>
	public class Components : Model.Data.Components.Components
	{
		private Model.Data.Storage.Old.StorageModel model_ = null;
		private AttachmentsComponent attachments_ = new AttachmentsComponent(null);
		private BookmarksComponent bookmarks_ = new BookmarksComponent();
		private CaseInfoComponent caseInfo_ = new CaseInfoComponent();
		private SorterComponent sorter_ = new SorterComponent();

		public void SetModel(Model.Data.Storage.Old.StorageModel model)
		{
			model_ = model;
			attachments_.SetModel(model);
		}

		public override Model.Data.Components.BookmarksComponent Bookmarks
		{
			get { return bookmarks_; }
		}

		public override Model.Data.Components.AttachmentsComponent Attachments
		{
			get { return attachments_; }
		}

		public override Model.Data.Components.CaseInfoComponent CaseInfo
		{
			get { return caseInfo_; }
		}

		public override SorterComponent Sorter
		{
			get { return sorter_; }
		}
	}
}

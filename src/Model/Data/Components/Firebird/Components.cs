using System;
using Model.Data.Sorter;
using Model.Data.Storage.Firebird;

namespace Model.Data.Components.Firebird
{
	/// <summary>
	/// Components of the main case storage: bookmarks, attachments, case info and the sorter
	/// results kept in the case database.
	/// </summary>
	public class Components : Model.Data.Components.Components
	{
		private StorageModel model_ = null;
		private BookmarksComponent bookmarks_ = new BookmarksComponent();
		private AttachmentsComponent attachments_ = new AttachmentsComponent();
		private CaseInfoComponent caseInfo_ = new CaseInfoComponent();
		private SorterComponent sorter_ = new SorterComponent();

		public void SetModel(StorageModel model)
		{
			model_ = model;
			bookmarks_.SetModel(model);
			attachments_.SetModel(model);
			caseInfo_.SetModel(model);
			sorter_.SetModel(model);
		}

		/// <summary>
		/// Forgets what was read from the case, so the next case is read afresh.
		/// </summary>
		public void Reset()
		{
			bookmarks_.Reset();
			attachments_.Reset();
			caseInfo_.Reset();
			sorter_.Reset();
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

		public override Model.Data.Sorter.SorterComponent Sorter
		{
			get { return sorter_; }
		}
	}
}

using System;
using System.Collections.Generic;
using Model.Data.Storage.Firebird;

namespace Model.Data.Components.Firebird
{
	/// <summary>
	/// Bookmarks kept in the case database, read on first use after a case is opened.
	/// </summary>
	public class BookmarksComponent : Model.Data.Components.BookmarksComponent
	{
		private StorageModel model_ = null;
		private bool loaded_ = false;

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		public void Reset()
		{
			bookmarks_.Clear();
			loaded_ = false;
		}

		private void Load()
		{
			if (!loaded_ && model_ != null && model_.IsOpen)
			{
				loaded_ = true;
				bookmarks_.AddRange(FirebirdCaseWrapper.LoadBookmarks(model_));
			}
		}

		public override int Count
		{
			get
			{
				Load();
				return bookmarks_.Count;
			}
		}

		public override Bookmark Add(Bookmark bookmark)
		{
			Load();
			FirebirdCaseWrapper.InsertBookmark(model_, bookmark);
			bookmarks_.Add(bookmark);
			OnBookmarkAdded(bookmark);
			return bookmark;
		}

		public override Bookmark Update(Bookmark bookmark)
		{
			Load();
			FirebirdCaseWrapper.UpdateBookmark(model_, bookmark);
			OnBookmarkUpdated(bookmark);
			return bookmark;
		}

		public override void Delete(Bookmark bookmark)
		{
			Load();
			FirebirdCaseWrapper.DeleteBookmark(model_, bookmark);
			bookmarks_.Remove(bookmark);
			OnBookmarkDeleted(bookmark);
		}

		protected override IEnumerator<Bookmark> GetCustomEnumerator()
		{
			Load();
			return new List<Bookmark>(bookmarks_).GetEnumerator();
		}
	}
}

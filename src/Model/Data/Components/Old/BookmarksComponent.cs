using System;

namespace Model.Data.Components.Old
{
	/// <summary>
	/// Bookmarks on an old-format case, kept in memory for the session.
	/// </summary>
	public class BookmarksComponent : Model.Data.Components.BookmarksComponent
	{
		public override Bookmark Add(Bookmark bookmark)
		{
			bookmarks_.Add(bookmark);
			OnBookmarkAdded(bookmark);
			return bookmark;
		}

		public override Bookmark Update(Bookmark bookmark)
		{
			OnBookmarkUpdated(bookmark);
			return bookmark;
		}

		public override void Delete(Bookmark bookmark)
		{
			bookmarks_.Remove(bookmark);
			OnBookmarkDeleted(bookmark);
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace Model.Data.Components
{
	/// <summary>
	/// Bookmarks of the case, in the order last chosen by one of the SortBy methods.
	/// </summary>
	public abstract class BookmarksComponent : IEnumerable<Bookmark>, IEnumerable
	{
		public delegate void BookmarkEventHandler(Bookmark bookmark);
		public event BookmarkEventHandler BookmarkAdded;
		public event BookmarkEventHandler BookmarkUpdated;
		public event BookmarkEventHandler BookmarkDeleted;

		protected List<Bookmark> bookmarks_ = new List<Bookmark>();

		public abstract Bookmark Add(Bookmark bookmark);
		public abstract Bookmark Update(Bookmark bookmark);
		public abstract void Delete(Bookmark bookmark);

		public virtual int Count
		{
			get { return bookmarks_.Count; }
		}

		/// <summary>
		/// Bookmarks set on the given tree item.
		/// </summary>
		public virtual List<Bookmark> Nodes(TreeItem node)
		{
			List<Bookmark> result = new List<Bookmark>();
			foreach (Bookmark bookmark in this)
			{
				if (bookmark.Node == node)
				{
					result.Add(bookmark);
				}
			}
			return result;
		}

		public void SortByName()
		{
			bookmarks_.Sort(delegate(Bookmark a, Bookmark b) { return string.Compare(a.Title, b.Title); });
		}

		public void SortByNodeName()
		{
			bookmarks_.Sort(delegate(Bookmark a, Bookmark b) { return string.Compare(NodeName(a), NodeName(b)); });
		}

		public void SortByDescription()
		{
			bookmarks_.Sort(delegate(Bookmark a, Bookmark b) { return string.Compare(a.Description, b.Description); });
		}

		public void SortBySelection()
		{
			bookmarks_.Sort(delegate(Bookmark a, Bookmark b) { return a.Selection.Start.CompareTo(b.Selection.Start); });
		}

		public void SortByCreationTime()
		{
			bookmarks_.Sort(delegate(Bookmark a, Bookmark b) { return a.CreationTime.CompareTo(b.CreationTime); });
		}

		public void SortByLastEditedTime()
		{
			bookmarks_.Sort(delegate(Bookmark a, Bookmark b) { return a.LastEditedTime.CompareTo(b.LastEditedTime); });
		}

		private static string NodeName(Bookmark bookmark)
		{
			return bookmark.Node != null && bookmark.Node.GetPath() != null ? bookmark.Node.GetPath().FullBaseName : string.Empty;
		}

		protected virtual IEnumerator<Bookmark> GetCustomEnumerator()
		{
			return bookmarks_.GetEnumerator();
		}

		public IEnumerator<Bookmark> GetEnumerator()
		{
			return GetCustomEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetCustomEnumerator();
		}

		protected void OnBookmarkAdded(Bookmark bookmark)
		{
			if (BookmarkAdded != null)
			{
				BookmarkAdded(bookmark);
			}
		}

		protected void OnBookmarkUpdated(Bookmark bookmark)
		{
			if (BookmarkUpdated != null)
			{
				BookmarkUpdated(bookmark);
			}
		}

		protected void OnBookmarkDeleted(Bookmark bookmark)
		{
			if (BookmarkDeleted != null)
			{
				BookmarkDeleted(bookmark);
			}
		}
	}
}

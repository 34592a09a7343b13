using System.Collections;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	/// Bookmarks under a bookmark.
	/// </summary>
	public class BookmarksCollection : CollectionBase
	{
		public Bookmark this[int index]
		{
			get { return (Bookmark)List[index]; }
			set { List[index] = value; }
		}

		public int Add(Bookmark bookmark)
		{
			return List.Add(bookmark);
		}

		public void Remove(Bookmark bookmark)
		{
			List.Remove(bookmark);
		}
	}
}

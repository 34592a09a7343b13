using System.Xml.Serialization;
using GALRALIX.DatabaseModel.Collections;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// A bookmark on a node; the view's root bookmark holds the others in Nodes.
	/// </summary>
	public class Bookmark
	{
		private string title_ = string.Empty;
		private string description_ = string.Empty;
		private Node node_;
		private BookmarksCollection nodes_ = new BookmarksCollection();

		public Bookmark()
		{
		}

		public Bookmark(string title)
		{
			title_ = title;
		}

		public string Title
		{
			get { return title_; }
			set { title_ = value; }
		}

		public string Description
		{
			get { return description_; }
			set { description_ = value; }
		}

		/// <summary>
		/// The bookmarked node. Stored as a copy and bound again to the live node of the same id
		/// when the view is loaded.
		/// </summary>
		public Node Node
		{
			get { return node_; }
			set { node_ = value; }
		}

		public BookmarksCollection Nodes
		{
			get { return nodes_; }
		}

		/// <summary>
		/// Same title on the same node.
		/// </summary>
		public bool EqualsValue(Bookmark bookmark)
		{
			if (bookmark == null)
				return false;
			int id = node_ == null ? 0 : node_.id;
			int otherId = bookmark.node_ == null ? 0 : bookmark.node_.id;
			return title_ == bookmark.title_ && id == otherId;
		}
	}
}

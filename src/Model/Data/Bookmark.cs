using System;

namespace Model.Data
{
	/// <summary>
	/// A mark on a tree item, optionally on one of its cells and on a range of its data.
	/// </summary>
	public class Bookmark : AbstractItemModel
	{
		protected int id_;
		protected string title_;
		protected string description_ = string.Empty;
		protected TreeItem node_;
		protected AbstractItemModel value_;
		protected Selection selection_ = Selection.Empty;
		protected DateTime creationTime_ = DateTime.Now;
		protected DateTime lastEditedTime_ = DateTime.Now;

		public Bookmark(int id, TreeItem node, AbstractItemModel value, string title)
			: base(null, Meaning.Undefined, ModelType.Bookmark, DataType.None)
		{
			id_ = id;
			node_ = node;
			value_ = value;
			title_ = title == null ? string.Empty : title;
		}

		public virtual int ID
		{
			get { return id_; }
		}

		public virtual string Title
		{
			get { return title_; }
			set { title_ = value; lastEditedTime_ = DateTime.Now; }
		}

		public virtual string Description
		{
			get { return description_; }
			set { description_ = value; lastEditedTime_ = DateTime.Now; }
		}

		/// <summary>
		/// Tree item the bookmark points to.
		/// </summary>
		public virtual TreeItem Node
		{
			get { return node_; }
			set { node_ = value; }
		}

		/// <summary>
		/// The cell the bookmark points to, or null when it marks the whole item.
		/// </summary>
		public virtual AbstractItemModel Value
		{
			get { return value_; }
			set { value_ = value; }
		}

		public virtual Selection Selection
		{
			get { return selection_; }
			set { selection_ = value; lastEditedTime_ = DateTime.Now; }
		}

		public override Properties Properties
		{
			get { return properties_; }
			set { properties_ = value; }
		}

		public virtual DateTime CreationTime
		{
			get { return creationTime_; }
			set { creationTime_ = value; }
		}

		public virtual DateTime LastEditedTime
		{
			get { return lastEditedTime_; }
			set { lastEditedTime_ = value; }
		}

		public override int SubItemsCount
		{
			get { return 0; }
		}

		public override bool CanFetchMore()
		{
			return false;
		}

		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
		}

		public override string ToString()
		{
			return title_;
		}
	}
}

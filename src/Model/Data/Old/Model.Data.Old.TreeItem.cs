namespace Model.Data.Old
{
	using System;
	using System.Collections.Generic;

	using GALRALIX.DatabaseModel.Database;
	using Model.Data.Storage.Old;

	/// <summary>
	/// Folder item of the shared item model over one Node of the old database. Its children
	/// are built from the node's sub-nodes: folders become TreeItems, the rest Binaries. The old
	/// format is read-only, so adding and removing children is refused.
	/// </summary>
	public class TreeItem : Model.Data.TreeItem
	{
		private static readonly Random random_ = new Random();
		private StorageModel model_;
		private Node node_;
		private List<AbstractItemModel> children_ = null;

		public TreeItem(StorageModel model, Node node, Model.Data.TreeItem parent, string title, Meaning meaning, DataType type)
			: base(parent, meaning, type)
		{
			model_ = model;
			node_ = node;
			lock (random_)
				id_ = random_.Next();
			treePath_ = new TreePath(id_, title);
			if (parent != null)
			{
				treePath_.AddParent(parent.GetPath());
			}
			icon_ = meaning == Meaning.Device ? IconType.Phone : IconType.Folder;
		}

		public Node Node
		{
			get { return node_; }
		}

		private List<AbstractItemModel> Children
		{
			get
			{
				if (children_ == null)
				{
					children_ = new List<AbstractItemModel>();
					if (node_ != null)
					{
						foreach (Node child in node_.Nodes)
						{
							if (child.IsFolder())
							{
								Meaning meaning = Meaning == Meaning.Root ? Meaning.Device : Meaning.Folder;
								children_.Add(new TreeItem(model_, child, this, child.Title, meaning, DataType.None));
							}
							else if (child.DataEntity is GridValue)
							{
								children_.Add(new Table(model_, child, this, child.Title));
							}
							else
							{
								children_.Add(Binary.FromData(model_, child, this, child.Title, IconType.Binary, DataType.Binary, CheckState.Unchecked));
							}
						}
					}
				}
				return children_;
			}
		}

		public override bool HasChildren()
		{
			return Children.Count > 0;
		}

		public override void AddChild(AbstractItemModel child)
		{
			throw new NotSupportedException();
		}

		public override void RemoveChild(AbstractItemModel child)
		{
			throw new NotSupportedException();
		}

		public override AbstractItemModel ExpandPath(TreePath path)
		{
			throw new NotSupportedException();
		}

		public override void Commit()
		{
		}

		public override int SubItemsCount
		{
			get { return Children.Count; }
		}

		public override bool CanFetchMore()
		{
			return false;
		}

		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
			throw new NotSupportedException();
		}

		public override Model.Data.Properties Properties
		{
			get
			{
				if (properties_ == null)
				{
					properties_ = new Properties(node_);
				}
				return properties_;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		protected override IEnumerator<AbstractItemModel> GetCustomEnumerator()
		{
			return Children.GetEnumerator();
		}
	}
}

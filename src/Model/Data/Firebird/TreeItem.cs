using System;
using System.Collections.Generic;

using Model.Data.Storage.Firebird;

namespace Model.Data.Firebird
{
	/// <summary>
	/// Folder-like item of the main case storage (root, device, folder...). Its children are
	/// kept in memory as loaded at open or added through the factory; every change is written to
	/// the case database at once.
	/// </summary>
	public class TreeItem : Model.Data.TreeItem
	{
		private StorageModel model_;
		private List<Model.Data.TreeItem> children_ = new List<Model.Data.TreeItem>();

		public TreeItem(StorageModel model, int id, Model.Data.TreeItem parent, string title, Meaning meaning, IconType icon)
			: base(parent, meaning, DataType.None)
		{
			model_ = model;
			id_ = id;
			icon_ = icon;
			treePath_ = new TreePath(id, title);
			if (parent != null)
			{
				treePath_.AddParent(parent.GetPath());
			}
			treePath_.SetName += new TreePath.SetNameEventHandler(TreePath_SetName);
		}

		internal List<Model.Data.TreeItem> Children
		{
			get { return children_; }
		}

		public override bool HasChildren()
		{
			return children_.Count > 0;
		}

		/// <summary>
		/// Links an item created by the factory (already stored) as the last child.
		/// </summary>
		public override void AddChild(AbstractItemModel child)
		{
			children_.Add(child as Model.Data.TreeItem);
		}

		/// <summary>
		/// Deletes the child with its whole subtree from the case, between NodeDeleting and
		/// NodeDeleted.
		/// </summary>
		public override void RemoveChild(AbstractItemModel child)
		{
			Model.Data.TreeItem item = child as Model.Data.TreeItem;
			if (item == null || !children_.Contains(item))
			{
				return;
			}
			model_.OnNodeDeleting(item);
			FirebirdCaseWrapper.DeleteItem(model_, item);
			children_.Remove(item);
			model_.Changed(true);
			model_.OnNodeDeleted(item);
		}

		/// <summary>
		/// The direct child with the same title as path, or null.
		/// </summary>
		public override AbstractItemModel ExpandPath(TreePath path)
		{
			foreach (Model.Data.TreeItem child in children_)
			{
				if (child.GetPath().FullBaseName == path.FullBaseName)
				{
					return child;
				}
			}
			return null;
		}

		public override void Commit()
		{
		}

		public override int SubItemsCount
		{
			get { return children_.Count; }
		}

		public override bool CanFetchMore()
		{
			return false;
		}

		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
			throw new NotSupportedException("All children are loaded.");
		}

		public override IconType Icon
		{
			get { return icon_; }
			set
			{
				icon_ = value;
				FirebirdCaseWrapper.UpdateItem(model_, id_, FirebirdCaseWrapper.ItemIcon, (int)value);
			}
		}

		public override CheckState CheckState
		{
			get { return checkState_; }
			set
			{
				checkState_ = value;
				FirebirdCaseWrapper.UpdateItem(model_, id_, FirebirdCaseWrapper.ItemCheckState, (short)value);
			}
		}

		public override InternalInfo InternalInfo
		{
			get { return internalInfo_; }
			set
			{
				internalInfo_ = value;
				FirebirdCaseWrapper.UpdateItem(model_, id_, FirebirdCaseWrapper.ItemPluginId, value == null ? (object)null : value.PluginId);
			}
		}

		public override Hashes Hashes
		{
			get { return hashes_; }
			set
			{
				hashes_ = value;
				FirebirdCaseWrapper.UpdateHashes(model_, id_, value);
			}
		}

		public override Model.Data.Properties Properties
		{
			get
			{
				if (properties_ == null)
				{
					properties_ = id_ < 0 ? new Model.Data.Properties() : new Properties(model_, id_);
				}
				return properties_;
			}
			set { properties_ = value; }
		}

		internal void SetLoaded(CheckState checkState, InternalInfo internalInfo, Hashes hashes)
		{
			checkState_ = checkState;
			internalInfo_ = internalInfo;
			hashes_ = hashes;
		}

		protected override IEnumerator<AbstractItemModel> GetCustomEnumerator()
		{
			// A copy, so that a child can be removed while the children are enumerated.
			return new List<AbstractItemModel>(children_).GetEnumerator();
		}

		private void TreePath_SetName(string name)
		{
			FirebirdCaseWrapper.UpdateItem(model_, id_, FirebirdCaseWrapper.ItemTitle, name);
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace Model.Data
{
	/// <summary>
	/// Node of the case tree (root, device, folder, table or binary). Its children are
	/// enumerated through the backend's enumerator.
	/// </summary>
	public abstract class TreeItem : AbstractItemModel, IEnumerable<AbstractItemModel>, IEnumerable
	{
		protected int id_ = -1;
		protected TreePath treePath_ = null;
		protected Hashes hashes_ = null;
		protected InternalInfo internalInfo_ = null;
		protected IconType icon_ = IconType.None;

		public TreeItem(TreeItem parent)
			: base(parent, Meaning.Undefined, ModelType.TreeItem, DataType.None)
		{
		}

		public TreeItem(TreeItem parent, Meaning meaning, DataType dataType)
			: base(parent, meaning, ModelType.TreeItem, dataType)
		{
		}

		public virtual int ID
		{
			get { return id_; }
		}

		public virtual TreePath GetPath()
		{
			return treePath_;
		}

		public virtual Hashes Hashes
		{
			get { return hashes_; }
			set { hashes_ = value; }
		}

		public virtual InternalInfo InternalInfo
		{
			get { return internalInfo_; }
			set { internalInfo_ = value; }
		}

		public virtual IconType Icon
		{
			get { return icon_; }
			set { icon_ = value; }
		}

		public abstract bool HasChildren();
		public abstract void AddChild(AbstractItemModel child);
		public abstract void RemoveChild(AbstractItemModel child);
		public abstract AbstractItemModel ExpandPath(TreePath path);
		public abstract void Commit();
		protected abstract IEnumerator<AbstractItemModel> GetCustomEnumerator();

		public IEnumerator<AbstractItemModel> GetEnumerator()
		{
			return GetCustomEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetCustomEnumerator();
		}

		public override string ToString()
		{
			return treePath_ != null ? treePath_.FullBaseName : base.ToString();
		}
	}
}

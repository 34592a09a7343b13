using System.Collections.Generic;

namespace Model.Data.Sorter
{
	/// <summary>
	/// A sorted item: the case item it points to (or none for a category row, id -1), the
	/// detection that put it into its category, and the parts found inside its stream as sub
	/// nodes. ThumbnailName is the key of its thumbnail in the sorter component's streams.
	/// </summary>
	public class NodeLink
	{
		private int id_;
		private TreeItem treeNode_;
		private NodeLink parent_;
		private string name_;
		private DetectInfo detectInfo_;
		private string thumbnailName_;
		private SorterComponent sorter_;
		private List<NodeLink> subNodes_ = new List<NodeLink>();

		public NodeLink(int id, TreeItem treeNode, NodeLink parent, string name, DetectInfo detectInfo, string thumbnailName, SorterComponent sorter)
		{
			id_ = id;
			treeNode_ = treeNode;
			parent_ = parent;
			name_ = name;
			detectInfo_ = detectInfo;
			thumbnailName_ = thumbnailName;
			sorter_ = sorter;
			if (parent_ != null)
			{
				parent_.subNodes_.Add(this);
			}
		}

		public int ID
		{
			get { return id_; }
		}

		public TreeItem TreeNode
		{
			get { return treeNode_; }
		}

		public NodeLink Parent
		{
			get { return parent_; }
		}

		public string Name
		{
			get { return name_; }
		}

		public DetectInfo DetectInfo
		{
			get { return detectInfo_; }
		}

		public CategoryType CategoryID
		{
			get { return detectInfo_ != null ? detectInfo_.CategoryID : CategoryType.None; }
		}

		public string ThumbnailName
		{
			get { return thumbnailName_; }
		}

		public SorterComponent Sorter
		{
			get { return sorter_; }
		}

		public bool HasChildren
		{
			get { return subNodes_.Count > 0; }
		}

		public List<NodeLink> SubNodes
		{
			get { return subNodes_; }
		}

		public override string ToString()
		{
			return name_;
		}
	}
}

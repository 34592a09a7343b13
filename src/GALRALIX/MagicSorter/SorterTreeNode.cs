using GlacialComponents.Controls.GlacialTreeList;
using Model.Data.Sorter;

namespace GALRALIX.MagicSorter
{
	/// <summary>
	/// A row of the sorter pane: a category (link id -1) or a sorted item, captioned by the
	/// link's name.
	/// </summary>
	public class SorterTreeNode : GTLTreeNode
	{
		private NodeLink nodeLink_;

		public SorterTreeNode(NodeLink nodeLink)
		{
			nodeLink_ = nodeLink;
			Text = nodeLink != null ? nodeLink.Name : string.Empty;
			Tag = nodeLink;
		}

		public NodeLink NodeLink
		{
			get { return nodeLink_; }
		}
	}
}

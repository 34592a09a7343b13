// Stand-in for the nodes and sub-items of the commercial GlacialTreeList library (not served): a node is
// one row, its sub-items are the texts of the columns (sub-item 0 is the node's Text), and its Nodes are
// the rows below it, shown while it is expanded.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace GlacialComponents.Controls.GlacialTreeList
{
	public class GTLSubItem
	{
		private string text_ = string.Empty;

		public GTLSubItem()
		{
			Span = 1;
		}

		public GTLSubItem(string text) : this()
		{
			text_ = text ?? string.Empty;
		}

		internal GTLTreeNode Node { get; set; }

		public string Text
		{
			get { return text_; }
			set
			{
				text_ = value ?? string.Empty;
				if (Node != null)
					Node.Invalidate();
			}
		}

		/// <summary>Font of this text; null takes the column's or the tree's.</summary>
		public Font Font { get; set; }

		/// <summary>How many columns the text covers.</summary>
		public int Span { get; set; }

		/// <summary>
		/// Width the text needs in its column: in the first column together with the node's indent,
		/// expand glyph, check box and image.
		/// </summary>
		public int LastMaxWidth
		{
			get
			{
				GlacialTreeList tree = Node != null ? Node.TreeList : null;
				int index = Node != null ? Node.SubItems.IndexOf(this) : -1;
				Font font = tree != null ? tree.FontOf(this, index) : Control.DefaultFont;
				int width = TextRenderer.MeasureText(text_, font).Width + 2 * GlacialTreeList.TextPadding;
				if (index == 0 && tree != null)
					width += tree.TextOffset(Node);
				return width;
			}
		}
	}

	public class GTLSubItemCollection : CollectionBase
	{
		private readonly GTLTreeNode node_;

		internal GTLSubItemCollection(GTLTreeNode node)
		{
			node_ = node;
		}

		public GTLSubItem this[int index]
		{
			get { return (GTLSubItem)List[index]; }
		}

		/// <summary>The sub-item under the tree's column of that Name; throws when there is none.</summary>
		public GTLSubItem this[string columnName]
		{
			get
			{
				int index = node_.TreeList != null ? node_.TreeList.Columns.IndexOf(columnName) : -1;
				if (index < 0)
					throw new ArgumentException("No column named " + columnName, "columnName");
				return this[index];
			}
		}

		internal int Add(GTLSubItem item)
		{
			return List.Add(item);
		}

		public GTLSubItem Add(string text)
		{
			GTLSubItem item = new GTLSubItem(text);
			List.Add(item);
			return item;
		}

		internal int IndexOf(GTLSubItem item)
		{
			return List.IndexOf(item);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			((GTLSubItem)value).Node = node_;
			node_.Invalidate();
		}
	}

	public class GTLTreeNode
	{
		private CheckState checkState_ = CheckState.Unchecked;
		private bool expanded_;
		private bool selected_;

		public GTLTreeNode()
		{
			SubItems = new GTLSubItemCollection(this);
			SubItems.Add(new GTLSubItem());
			Nodes = new GTLTreeNodeCollection(null, this);
			ImageIndex = -1;
			SelectedImageIndex = -1;
		}

		public GTLTreeNode(GTLSubItem[] subItems)
		{
			SubItems = new GTLSubItemCollection(this);
			foreach (GTLSubItem item in subItems)
				SubItems.Add(item ?? new GTLSubItem());
			if (SubItems.Count == 0)
				SubItems.Add(new GTLSubItem());
			Nodes = new GTLTreeNodeCollection(null, this);
			ImageIndex = -1;
			SelectedImageIndex = -1;
		}

		/// <summary>The collection holding this node (null while it is in none).</summary>
		internal GTLTreeNodeCollection Owner { get; set; }

		public GTLSubItemCollection SubItems { get; private set; }

		public GTLTreeNodeCollection Nodes { get; private set; }

		/// <summary>The text of the first column.</summary>
		public string Text
		{
			get { return SubItems[0].Text; }
			set { SubItems[0].Text = value; }
		}

		public object Tag { get; set; }

		/// <summary>Image list index of the node's image; -1 takes the tree's ImageIndex.</summary>
		public int ImageIndex { get; set; }

		/// <summary>Image index while the node is selected; -1 keeps ImageIndex.</summary>
		public int SelectedImageIndex { get; set; }

		/// <summary>Row background; Color.Empty uses the tree's.</summary>
		public Color BackColor { get; set; }

		public GTLTreeNode ParentNode
		{
			get { return Owner != null ? Owner.OwnerNode : null; }
		}

		/// <summary>The tree list that shows the node (through its parents), or null.</summary>
		public GlacialTreeList TreeList
		{
			get { return Owner != null ? Owner.TreeList : null; }
		}

		/// <summary>Depth below the top level (0 for a top-level node).</summary>
		internal int Level
		{
			get
			{
				int level = 0;
				for (GTLTreeNode parent = ParentNode; parent != null; parent = parent.ParentNode)
					level++;
				return level;
			}
		}

		/// <summary>The check box state; a change raises the tree's AfterCheck.</summary>
		public CheckState CheckState
		{
			get { return checkState_; }
			set
			{
				if (checkState_ == value)
					return;
				checkState_ = value;
				GlacialTreeList tree = TreeList;
				if (tree != null)
					tree.OnNodeChecked(this);
			}
		}

		public bool Checked
		{
			get { return checkState_ == CheckState.Checked; }
			set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		}

		public bool IsExpanded
		{
			get { return expanded_; }
		}

		/// <summary>Shows the child nodes; raises the tree's AfterExpand.</summary>
		public void Expand()
		{
			if (expanded_)
				return;
			expanded_ = true;
			GlacialTreeList tree = TreeList;
			if (tree != null)
				tree.OnNodeExpandedChanged(this);
		}

		/// <summary>Hides the child nodes; raises the tree's AfterCollapse.</summary>
		public void Collapse()
		{
			if (!expanded_)
				return;
			expanded_ = false;
			GlacialTreeList tree = TreeList;
			if (tree != null)
				tree.OnNodeExpandedChanged(this);
		}

		/// <summary>Whether the node is selected; selecting one node of a single-select tree unselects the others.</summary>
		public bool Selected
		{
			get { return selected_; }
			set
			{
				if (selected_ == value)
					return;
				GlacialTreeList tree = TreeList;
				if (value && tree != null && !tree.MultiSelect)
					tree.UnselectAll();
				selected_ = value;
				if (tree != null)
					tree.Invalidate();
			}
		}

		internal void SetSelected(bool value)
		{
			selected_ = value;
		}

		/// <summary>Takes the node out of the collection holding it.</summary>
		public void Remove()
		{
			if (Owner != null)
				Owner.Remove(this);
		}

		/// <summary>All nodes below this one, depth first.</summary>
		public ArrayList GetAllChildNodes()
		{
			ArrayList result = new ArrayList();
			foreach (GTLTreeNode node in Nodes)
			{
				result.Add(node);
				result.AddRange(node.GetAllChildNodes());
			}
			return result;
		}

		internal void Invalidate()
		{
			GlacialTreeList tree = TreeList;
			if (tree != null)
				tree.Invalidate();
		}
	}

	public class GTLTreeNodeCollection : CollectionBase
	{
		private readonly GlacialTreeList tree_;

		internal GTLTreeNodeCollection(GlacialTreeList tree, GTLTreeNode ownerNode)
		{
			tree_ = tree;
			OwnerNode = ownerNode;
		}

		/// <summary>The node whose children these are; null for the tree's top level.</summary>
		internal GTLTreeNode OwnerNode { get; private set; }

		internal GlacialTreeList TreeList
		{
			get { return tree_ ?? (OwnerNode != null ? OwnerNode.TreeList : null); }
		}

		public GTLTreeNode this[int index]
		{
			get { return (GTLTreeNode)List[index]; }
		}

		public int Add(GTLTreeNode node)
		{
			return List.Add(node);
		}

		/// <summary>Adds a node with the given text and returns it.</summary>
		public GTLTreeNode Add(string text)
		{
			GTLTreeNode node = new GTLTreeNode();
			node.Text = text;
			List.Add(node);
			return node;
		}

		public void Remove(GTLTreeNode node)
		{
			List.Remove(node);
		}

		internal int IndexOf(GTLTreeNode node)
		{
			return List.IndexOf(node);
		}

		internal void Sort(Comparison<GTLTreeNode> comparison)
		{
			ArrayList nodes = new ArrayList(InnerList);
			GTLTreeNode[] sorted = (GTLTreeNode[])nodes.ToArray(typeof(GTLTreeNode));
			// Stable, so rows with equal texts keep their order.
			int[] order = new int[sorted.Length];
			for (int i = 0; i < order.Length; i++)
				order[i] = i;
			Array.Sort(order, (a, b) =>
			{
				int result = comparison(sorted[a], sorted[b]);
				return result != 0 ? result : a.CompareTo(b);
			});
			InnerList.Clear();
			foreach (int i in order)
				InnerList.Add(sorted[i]);
		}

		protected override void OnInsert(int index, object value)
		{
			GTLTreeNode node = (GTLTreeNode)value;
			if (node.Owner != null && node.Owner != this)
				node.Owner.Remove(node);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			((GTLTreeNode)value).Owner = this;
			Changed();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			GTLTreeNode node = (GTLTreeNode)value;
			GlacialTreeList tree = TreeList;
			node.Owner = null;
			if (tree != null)
				tree.OnNodeRemoved(node);
			Changed();
		}

		protected override void OnClear()
		{
			GlacialTreeList tree = TreeList;
			foreach (GTLTreeNode node in InnerList)
			{
				node.Owner = null;
				if (tree != null)
					tree.OnNodeRemoved(node);
			}
		}

		protected override void OnClearComplete()
		{
			Changed();
		}

		private void Changed()
		{
			GlacialTreeList tree = TreeList;
			if (tree != null)
				tree.OnNodesChanged();
		}
	}
}

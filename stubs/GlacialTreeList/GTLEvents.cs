// Stand-in for the event arguments and delegates of the commercial GlacialTreeList library (not served).
using System;

namespace GlacialComponents.Controls.GlacialTreeList
{
	/// <summary>A node event (expand, collapse) or a column header click; setting Cancel on a click stops the sorting.</summary>
	public class GTLEventArgs : EventArgs
	{
		public GTLEventArgs(GTLTreeNode treeNode)
		{
			TreeNode = treeNode;
			Column = -1;
		}

		public GTLEventArgs(int column)
		{
			Column = column;
		}

		public GTLTreeNode TreeNode { get; private set; }

		/// <summary>Index of the clicked column.</summary>
		public int Column { get; private set; }

		public bool Cancel { get; set; }
	}

	public class GTSelectionChangedEventArgs : EventArgs
	{
		public GTSelectionChangedEventArgs(GTLTreeNode treeNode)
		{
			TreeNode = treeNode;
		}

		/// <summary>The newly focused node, or null.</summary>
		public GTLTreeNode TreeNode { get; private set; }
	}

	public class GTLCheckChangeEventArgs : EventArgs
	{
		public GTLCheckChangeEventArgs(GTLTreeNode treeNode)
		{
			TreeNode = treeNode;
		}

		public GTLTreeNode TreeNode { get; private set; }
	}

	public enum GTChangedTypes
	{
		ColumnWidth
	}

	/// <summary>A change of a column (its width).</summary>
	public class GTChangedEventArgs : EventArgs
	{
		public GTChangedEventArgs(GTChangedTypes changedType, int columnIndex)
		{
			ChangedType = changedType;
			ColumnIndex = columnIndex;
		}

		public GTChangedTypes ChangedType { get; private set; }
		public int ColumnIndex { get; private set; }
	}

	public delegate void GTLEventHandler(object source, GTLEventArgs args);
	public delegate void GTSelectionChangedEventHandler(object source, GTSelectionChangedEventArgs e);
	public delegate void GTLCheckChangeEventHandler(object source, GTLCheckChangeEventArgs e);
	public delegate void GTChangedEventHandler(object source, GTChangedEventArgs e);
}

/*
 * Orders tree-list nodes by reading one column's text as a date. Compare finds both arguments
 * among the tree list's top-level nodes to get their column text, then converts both strings with
 * Convert.ToDateTime. It swaps the operands when that column's sort direction is not ascending.
 * The Comparer getter hands back the instance itself.
 */
using System;
using System.Collections;
using GlacialComponents.Controls.GTLCommon; 
using GlacialComponents.Controls.GlacialTreeList;

namespace GALRALIX
{	
	/// <summary>
	/// Compare symbol representation of dates.
	/// </summary>
    public class DateColumnComparer: GlacialComponents.Controls.GTLCommon.IComparerHelper, System.Collections.IComparer
	{

		public DateColumnComparer(GlacialTreeList treeListView, int indexColumn)
					: base()
		{
			treeListView_ = treeListView;
			ColumnIndex = indexColumn;
		}
        public int Compare(object x, object y)
        {
            string firstDate = string.Empty;
            string secondDate = string.Empty;

			// Only the top-level Nodes collection is scanned, so a node that is not found keeps an
			// empty date string.
			foreach(GTLTreeNode treeNode in treeListView_.Nodes)
			{
				if ((x as GTLTreeNode) == treeNode)
				{
					firstDate = treeNode.SubItems[ColumnIndex].Text;
				}
				if ((y as GTLTreeNode) == treeNode)
				{
					secondDate = treeNode.SubItems[ColumnIndex].Text;
				}
			}

			// If either text is missing or empty, the two nodes count as equal. Text that cannot
			// be parsed makes Convert.ToDateTime throw a FormatException.
			if (firstDate == string.Empty || secondDate == string.Empty)
			{
				return 0;
			}
			if (treeListView_.Columns[ColumnIndex].SortDirection ==
				GSortDirectionTypes.Ascending)
			{
				DateTime first = System.Convert.ToDateTime(firstDate);

				return first.CompareTo(System.Convert.ToDateTime(secondDate));
			}
			else
			{
				// Swapping the operands reverses the order for any direction other than Ascending.
				return System.Convert.ToDateTime(secondDate).CompareTo(
					System.Convert.ToDateTime(firstDate));
			}
		}

		public int ColumnIndex
		{
			get
			{
				return columnIndex_;
			}
			set
			{
				columnIndex_ = value;
			}
		}

		/// <summary>
		/// The getter returns this instance, whatever was last given to the setter.
		/// </summary>
		public System.Collections.IComparer Comparer
		{
			get
			{
			  return this;
			}
			set
			{
				comparer_ = value;
			}
		}

		public GSortDirectionTypes SortDirection
		{
			get
			{
			  return sortDirection_;
			}
			set
			{
			  sortDirection_ = value;
			}
		}

		private GlacialTreeList		treeListView_;
		private int					columnIndex_;
		private GSortDirectionTypes sortDirection_;
		private System.Collections.IComparer comparer_;
	}
}

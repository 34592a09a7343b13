using System;
using System.Collections.Generic;

namespace Model.Data.Storage.Factory
{
	/// <summary>
	/// Counts of significant items (tables with their rows and binaries) under a tree item,
	/// shown beside each node of the workspace tree.
	/// </summary>
	public class FactoryUtils
	{
		/// <summary>
		/// Significant items directly under node: the row count of a table, or the binaries and
		/// tables among its children (none under a binary, whose children are not walked).
		/// </summary>
		public virtual int GetSignificantSubItems(TreeItem node)
		{
			if (node == null || node is Binary)
			{
				return 0;
			}
			if (node is Table)
			{
				return node.SubItemsCount;
			}
			int count = 0;
			foreach (AbstractItemModel child in node)
			{
				if (IsSignificant(child as TreeItem))
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Significant items in the whole subtree of node: table rows and binaries.
		/// </summary>
		public virtual int GetAllSignificantSubItems(TreeItem node)
		{
			if (node == null)
			{
				return 0;
			}
			if (node is Table)
			{
				return node.SubItemsCount;
			}
			if (node is Binary)
			{
				return 1;
			}
			int count = 0;
			foreach (AbstractItemModel child in node)
			{
				count += GetAllSignificantSubItems(child as TreeItem);
			}
			return count;
		}

		protected static bool IsSignificant(TreeItem item)
		{
			return item is Binary || item is Table;
		}
	}
}

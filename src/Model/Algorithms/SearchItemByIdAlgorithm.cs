using System;
using Model.Data;

namespace Model.Algorithms
{
	/// <summary>
	/// Finds the tree item with a given ID in a subtree, depth first; null when there is none.
	/// </summary>
	public class SearchItemByIdAlgorithm : Algorithm
	{
		public virtual TreeItem Search(TreeItem root, int id)
		{
			OnStarted();
			try
			{
				return Find(root, id);
			}
			finally
			{
				OnFinished();
			}
		}

		private static TreeItem Find(TreeItem node, int id)
		{
			if (node == null)
			{
				return null;
			}
			if (node.ID == id)
			{
				return node;
			}
			if (node is Table || node is Binary)
			{
				return null;
			}
			foreach (AbstractItemModel child in node)
			{
				TreeItem found = Find(child as TreeItem, id);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}

using System;
using Model.Data;

namespace Model.Algorithms
{
	/// <summary>
	/// Counts the significant items (table rows and binaries) in a subtree.
	/// </summary>
	public class SubNodesCountAlgorithm : Algorithm
	{
		protected bool aborted_ = false;

		public virtual int Execute(TreeItem root)
		{
			aborted_ = false;
			OnStarted();
			try
			{
				return Count(root);
			}
			finally
			{
				OnFinished();
			}
		}

		public override void Abort()
		{
			aborted_ = true;
			base.Abort();
		}

		private int Count(TreeItem node)
		{
			if (node == null || aborted_)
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
				count += Count(child as TreeItem);
			}
			return count;
		}
	}
}

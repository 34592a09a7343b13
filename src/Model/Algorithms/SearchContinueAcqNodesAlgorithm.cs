using System;
using System.Collections.Generic;
using Model.Data;

namespace Model.Algorithms
{
	/// <summary>
	/// Finds the device nodes an acquisition can be continued on: devices that carry the id of
	/// the plug-in that acquired them.
	/// </summary>
	public class SearchContinueAcqNodesAlgorithm : Algorithm
	{
		public virtual List<TreeItem> Search(TreeItem root)
		{
			List<TreeItem> result = new List<TreeItem>();
			OnStarted();
			try
			{
				Collect(root, result);
			}
			finally
			{
				OnFinished();
			}
			return result;
		}

		public virtual int Count(TreeItem root)
		{
			return Search(root).Count;
		}

		private static void Collect(TreeItem node, List<TreeItem> result)
		{
			if (node == null || node is Table || node is Binary)
			{
				return;
			}
			if (node.Meaning == Meaning.Device && node.InternalInfo != null)
			{
				result.Add(node);
				return;
			}
			foreach (AbstractItemModel child in node)
			{
				Collect(child as TreeItem, result);
			}
		}
	}
}

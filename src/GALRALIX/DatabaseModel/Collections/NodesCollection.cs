using System.Collections;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	/// Child nodes of a node, in order.
	/// </summary>
	public class NodesCollection : CollectionBase
	{
		public Node this[int index]
		{
			get { return (Node)List[index]; }
			set { List[index] = value; }
		}

		public int Add(Node node)
		{
			return List.Add(node);
		}

		public void Remove(Node node)
		{
			List.Remove(node);
		}

		public int IndexOf(Node node)
		{
			return List.IndexOf(node);
		}

		public bool Contains(Node node)
		{
			return List.Contains(node);
		}

		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}
	}
}

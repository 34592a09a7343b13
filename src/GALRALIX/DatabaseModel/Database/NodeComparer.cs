using System.Collections;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// Orders nodes by id, which is the order they were added in.
	/// </summary>
	public class NodeComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return ((Node)x).id.CompareTo(((Node)y).id);
		}
	}
}

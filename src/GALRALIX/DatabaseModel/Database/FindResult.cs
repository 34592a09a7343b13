namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// A node found by a search of the case.
	/// </summary>
	public class FindResult
	{
		private Node node_;

		public FindResult()
		{
		}

		public FindResult(Node node)
		{
			node_ = node;
		}

		public Node Node
		{
			get { return node_; }
			set { node_ = value; }
		}
	}
}

namespace Model.Data.Old
{
	using System;
	using GALRALIX.DatabaseModel.Database;

	/// <summary>
	/// Property list of an old-database node, read from its property grid. The old format is
	/// opened read-only, so changes are kept in memory only.
	/// </summary>
	public class Properties : Model.Data.Properties
	{
		private Node node_;

		/// <summary>
		/// Takes the Name/Value rows of the node's property grid, in order.
		/// </summary>
		public Properties(Node node)
		{
			node_ = node;
			GridValue grid = (node != null && node.Property != null) ? node.Property.DataEntity as GridValue : null;
			if (grid != null && grid.Columns.Count >= 2)
			{
				foreach (GALRALIX.DatabaseModel.Database.Row row in grid.Rows)
				{
					Value name = row[grid.Columns[0]];
					Value value = row[grid.Columns[1]];
					Add(new PropertyCell(name == null ? string.Empty : name.ToString()),
					    new PropertyCell(value == null ? string.Empty : value.ToString()));
				}
			}
		}

		public Node Node
		{
			get { return node_; }
		}
	}
}

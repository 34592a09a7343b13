using System.Collections.Generic;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// View settings of a node or row: its property node and the settings of its grid columns.
	/// </summary>
	public class Settings
	{
		private Node property_;
		private List<GridColumnSettings> gridColumnsSettings_ = new List<GridColumnSettings>();

		public Node Property
		{
			get { return property_; }
			set { property_ = value; }
		}

		public List<GridColumnSettings> GridColumnsSettings
		{
			get { return gridColumnsSettings_; }
			set { gridColumnsSettings_ = value; }
		}
	}

	/// <summary>
	/// View settings of one grid column.
	/// </summary>
	public class GridColumnSettings
	{
		private bool isSortedColumn_ = false;

		public bool IsSortedColumn
		{
			get { return isSortedColumn_; }
			set { isSortedColumn_ = value; }
		}
	}
}

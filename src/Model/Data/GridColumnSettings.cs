namespace Model.Data
{
	/// <summary>
	/// How one column of a table's grid is shown: which column (by its data name), its width,
	/// whether it is visible and how it is sorted.
	/// </summary>
	public class GridColumnSettings
	{
		private string uniqueName_;
		private int width_;
		private bool visible_;
		private bool isSortedColumn_;
		private bool ascending_;

		public GridColumnSettings(string uniqueName, int width, bool visible, bool isSortedColumn, bool ascending)
		{
			uniqueName_ = uniqueName;
			width_ = width;
			visible_ = visible;
			isSortedColumn_ = isSortedColumn;
			ascending_ = ascending;
		}

		public string UniqueName
		{
			get { return uniqueName_; }
		}

		public int Width
		{
			get { return width_; }
		}

		public bool Visible
		{
			get { return visible_; }
		}

		public bool IsSortedColumn
		{
			get { return isSortedColumn_; }
		}

		public bool Ascending
		{
			get { return ascending_; }
		}
	}
}

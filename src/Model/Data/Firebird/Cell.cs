using System;

namespace Model.Data.Firebird
{
	/// <summary>
	/// Cell of a table row of the main case storage; RowID and Position say where it is kept.
	/// </summary>
	public class Cell : Model.Data.Cell
	{
		private int rowId_;
		private int position_;

		public Cell(Model.Data.Row row, int rowId, int position, DataType type, byte[] data)
			: base(type)
		{
			parent_ = row;
			rowId_ = rowId;
			position_ = position;
			data_ = data;
		}

		public int RowID
		{
			get { return rowId_; }
		}

		public int Position
		{
			get { return position_; }
		}
	}
}

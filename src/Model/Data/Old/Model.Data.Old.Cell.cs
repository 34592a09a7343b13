namespace Model.Data.Old
{
	using System;

	using GALRALIX.DatabaseModel.Database;

	/// <summary>
	/// Cell made from a value of the old database: bytes stay binary, anything else becomes text.
	/// </summary>
	public class Cell : Model.Data.Cell
	{
		public Cell(DataType type, byte[] data)
			: base(type)
		{
			data_ = data;
		}

		public static Cell FromValue(Value value)
		{
			if (value != null && value.Data is byte[])
			{
				return new Cell(DataType.Binary, (byte[])value.Data);
			}
			Cell cell = new Cell(DataType.Text, null);
			cell.SetData(value == null ? string.Empty : value.ToString());
			return cell;
		}
	}
}

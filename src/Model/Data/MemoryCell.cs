namespace Model.Data
{
	/// <summary>
	/// A cell that lives only in memory, not in any case: made by a view for its own values (for
	/// example the row numbers of the comparer's grids) and filled with SetData.
	/// </summary>
	public class MemoryCell : Cell
	{
		public MemoryCell(DataType type)
			: base(type)
		{
		}

		public MemoryCell(DataType type, byte[] data)
			: base(type)
		{
			data_ = data;
		}
	}
}

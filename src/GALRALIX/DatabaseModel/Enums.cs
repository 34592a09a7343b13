namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// Kind of data a Value holds. Stored as one byte in a node's ".types" record.
	/// </summary>
	public enum DataType
	{
		None = 0,
		Text = 1,
		Binary = 2
	}

	/// <summary>
	/// Kind of a tree node. Stored in the low seven bits of the type byte of a ".types" record.
	/// </summary>
	public enum NodeTypeEnum
	{
		Normal = 0,
		Folder = 1,
		Locked = 2
	}

	/// <summary>
	/// Where a value's data lives: inside its own record (Internal) or outside it (External).
	/// External leaf nodes carry the high bit of the type byte of their ".types" record.
	/// </summary>
	public enum StorageType
	{
		Internal = 0,
		External = 1
	}
}

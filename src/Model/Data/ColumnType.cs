namespace Model.Data
{
	/// <summary>
	/// How the cells of a column are shown: as plain values or as links to binary content.
	/// </summary>
	public enum ColumnType
	{
		Normal = 0,
		TYPE_NORMAL = Normal,
		Link = 1,
		TYPE_LINK = Link,
	}
}

namespace Model.Data
{
	/// <summary>
	/// Kind of model item.
	/// </summary>
	public enum ModelType
	{
		TreeItem = 0,
		Row,
		Cell,
		Header,
		Column,
		Bookmark,
	}
}

namespace Model.Data.Sorter
{
	/// <summary>
	/// Sorter categories. The positive values are the category ids the native MagicDetect library
	/// fills in (GetFileInfo, GetCategoryName); zero ends its list. None and All are selection
	/// values of the sorter pane, not detected categories. Unknown and UnknownType are the same
	/// value spelled two ways.
	/// </summary>
	public enum CategoryType
	{
		All = -1,
		None = 0,
		Image = 1,
		Text = 2,
		Html = 3,
		Document = 4,
		Audio = 5,
		Video = 6,
		Archive = 7,
		Executable = 8,
		Unknown = 9,
		UnknownType = 9
	}
}

namespace Model.Data
{
	/// <summary>
	/// Check state of an item; the values are those of System.Windows.Forms.CheckState, which
	/// the tree casts to directly.
	/// </summary>
	public enum CheckState
	{
		Unchecked = 0,
		Checked = 1,
		Indeterminate = 2,
	}
}

namespace GALRALIX.WizardExport
{
	/// <summary>
	/// What Export all writes: the whole case with its attachments, or only the checked nodes.
	/// </summary>
	public enum ExportMode
	{
		Undefined,
		All,
		Selected
	}
}

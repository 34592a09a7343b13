namespace GALRALIX.WizardExport
{
	/// <summary>
	/// How Export all writes: a plain folder tree or one archive file.
	/// </summary>
	public enum ExportType
	{
		Undefined,
		Simple,
		Archive
	}
}

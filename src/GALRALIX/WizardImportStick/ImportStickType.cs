namespace GALRALIX.WizardImportStick
{
	/// <summary>
	/// Where the stick bases come from: the attached stick or a stick file (*.stk).
	/// </summary>
	public enum ImportStickType
	{
		Device,
		File
	}
}

namespace GALRALIX.WizardReport
{
	/// <summary>
	/// What the report covers: the whole case or only the checked nodes and rows.
	/// </summary>
	public enum ReportMode
	{
		Undefined,
		All,
		Selected
	}
}

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Mode the acquisition wizard runs in.
	/// </summary>
	public enum AcquisitionTypes
	{
		Acquisition,
		QuickAcquisition,
		ContinueAcquire
	}
}

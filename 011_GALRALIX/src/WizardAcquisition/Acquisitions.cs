namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Acquisition kinds compared by value with AcquisitionTypes (AcqResultPage). SIM card seizure
	/// has no mode of its own in this wizard, so no AcquisitionTypes value equals it.
	/// </summary>
	public enum Acquisitions
	{
		Acquisition = AcquisitionTypes.Acquisition,
		QuickAcquisition = AcquisitionTypes.QuickAcquisition,
		ContinueAcquire = AcquisitionTypes.ContinueAcquire,
		SIM
	}
}

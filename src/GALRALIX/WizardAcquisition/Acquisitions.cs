namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Acquisition kinds compared by value with AcquisitionTypes (AcqResultPage). SIM is the older
	/// name of the plain acquisition: AcqResultPage sends it, like the quick one, on to the finish
	/// page (32796), and only the continued acquisition to its own finish page (32792).
	/// </summary>
	public enum Acquisitions
	{
		Acquisition = AcquisitionTypes.Acquisition,
		QuickAcquisition = AcquisitionTypes.QuickAcquisition,
		ContinueAcquire = AcquisitionTypes.ContinueAcquire,
		SIM = AcquisitionTypes.Acquisition
	}
}

namespace GALRALIX.Wizards
{
	/// <summary>
	/// Page codes of the acquisition wizard (WizardAcquisition.WizardForm) that its pages test.
	/// </summary>
	public enum WizardPage
	{
		/// <summary>Data to acquire (EntitiesPage); the progress page starts the session when it comes from here.</summary>
		ACQUISITION_INFORMATION = 32792,
		FAILED = 32797,

		/// <summary>Device with partial acquisitions (DevicesPage).</summary>
		CONTINUE_ACQUIRE_PLUGIN_SELECTION = 32785,
		CONTINUE_ACQUIRE_SELECTION = 32786,
		/// <summary>Help page of the continue mode, the page before its progress page.</summary>
		CONTINUE_ACQUIRE_INFORMATION = 32788,
		CONTINUE_ACQUIRE_FAILED = 32793
	}
}

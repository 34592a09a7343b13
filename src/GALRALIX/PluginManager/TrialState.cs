namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Trial (or licence) state the native loader reports in its trial callbacks (trialState,
	/// regState).
	/// </summary>
	public enum TrialState
	{
		OK = 0,
		DaysExpired = 1,
		ExecutionsExpired = 2,
		DateExpired = 3,
		RunTimeExpired = 4,
		GlobalTimeExpired = 5,
		LockedToDifferentCountry = 6,
		LicensingManagerManipulated = 7,
	}
}

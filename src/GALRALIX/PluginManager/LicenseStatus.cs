namespace GALRALIX.PluginManager
{
	/// <summary>
	/// State of a key licence. The values are those of SerialInfo, so the loader's regInfo
	/// converts directly.
	/// </summary>
	public enum LicenseStatus
	{
		Valid = SerialInfo.Valid,
		Trial = SerialInfo.InvalidTrial,
		InvalidKey = SerialInfo.InvalidReg,
		Expired = SerialInfo.RegExpired,
		LicenseKey = SerialInfo.LicenseKey,
	}
}

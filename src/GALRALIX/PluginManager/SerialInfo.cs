namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Registration state the native loader reports in its trial callbacks (regInfo).
	/// </summary>
	public enum SerialInfo
	{
		Valid = 0,
		InvalidTrial = 1,
		InvalidReg = 2,
		RegExpired = 3,
		LicenseKey = 4,
	}
}

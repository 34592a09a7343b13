using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Licence kind, build kind and licence text of this copy, filled by the native loader's
	/// RegistrationLoader.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct Registration
	{
		public const int LicenseInfoLength = 256;

		public enum LicenseEnum
		{
			None = 0,
			Trial = 1,
			Lite = 2,
			Full = 3,
		}

		public enum BuildEnum
		{
			None = 0,
			Free = 1,
			GSMDemo = 2,
			Lic = 3,
			KeyTime = 4,
		}

		public LicenseEnum License;

		public BuildEnum Build;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseInfoLength)]
		public string LicenseInfo;
	}
}

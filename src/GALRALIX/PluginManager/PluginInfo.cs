using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// A plug-in as the native loader reports it through the PluginFound callback (passed by
	/// value; the strings are UTF-16). Loaded is non-zero when the plug-in library was loaded.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PluginInfo
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Path;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Name;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Description;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Vendor;

		public int Id;

		public Model.Data.PluginType Type;

		public int Loaded;
	}
}

using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// A stick base (one stored acquisition on a stick or in a stick file) as the native loader
	/// reports it through the StickBaseFound callback.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct StickBaseInfo
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Path;
	}
}

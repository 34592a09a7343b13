using System;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Callback table of the sessions that read a source (import, stick, SIM cloner): the shared
	/// table followed by the source and target requests and the PIN request.
	/// RequestTargetPath has the RequestSourcePath signature; only the SIM cloner answers it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class SourceSessionProcessEvents : BaseSessionProcessEvents
	{
		/// <summary>
		/// Fills three UTF-16 buffers of SourcePathLength characters each: the folder (with its
		/// trailing separator), the full name and the extension of the source.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int RequestSourcePathEventHandler(IntPtr path, IntPtr name, IntPtr extension);

		/// <summary>
		/// The pin buffer is ANSI and must hold at least 16 bytes.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int RequestPinEventHandler(int triesLeft, IntPtr pin);

		public const int SourcePathLength = 1024;

		public IntPtr RequestSourcePath;
		public IntPtr RequestTargetPath;
		public IntPtr RequestPin;
	}
}

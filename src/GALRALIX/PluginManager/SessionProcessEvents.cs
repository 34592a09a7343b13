using System;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Callback table of an acquisition session: the shared table followed by the acquisition
	/// mode queries and the user requests.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class SessionProcessEvents : BaseSessionProcessEvents
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int IsFullAcquistionEventHandler();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int IsQuickAcquisitionEventHandler();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int IsContinueAcquisitionEventHandler();

		/// <summary>
		/// The pin buffer is ANSI and must hold at least 16 bytes.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int RequestPinEventHandler(int triesLeft, IntPtr pin);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int RequestPukEventHandler(int triesLeft, IntPtr pin, IntPtr puk);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int RequestPauseEventHandler(int waitEnable, int waitValue, IntPtr summary, IntPtr details);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int RequestSessionNextEventHandler();

		/// <summary>
		/// The password buffer is UTF-16 and must hold at least 256 characters.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int RequestPasswordEventHandler(IntPtr info, IntPtr password);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int RequestAcquisitionResultEventHandler(int messageType, IntPtr caption, IntPtr message, int isRewrite);

		public IntPtr IsFullAcquisition;
		public IntPtr IsQuickAcquisition;
		public IntPtr IsContinueAcquisition;
		public IntPtr RequestPin;
		public IntPtr RequestPuk;
		public IntPtr RequestPause;
		public IntPtr RequestSessionNext;
		public IntPtr RequestPassword;
		public IntPtr RequestAcquisitionResult;
	}
}

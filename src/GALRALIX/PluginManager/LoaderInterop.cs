using System;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// The table of callbacks the native loader calls during InitializeLoader for dongle and
	/// trial requests. The delegates are kept here so they live as long as the loader; the table
	/// handed to native code holds their function pointers, in the order of the fields below.
	/// </summary>
	public class LoaderInterop
	{
		public class LoaderInteropDelegates
		{
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate void RequestDongleWaitFormEventHandler(int timerValue);

			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate void RequestDongleTickEventHandler(int timerValue);

			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate void RequestDongleFailEventHandler();

			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate void RequestDongleAttachedEventHandler();

			[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
			public delegate void RequestTrialStateEventHandler(int days, int execs, int regInfo, int regState, int trialState,
				[MarshalAs(UnmanagedType.LPWStr)] string hid, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string company);

			[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
			public delegate void RequestDongleTrialStateEventHandler(int days, int execs, int licenseDays, int regInfo, int regState, int trialState,
				[MarshalAs(UnmanagedType.LPWStr)] string hid, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string company);

			public RequestDongleWaitFormEventHandler RequestDongleWaitForm;
			public RequestDongleTickEventHandler RequestDongleTick;
			public RequestDongleFailEventHandler RequestDongleFail;
			public RequestDongleAttachedEventHandler RequestDongleAttached;
			public RequestTrialStateEventHandler RequestTrialState;
			public RequestDongleTrialStateEventHandler RequestDongleTrialState;
		}

		/// <summary>
		/// The native view of the table: one function pointer per callback (null where no
		/// delegate is set). Blittable, so it can be pinned.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class LoaderInteropEvents
		{
			public IntPtr RequestDongleWaitForm;
			public IntPtr RequestDongleTick;
			public IntPtr RequestDongleFail;
			public IntPtr RequestDongleAttached;
			public IntPtr RequestTrialState;
			public IntPtr RequestDongleTrialState;
		}

		public LoaderInteropDelegates loaderInteropDelegates_ = new LoaderInteropDelegates();

		public LoaderInteropEvents GetStructForMarshal()
		{
			LoaderInteropEvents events = new LoaderInteropEvents();
			events.RequestDongleWaitForm = ToPointer(loaderInteropDelegates_.RequestDongleWaitForm);
			events.RequestDongleTick = ToPointer(loaderInteropDelegates_.RequestDongleTick);
			events.RequestDongleFail = ToPointer(loaderInteropDelegates_.RequestDongleFail);
			events.RequestDongleAttached = ToPointer(loaderInteropDelegates_.RequestDongleAttached);
			events.RequestTrialState = ToPointer(loaderInteropDelegates_.RequestTrialState);
			events.RequestDongleTrialState = ToPointer(loaderInteropDelegates_.RequestDongleTrialState);
			return events;
		}

		private static IntPtr ToPointer(Delegate callback)
		{
			return callback == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(callback);
		}
	}
}

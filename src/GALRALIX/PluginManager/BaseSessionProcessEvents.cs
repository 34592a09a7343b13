using System;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Callback table shared by every session kind. The loader receives the address of the pinned
	/// object and copies the table, so the field order is the layout the native side reads:
	/// derived tables append their fields after these.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class BaseSessionProcessEvents
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int ProgressEventHandler(int progress, IntPtr progressText, IntPtr topicText, IntPtr detailsText);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int TotalProgressEventHandler(double progress);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int CreateRootNodeEventHandler([MarshalAs(UnmanagedType.LPWStr)] string name, out FolderCallbacks folderCallbacks);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int GetRootNodeEventHandler(out FolderCallbacks folderCallbacks);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int IsLoggingEventHandler();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int EnableCancelEventHandler(int enabled);

		public IntPtr ProgressChanged;
		public IntPtr TotalProgressChanged;
		public IntPtr CreateRootNode;
		public IntPtr GetRootNode;
		public IntPtr IsPluginLogging;
		public IntPtr IsSerialLogging;
		public IntPtr EnableCancel;
	}
}

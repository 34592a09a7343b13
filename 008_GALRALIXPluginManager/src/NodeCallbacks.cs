using System;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Callbacks every node offers to the plug-in. The node tables below append their own fields
	/// after these, so the field order is the layout the native side reads. Every callback takes
	/// the table's address first; the managed side ignores it, as each table is bound to its node.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class NodeCallbacks
	{
		/// <summary>
		/// Adds a name/value property to the node. Returns 1 on success, 0 on failure.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int SetPropertyEventHandler(IntPtr This, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string value);

		public IntPtr SetProperty;
	}
}

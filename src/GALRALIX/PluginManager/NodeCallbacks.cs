using System;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// What every node's callback table offers the plug-in: SetProperty, the first field of each
	/// table (FolderCallbacks, TableCallbacks, BinaryCallbacks). The tables do not derive from a
	/// common class, since Mono marshals an inherited layout class with its base size only.
	/// Every callback takes the table's address first; the managed side ignores it, as each table
	/// is bound to its node.
	/// </summary>
	public static class NodeCallbacks
	{
		/// <summary>
		/// Sets a name/value property of the node. Returns 1 on success, 0 on failure.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int SetPropertyEventHandler(IntPtr This, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string value);
	}
}

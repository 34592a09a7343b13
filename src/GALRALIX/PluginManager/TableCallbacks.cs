using System;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Callbacks of a table node.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class TableCallbacks : INodeCallbacks
	{
		/// <summary>
		/// values points to count UTF-16 strings, one per column in header order. Returns 1 on
		/// success, 0 on failure.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int AddRowEventHandler(IntPtr This, int count, IntPtr values);

		public IntPtr SetProperty;
		public IntPtr AddRow;

		IntPtr INodeCallbacks.SetPropertyPointer
		{
			get { return SetProperty; }
			set { SetProperty = value; }
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Callbacks of a folder node: creating sub-folders, tables and binaries. Like the root-node
	/// callbacks, these return 0 on success and 1 on failure, and hand back the new node's table
	/// through the out argument (a pointer to a pointer on the native side).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class FolderCallbacks : INodeCallbacks
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int CreateFolderEventHandler(IntPtr This, [MarshalAs(UnmanagedType.LPWStr)] string name, out FolderCallbacks folderCallbacks);

		/// <summary>
		/// columnNames points to columnCount UTF-16 strings.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int CreateTableEventHandler(IntPtr This, [MarshalAs(UnmanagedType.LPWStr)] string name, int columnCount, IntPtr columnNames, out TableCallbacks tableCallbacks);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int CreateBinaryEventHandler(IntPtr This, [MarshalAs(UnmanagedType.LPWStr)] string name, out BinaryCallbacks binaryCallbacks);

		public IntPtr SetProperty;
		public IntPtr CreateFolder;
		public IntPtr CreateTable;
		public IntPtr CreateBinary;

		IntPtr INodeCallbacks.SetPropertyPointer
		{
			get { return SetProperty; }
			set { SetProperty = value; }
		}
	}
}

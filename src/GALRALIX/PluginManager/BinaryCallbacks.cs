using System;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Callbacks of a binary node: each returns a native stream (Utils.TransferStream layout)
	/// over the node's content, or zero on failure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class BinaryCallbacks : INodeCallbacks
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr GetStreamEventHandler(IntPtr This);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr GetStreamWithParamEventHandler(IntPtr This, uint cashSize);

		public IntPtr SetProperty;
		public IntPtr GetWriteStream;
		public IntPtr GetReadStream;
		public IntPtr GetReadStreamWithParam;

		IntPtr INodeCallbacks.SetPropertyPointer
		{
			get { return SetProperty; }
			set { SetProperty = value; }
		}
	}
}

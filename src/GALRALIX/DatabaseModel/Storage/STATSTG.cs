using System;
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// Element statistics of a compound-file storage or stream, laid out as ole32's STATSTG so the
	/// Windows path can receive it straight from COM.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct STATSTG
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwcsName;
		public int type;
		public long cbSize;
		public System.Runtime.InteropServices.ComTypes.FILETIME mtime;
		public System.Runtime.InteropServices.ComTypes.FILETIME ctime;
		public System.Runtime.InteropServices.ComTypes.FILETIME atime;
		public int grfMode;
		public int grfLocksSupported;
		public Guid clsid;
		public int grfStateBits;
		public int reserved;
	}
}

using System;
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Windows
{
	/// <summary>
	/// The ole32 structured storage calls.
	/// </summary>
	public class Ole32
	{
		[DllImport("ole32.dll", CharSet = CharSet.Unicode)]
		public static extern uint StgOpenStorage(string pwcsName, IStorage pstgPriority, uint grfMode,
		                                         IntPtr snbExclude, uint reserved, out IStorage ppstgOpen);

		[DllImport("ole32.dll", CharSet = CharSet.Unicode)]
		public static extern uint StgCreateDocfile(string pwcsName, uint grfMode, uint reserved, out IStorage ppstgOpen);
	}
}

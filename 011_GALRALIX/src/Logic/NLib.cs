using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GALRALIX.Logic
{
	class NLib
	{
		[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEnvironmentVariable")]
		public static extern Int32 GetEnviromentVariable(String lpName, out StringBuilder lpBuilder, Int32 size);
		/// <summary>
		/// Возвращает идентификатор компьютера.
		/// </summary>
		/// <returns>Идентификатор компьютера.</returns>
		public static String HardwareId()
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				// Reads the WLHardwareGetID environment variable, with the buffer size capped at
				// 100.
				GALRALIX.Logic.NLib.GetEnviromentVariable("WLHardwareGetID", out sb, 100);
				if (sb != null)
					return sb.ToString();
				else return null;
			}
			catch (Exception se)
			{
				// Exceptions reach the caller, and AboutForm does not catch them.
				throw se;
			}
		}
	}
}

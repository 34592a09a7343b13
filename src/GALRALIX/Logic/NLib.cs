using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GALRALIX.Logic
{
	class NLib
	{
		[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEnvironmentVariableW", CharSet = CharSet.Unicode)]
		public static extern Int32 GetEnviromentVariable(String lpName, StringBuilder lpBuilder, Int32 size);
		/// <summary>
		/// Возвращает идентификатор компьютера.
		/// </summary>
		/// <returns>Идентификатор компьютера.</returns>
		public static String HardwareId()
		{
			try
			{
				StringBuilder sb = new StringBuilder(100);
				// Reads the WLHardwareGetID environment variable, with the buffer size capped at
				// 100. The process environment is read the same way where kernel32 is absent.
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					GALRALIX.Logic.NLib.GetEnviromentVariable("WLHardwareGetID", sb, sb.Capacity);
				else
					sb.Append(Environment.GetEnvironmentVariable("WLHardwareGetID"));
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

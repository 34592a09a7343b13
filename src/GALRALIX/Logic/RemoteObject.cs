/*
 * Passes a string from a newly started copy of the program to an already running copy with the
 * same process name. SendInstanceMessage writes the string's UTF-16 bytes into the other process's
 * memory and brings that process's main window to the front. It then posts a window message
 * carrying the remote address and byte count, so the receiver can read the text from its own
 * memory.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GALRALIX.Logic
{
	[Serializable()]
	public class RemoteObject:MarshalByRefObject
	{

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("user32.dll")]
		private static extern bool SetActiveWindow(IntPtr hWnd);
		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int flag);
		[DllImport("user32.dll")]
		private static extern bool SendNotifyMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
		[DllImport("Kernel32.dll")]
		private static extern IntPtr VirtualAllocEx(IntPtr hProcess, IntPtr adress, int size, uint allocType, uint flProtect);
		[DllImport("Kernel32.dll")]
		public static extern IntPtr VirtualFreeEx(IntPtr hProcess, IntPtr adress, int size, uint freeType);
		[DllImport("Kernel32.dll")]
		private static extern bool WriteProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, IntPtr lpBuffer,
			int nSize, ref int lpNumberOfBytesWritten);
		[DllImport("Kernel32.dll")]
		private static extern System.IntPtr OpenProcess(int dwDesiredAccess, int bInheritHandle, int dwProcessId);

		public RemoteObject()
		{
		}

		~RemoteObject()
		{
		}

		public static void SetInstanceForegroundWindow(IntPtr WndHandle)
		{
			SetForegroundWindow(WndHandle);
			SetActiveWindow(WndHandle);
			// Flag 5 is SW_SHOW.
			ShowWindow(WndHandle, 5);
		}

		public static void SendInstanceMessage(string message)
		{
			// Any exception ends the method silently, so the caller gets no sign that delivery
			// failed.
			try
			{
				Process CrtProc = Process.GetCurrentProcess();
				Process[] Procceses;
				string PrName = CrtProc.ProcessName;
				Procceses = Process.GetProcessesByName(PrName);
				// Only acts when at most one other process shares this name; with more copies
				// running nothing is sent.
				if (Procceses.Length < 3)
				{
					foreach (Process Instance in Procceses)
					{
						if (Instance.Id != CrtProc.Id)
						{
							// These rights are VM operation, VM read, VM write and query
							// information, which the allocation and write below need.
							IntPtr hnd = OpenProcess((0x08 | 0x10 | 0x20 | 0x400), 0, Instance.Id);
							// Commits read-write memory inside the target process.
							IntPtr mem = VirtualAllocEx(hnd, IntPtr.Zero, message.Length, (0x1000), (0x04));
							byte[] lpBuffer = Encoding.Unicode.GetBytes(message);
							IntPtr str = Marshal.AllocHGlobal(lpBuffer.Length);
							Marshal.Copy(lpBuffer, 0, str, lpBuffer.Length);
							int rd = 0;
							// The text is written before the notify message is posted, so the
							// address passed in wParam already holds it.
							WriteProcessMemory(hnd, mem, str, lpBuffer.Length, ref rd);
							Marshal.FreeHGlobal(str);
							SetInstanceForegroundWindow(Instance.MainWindowHandle);
							// wParam is the remote address and lParam the byte count; for example,
							// "ab" gives 4.
							SendNotifyMessage(Instance.MainWindowHandle, 55000, mem, (IntPtr)lpBuffer.Length);
						}
					}
				}
			}
			catch (Exception)
			{
			};
		}
	}
}

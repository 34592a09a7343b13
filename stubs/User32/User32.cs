// Stand-in for the Windows user32.dll calls of the map view (GALRALIX.MapViewer.User32). There
// are no native windows of Google Earth on this platform (see stubs/EARTHLib), so the window
// calls work on a table of window states kept here: rectangles, parents, visibility, focus.
using System;
using System.Collections.Generic;
using System.Text;

namespace GALRALIX.MapViewer
{
	public static class User32
	{
		public const int SW_HIDE = 0;
		public const int SW_SHOW = 5;
		public const int HWND_TOP = 0;
		public const int HWND_BOTTOM = 1;
		public const uint SWP_FRAMECHANGED = 0x0020;
		public const uint SWP_SHOWWINDOW = 0x0040;

		public struct Rect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		public delegate void WinEventDelegate(IntPtr hWinEventHook, uint eventType, int hWnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime);

		/// <summary>
		/// The parent every window starts under (the desktop).
		/// </summary>
		public const int DesktopHandle = 0x10010;

		private class Window
		{
			public Rect Rect;
			public int Parent = DesktopHandle;
			public bool Visible = true;
			public string ClassName = string.Empty;
		}

		private static readonly Dictionary<int, Window> windows_ = new Dictionary<int, Window>();
		private static readonly Dictionary<int, WinEventDelegate> hooks_ = new Dictionary<int, WinEventDelegate>();
		private static int nextHook_ = 1;
		private static int focus_;

		private static Window Get(int hWnd)
		{
			lock (windows_)
			{
				Window window;
				if (!windows_.TryGetValue(hWnd, out window))
				{
					window = new Window();
					windows_.Add(hWnd, window);
				}
				return window;
			}
		}

		public static bool IsWindowVisible(int hWnd)
		{
			return hWnd != 0 && Get(hWnd).Visible;
		}

		public static bool GetWindowRect(int hWnd, out Rect rect)
		{
			if (hWnd == 0)
			{
				rect = new Rect();
				return false;
			}
			rect = Get(hWnd).Rect;
			return true;
		}

		public static bool SetWindowPos(int hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
		{
			if (hWnd == 0)
			{
				return false;
			}
			Window window = Get(hWnd);
			window.Rect.Left = x;
			window.Rect.Top = y;
			window.Rect.Right = x + cx;
			window.Rect.Bottom = y + cy;
			if ((flags & SWP_SHOWWINDOW) != 0)
			{
				window.Visible = true;
			}
			return true;
		}

		public static bool ShowWindowAsync(int hWnd, int cmdShow)
		{
			if (hWnd == 0)
			{
				return false;
			}
			Get(hWnd).Visible = cmdShow != SW_HIDE;
			return true;
		}

		public static bool CloseWindow(int hWnd)
		{
			if (hWnd == 0)
			{
				return false;
			}
			Get(hWnd).Visible = false;
			return true;
		}

		public static int GetParent(int hWnd)
		{
			return hWnd == 0 ? 0 : Get(hWnd).Parent;
		}

		/// <summary>
		/// Returns the previous parent, 0 on failure.
		/// </summary>
		public static int SetParent(int hWndChild, int hWndNewParent)
		{
			if (hWndChild == 0)
			{
				return 0;
			}
			Window window = Get(hWndChild);
			int old = window.Parent;
			window.Parent = hWndNewParent == 0 ? DesktopHandle : hWndNewParent;
			return old;
		}

		public static int GetClassName(int hWnd, StringBuilder className, int maxCount)
		{
			string name = hWnd == 0 ? string.Empty : Get(hWnd).ClassName;
			if (name.Length >= maxCount)
			{
				name = name.Substring(0, maxCount - 1);
			}
			className.Length = 0;
			className.Append(name);
			return name.Length;
		}

		public static uint GetWindowThreadProcessId(int hWnd, IntPtr processId)
		{
			return hWnd == 0 ? 0u : 1u;
		}

		public static bool SetForegroundWindow(int hWnd)
		{
			return hWnd != 0;
		}

		public static int SetFocus(int hWnd)
		{
			int old = focus_;
			focus_ = hWnd;
			return old;
		}

		public static int SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, WinEventDelegate lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags)
		{
			lock (hooks_)
			{
				int handle = nextHook_++;
				hooks_.Add(handle, lpfnWinEventProc);
				return handle;
			}
		}

		public static bool UnhookWinEvent(int hWinEventHook)
		{
			lock (hooks_)
			{
				return hooks_.Remove(hWinEventHook);
			}
		}
	}
}

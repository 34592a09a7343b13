using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GALRALIX;

namespace GALRALIX.Tests
{
	/// <summary>
	/// Sets the program up the way its start does (Common: the model pool, the manager, the
	/// configuration, settings, string tables, loader and managers), once for all tests.
	/// </summary>
	public static class Program
	{
		private static readonly object lock_ = new object();
		private static bool initialized_;

		public static void Start()
		{
			lock (lock_)
			{
				if (!initialized_)
				{
					Common.Init();
					initialized_ = true;
				}
			}
		}

		public static string TempPath(string name)
		{
			string folder = Path.Combine(Path.GetTempPath(), "galralix-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}
	}

	/// <summary>
	/// The main window as the start makes it (not shown): PDAConstructor with its panes, the
	/// dock panel and the hex/text view manager. It is made once, on a UI thread of its own with a
	/// message loop, and tests run their bodies there (Run), so the panes' cross-thread calls from
	/// the sorter and the case's worker threads always find their thread pumping.
	/// </summary>
	internal static class MainWindow
	{
		private static readonly object lock_ = new object();
		private static GALRALIX.GUI.MWF.MainForm form_;
		private static Control invoker_;

		public static void Run(Action body)
		{
			lock (lock_)
			{
				if (invoker_ == null)
				{
					var ready = new ManualResetEvent(false);
					Thread thread = new Thread(delegate ()
					{
						Program.Start();
						form_ = new GALRALIX.GUI.MWF.MainForm();
						invoker_ = new Control();
						IntPtr handle = invoker_.Handle;
						ready.Set();
						Application.Run();
					});
					thread.SetApartmentState(ApartmentState.STA);
					thread.IsBackground = true;
					thread.Start();
					ready.WaitOne();
				}
			}
			Exception error = null;
			IAsyncResult done = invoker_.BeginInvoke((MethodInvoker)delegate
			{
				try
				{
					body();
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			// A body left waiting (a modal window nobody closes) fails its test instead of hanging the run.
			if (!done.AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(2)))
			{
				throw new TimeoutException("The test did not end within two minutes on the main window's thread.");
			}
			if (error != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		/// <summary>
		/// The main window; only inside Run.
		/// </summary>
		public static GALRALIX.GUI.MWF.MainForm Form
		{
			get { return form_; }
		}

		/// <summary>
		/// A pane of the main window (a field of PDAConstructor); only inside Run.
		/// </summary>
		public static T Pane<T>(string field)
		{
			object constructor = form_.GetType().GetField("constructor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form_);
			return (T)typeof(PDAConstructor).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(constructor);
		}
	}
}

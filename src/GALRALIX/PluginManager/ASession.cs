using System;
using System.Text;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Base of every plug-in session: holds the case model, the native session core and the
	/// delegates handed to native code, and raises the session outcome events.
	/// </summary>
	public abstract class ASession
	{
		public delegate void SessionFinishedEventHandler();
		public delegate void SessionSucceededEventHandler();
		public delegate void SessionFailedEventHandler(Status status);
		public delegate void SessionFatalEventHandler(Status status);
		public delegate void SessionAbortedEventHandler(Status status);

		/// <summary>
		/// Raised once when Execute ends, whatever the outcome of the features.
		/// </summary>
		public event SessionFinishedEventHandler SessionFinished;

		/// <summary>
		/// Raised for each step (feature, base) that the plug-in completed.
		/// </summary>
		public event SessionSucceededEventHandler SessionSucceeded;

		/// <summary>
		/// Raised for each step the plug-in could not complete; the session goes on.
		/// </summary>
		public event SessionFailedEventHandler SessionFailed;

		/// <summary>
		/// Raised when the session cannot go on (no connection, wrong PIN, unreadable source).
		/// </summary>
		public event SessionFatalEventHandler SessionFatal;

		/// <summary>
		/// Raised when the user aborted the session.
		/// </summary>
		public event SessionAbortedEventHandler SessionAborted;

		/// <summary>
		/// Plug-in return codes shared by Connect, FeatureAcquire, ImportExecute and the stick calls.
		/// </summary>
		public const int ResultSuccess = 0;
		public const int ResultFailed = 1;
		public const int ResultAborted = 2;

		[DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
		static private extern int SessionGetStatus(IntPtr core,
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder action,
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder result,
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder advice,
			int size);

		/// <summary>
		/// Case model the session writes to.
		/// </summary>
		protected Model.Data.Storage.IStorageModel currentModel_;

		/// <summary>
		/// Native session instance.
		/// </summary>
		protected IntPtr core_ = IntPtr.Zero;

		/// <summary>
		/// Keeps the delegates handed to native code alive as long as the session.
		/// </summary>
		protected Foundation.DelegatesPool delegatesPool_ = new Foundation.DelegatesPool();

		protected ASession(Model.Data.Storage.IStorageModel model)
		{
			currentModel_ = model;
		}

		/// <summary>
		/// Runs the session; called on a worker thread.
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// Last status the plug-in reported for this session.
		/// </summary>
		protected Status GetStatus()
		{
			StringBuilder action = new StringBuilder(1024);
			StringBuilder result = new StringBuilder(1024);
			StringBuilder advice = new StringBuilder(1024);
			SessionGetStatus(core_, action, result, advice, 1024);
			return new Status(action.ToString(), result.ToString(), advice.ToString());
		}

		/// <summary>
		/// Status for an error raised on the managed side.
		/// </summary>
		protected Status GetStatus(Exception ex)
		{
			return new Status("Plugin.Session.Action", ex.Message, "Plugin.Session.Advice");
		}

		/// <summary>
		/// Raises the event that matches a plug-in return code: Succeeded, Aborted or Failed.
		/// </summary>
		protected void OnResult(int result)
		{
			if (ResultSuccess == result)
			{
				OnSessionSucceeded();
			}
			else if (ResultAborted == result)
			{
				OnSessionAborted(GetStatus());
			}
			else
			{
				OnSessionFailed(GetStatus());
			}
		}

		protected void OnSessionFinished()
		{
			if (SessionFinished != null)
			{
				SessionFinished();
			}
		}

		protected void OnSessionSucceeded()
		{
			if (SessionSucceeded != null)
			{
				SessionSucceeded();
			}
		}

		protected void OnSessionFailed(Status status)
		{
			if (SessionFailed != null)
			{
				SessionFailed(status);
			}
		}

		protected void OnSessionFatal(Status status)
		{
			if (SessionFatal != null)
			{
				SessionFatal(status);
			}
		}

		protected void OnSessionAborted(Status status)
		{
			if (SessionAborted != null)
			{
				SessionAborted(status);
			}
		}
	}
}

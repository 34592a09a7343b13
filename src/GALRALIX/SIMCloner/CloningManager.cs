namespace GALRALIX.SIMCloner
{
	using System;
	using System.IO;
	using System.Threading;
	using System.Windows.Forms;

	using GALRALIX.PluginManager;

	/// <summary>
	/// Tools > SIM cloner: copies a SIM card's data to a target card through the first SIM-cloner
	/// plug-in. The session runs on a worker thread; when the plug-in asks for the source card's
	/// PIN the thread waits on EventPinPukEntered until the PIN page has set Pin.
	/// </summary>
	public class CloningManager
	{
		public delegate void ProgressChangedEventHandler(int progress, string progressText, string topicText, string detailsText);
		public delegate void PinRequestedEventHandler(int triesLeft);
		public delegate void FinishedEventHandler();
		public delegate void FailedEventHandler(Status status);

		public event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Raised on the worker thread; the PIN page must be shown and EventPinPukEntered set.
		/// </summary>
		public event PinRequestedEventHandler PinRequested;

		public event FinishedEventHandler Finished;
		public event FailedEventHandler Failed;

		private SimClonerSession session_;
		private string pin_ = string.Empty;
		private int triesLeft_;
		private AutoResetEvent eventPinPukEntered_ = new AutoResetEvent(false);
		private string sourcePath_ = string.Empty;
		private string targetPath_ = string.Empty;
		private bool aborted_;

		public CloningManager()
		{
		}

		#region Properties

		/// <summary>
		/// PIN typed on the PIN page.
		/// </summary>
		public string Pin
		{
			get { return pin_; }
			set { pin_ = value; }
		}

		/// <summary>
		/// Tries the source card has left, as the plug-in reported with its PIN request.
		/// </summary>
		public int TriesLeft
		{
			get { return triesLeft_; }
		}

		/// <summary>
		/// Set by the PIN page once Pin holds the code.
		/// </summary>
		public AutoResetEvent EventPinPukEntered
		{
			get { return eventPinPukEntered_; }
		}

		public string SourcePath
		{
			get { return sourcePath_; }
			set { sourcePath_ = value; }
		}

		public string TargetPath
		{
			get { return targetPath_; }
			set { targetPath_ = value; }
		}

		public SimClonerSession Session
		{
			get { return session_; }
		}

		#endregion

		#region Operations

		public void StartWizardSimClonerSession(Form parentForm)
		{
			InitSession();
			try
			{
				using (Form form = new GALRALIX.SIMCloner.CloneWizard.CloneWizardForm())
				{
					form.ShowDialog(parentForm);
				}
			}
			finally
			{
				DoneSession();
			}
		}

		/// <summary>
		/// File filter of the plug-in's cards, for the source and target pages.
		/// </summary>
		public string GetFilter()
		{
			return session_.Plugin.GetFilter();
		}

		/// <summary>
		/// Starts the copy on a worker thread; Finished or Failed tells the end.
		/// </summary>
		public void Execute()
		{
			aborted_ = false;
			Thread thread = new Thread(new ThreadStart(session_.Execute));
			thread.Start();
		}

		/// <summary>
		/// Aborts the copy; a thread waiting for the PIN is released with an empty PIN.
		/// </summary>
		public void Abort()
		{
			aborted_ = true;
			session_.Abort();
			pin_ = string.Empty;
			eventPinPukEntered_.Set();
		}

		#endregion

		#region Session

		public void InitSession()
		{
			PluginInfo[] plugins = Common.Loader.SimClonerPlugins;
			session_ = new SimClonerSession(Common.Model, plugins[0], Common.Options.PluginLog, Common.Options.SerialLog);
			session_.SessionFinished += new ASession.SessionFinishedEventHandler(session__SessionFinished);
			session_.SessionFailed += new ASession.SessionFailedEventHandler(session__SessionFailed);
			session_.SessionFatal += new ASession.SessionFatalEventHandler(session__SessionFailed);
			session_.SessionAborted += new ASession.SessionAbortedEventHandler(session__SessionFailed);
			session_.ProgressChanged += new SourceSession.ProgressEventHandler(session__ProgressChanged);
			session_.RequestSourcePath += new SourceSession.RequestSourcePathEventHandler(session__RequestSourcePath);
			session_.RequestTargetPath += new SourceSession.RequestSourcePathEventHandler(session__RequestTargetPath);
			session_.RequestPin += new SourceSession.RequestPinEventHandler(session__RequestPin);
		}

		public void DoneSession()
		{
			if (session_ != null)
			{
				session_.SessionFinished -= new ASession.SessionFinishedEventHandler(session__SessionFinished);
				session_.SessionFailed -= new ASession.SessionFailedEventHandler(session__SessionFailed);
				session_.SessionFatal -= new ASession.SessionFatalEventHandler(session__SessionFailed);
				session_.SessionAborted -= new ASession.SessionAbortedEventHandler(session__SessionFailed);
				session_.ProgressChanged -= new SourceSession.ProgressEventHandler(session__ProgressChanged);
				session_.RequestSourcePath -= new SourceSession.RequestSourcePathEventHandler(session__RequestSourcePath);
				session_.RequestTargetPath -= new SourceSession.RequestSourcePathEventHandler(session__RequestTargetPath);
				session_.RequestPin -= new SourceSession.RequestPinEventHandler(session__RequestPin);
				session_.Dispose();
				session_ = null;
			}
		}

		private static void SplitPath(string fullPath, ref string path, ref string name, ref string extension)
		{
			name = fullPath;
			path = Path.GetDirectoryName(fullPath) + Path.DirectorySeparatorChar;
			extension = Path.GetExtension(fullPath);
		}

		private void session__RequestSourcePath(ref string path, ref string name, ref string extension)
		{
			SplitPath(sourcePath_, ref path, ref name, ref extension);
		}

		private void session__RequestTargetPath(ref string path, ref string name, ref string extension)
		{
			SplitPath(targetPath_, ref path, ref name, ref extension);
		}

		private void session__RequestPin(int tries, ref string pin)
		{
			triesLeft_ = tries;
			if (PinRequested != null)
			{
				PinRequested(tries);
			}
			eventPinPukEntered_.WaitOne();
			pin = aborted_ ? string.Empty : pin_;
			pin_ = string.Empty;
		}

		private void session__ProgressChanged(int progress, string progressText, string topicText, string detailsText)
		{
			if (ProgressChanged != null)
			{
				ProgressChanged(progress, progressText, topicText, detailsText);
			}
		}

		private void session__SessionFinished()
		{
			if (Finished != null)
			{
				Finished();
			}
		}

		private void session__SessionFailed(Status status)
		{
			if (Failed != null)
			{
				Failed(status);
			}
		}

		#endregion
	}
}

namespace GALRALIX
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Threading;
	using System.Windows.Forms;

	using GALRALIX.PluginManager;
	using GALRALIX.WizardImportStick;
	using static Model.Data.Storage.ModelPool;

	/// <summary>
	/// Runs the stick wizards (Stick > Import and Stick > Clean): finds the stick bases on the
	/// attached stick or in a stick file, then acquires the chosen bases into the case and/or
	/// deletes them from the stick through a stick plug-in (type CSI).
	/// </summary>
	public class WizardImportStickManager
	{
		public delegate void FinishedEventHandler();
		public delegate void FailedEventHandler(Status status);
		public delegate void ProgressEventHandler(int progress, string progressText, string topicText, string detailsText);
		public delegate void StepFailedEventHandler(string baseName, Status status);

		/// <summary>
		/// Raised when every chosen base was processed.
		/// </summary>
		public event FinishedEventHandler Finished;

		/// <summary>
		/// Raised when the session could not run or was aborted.
		/// </summary>
		public event FailedEventHandler Failed;

		public event ProgressEventHandler Progress;

		/// <summary>
		/// Raised for a base the plug-in could not acquire or delete; the session goes on.
		/// </summary>
		public event StepFailedEventHandler StepFailed;

		private StickSession session_;
		private ImportStickType importType_ = ImportStickType.Device;
		private StickBaseInfo[] stickBaseInfo_ = new StickBaseInfo[0];
		private StickBaseInfo[] workedStickBaseInfo_;
		private bool needAcquire_ = true;
		private bool needDelete_;

		public WizardImportStickManager()
		{
		}

		#region Properties

		public ImportStickType ImportType
		{
			get { return importType_; }
			set { importType_ = value; }
		}

		/// <summary>
		/// Bases found on the attached stick by InitStickSession.
		/// </summary>
		public StickBaseInfo[] StickBaseInfo
		{
			get { return stickBaseInfo_; }
		}

		/// <summary>
		/// Bases chosen for the run; null while none are chosen, or when the chosen stick file
		/// could not be read.
		/// </summary>
		public StickBaseInfo[] WorkedStickBaseInfo
		{
			get { return workedStickBaseInfo_; }
			set { workedStickBaseInfo_ = value; }
		}

		public bool NeedAcquire
		{
			get { return needAcquire_; }
			set { needAcquire_ = value; }
		}

		public bool NeedDelete
		{
			get { return needDelete_; }
			set { needDelete_ = value; }
		}

		public StickSession Session
		{
			get { return session_; }
		}

		#endregion

		#region Operations

		/// <summary>
		/// Stick > Import.
		/// </summary>
		public void ShowDialog(Form parentForm)
		{
			if (null == Common.Model)
			{
				Common.ModelPool.New(ModelTypes.Temporary);
			}
			needAcquire_ = true;
			needDelete_ = false;
			using (Form form = new ImportStickForm())
			{
				form.ShowDialog(parentForm);
			}
			DoneSession();
		}

		/// <summary>
		/// Stick > Clean: deletes bases from the stick, acquiring nothing.
		/// </summary>
		public void ShowCleanDialog(Form parentForm)
		{
			importType_ = ImportStickType.Device;
			needAcquire_ = false;
			needDelete_ = true;
			using (Form form = new GALRALIX.WizardCleanStick.CleanStickForm())
			{
				form.ShowDialog(parentForm);
			}
			DoneSession();
		}

		/// <summary>
		/// Reads the bases of the attached stick and opens a session on the first stick plug-in.
		/// </summary>
		public void InitStickSession()
		{
			DoneSession();
			PluginInfo[] plugins = Common.Loader.CSIPlugins;
			Common.Loader.InitializeStickPlugins(plugins);
			stickBaseInfo_ = Common.Loader.StickBaseInfo;
			if (plugins.Length > 0)
			{
				session_ = new StickSession(Common.Model, plugins[0], Common.Options.PluginLog, Common.Options.SerialLog);
				HookToSession();
			}
		}

		/// <summary>
		/// Chooses a stick file: its bases become the worked bases. They stay null when the file
		/// is missing or no stick plug-in is loaded.
		/// </summary>
		public void SetImportStickFile(string path)
		{
			importType_ = ImportStickType.File;
			workedStickBaseInfo_ = null;
			PluginInfo[] plugins = Common.Loader.CSIPlugins;
			if (plugins.Length == 0 || !File.Exists(path))
			{
				return;
			}

			List<StickBaseInfo> bases = new List<StickBaseInfo>();
			Common.Loader.GetStickFileBaseInfo(plugins[0].Path, path,
				new Loader.StickBaseFoundEventHandler(delegate(StickBaseInfo info) { bases.Add(info); }));
			workedStickBaseInfo_ = bases.ToArray();
		}

		/// <summary>
		/// Starts the run on a worker thread; Finished or Failed tells the end.
		/// </summary>
		public void Execute()
		{
			if (session_ == null)
			{
				OnFailed(new Status("WizardImportStick.Status.Action", "WizardImportStick.Status.NoPlugin", "WizardImportStick.Status.Advice"));
				return;
			}
			if (workedStickBaseInfo_ == null || workedStickBaseInfo_.Length == 0)
			{
				OnFailed(new Status("WizardImportStick.Status.Action", "WizardImportStick.Status.NoBases", "WizardImportStick.Status.Advice"));
				return;
			}

			session_.Bases = workedStickBaseInfo_;
			session_.NeedAcquire = needAcquire_;
			session_.NeedDelete = needDelete_;

			Thread thread = new Thread(new ThreadStart(session_.Execute));
			thread.Start();
		}

		public void Abort()
		{
			if (session_ != null)
			{
				session_.Abort();
			}
		}

		public void OnProgress(int progress, string progressText, string topicText, string detailsText)
		{
			if (Progress != null)
			{
				Progress(progress, progressText, topicText, detailsText);
			}
		}

		#endregion

		#region Session

		private void HookToSession()
		{
			session_.SessionFinished += new ASession.SessionFinishedEventHandler(session__SessionFinished);
			session_.SessionFailed += new ASession.SessionFailedEventHandler(session__SessionFailed);
			session_.SessionFatal += new ASession.SessionFatalEventHandler(session__SessionFatal);
			session_.SessionAborted += new ASession.SessionAbortedEventHandler(session__SessionFatal);
			session_.ProgressChanged += new SourceSession.ProgressEventHandler(OnProgress);
		}

		private void DoneSession()
		{
			if (session_ != null)
			{
				session_.SessionFinished -= new ASession.SessionFinishedEventHandler(session__SessionFinished);
				session_.SessionFailed -= new ASession.SessionFailedEventHandler(session__SessionFailed);
				session_.SessionFatal -= new ASession.SessionFatalEventHandler(session__SessionFatal);
				session_.SessionAborted -= new ASession.SessionAbortedEventHandler(session__SessionFatal);
				session_.ProgressChanged -= new SourceSession.ProgressEventHandler(OnProgress);
				session_.Dispose();
				session_ = null;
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
			if (StepFailed != null)
			{
				StepFailed(Path.GetFileNameWithoutExtension(session_.CurrentBase.Path), status);
			}
		}

		private void session__SessionFatal(Status status)
		{
			OnFailed(status);
		}

		private void OnFailed(Status status)
		{
			if (Failed != null)
			{
				Failed(status);
			}
		}

		#endregion
	}
}

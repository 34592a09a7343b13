/*
 * Builds one plugin session at a time for an acquisition, subscribes to its events and re-raises
 * each one as an event of its own for UI listeners. StartWizardAcquisition records the acquisition
 * type and resets the selection, then shows the wizard modally. InitAcquireSession or
 * InitContinueAcquireSession creates the session and copies the type into it, so AcquisitionType
 * must be set first. DoneSession detaches the handlers and disposes the session. When the wizard
 * form is a WizardForm, per-feature success and failure become entries in its message list; other
 * failures are reported through AcquisitionFailed.
 */
namespace GALRALIX
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using System.Runtime.Serialization.Formatters.Binary;

	using GALRALIX.AcquisitionResult;
	using GALRALIX.WizardAcquisition;
	using GALRALIX.PluginManager;

	using Model.Data;
	using static Model.Data.Storage.ModelPool;

	using Foundation.Diagnostics;

	/// <summary>
	/// Contol the acquisition process.
	/// </summary>
	public class AcquisitionManager
	{
		// Transfer messages about current progress
		public delegate void ProgressChangedEventHandler(int progress, string progressText, string topicText, string detailsText );
		/// <summary>
		/// Raised with the session's progress values passed through unchanged.
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged;

		public delegate void TotalProgressChangedEventHandler(double totalProgres);
		public event TotalProgressChangedEventHandler TotalProgressChanged;

		// Handling requating PIN code
		public delegate void PinRequestedEventHandler(int tries, ref string pin);
		/// <summary>
		/// Handlers return the PIN by assigning the ref parameter; with no handler attached, the
		/// session's variable keeps the value it passed in.
		/// </summary>
		public event PinRequestedEventHandler PinRequested;

		// Handling requating PUK code
		public delegate void PukRequestedEventHandler(int tries, ref string pin, ref string puk);
		/// <summary>
		/// Both PIN and PUK come back through ref parameters, the same way as PinRequested.
		/// </summary>
		public event PukRequestedEventHandler PukRequested;

		// Handling pause request
		public delegate void PauseRequestedEventHandler(int waitEnable, int waitValue, string summary, string details);
		public event PauseRequestedEventHandler PauseRequested;

		// Handling enter password request
		public delegate void PasswordRequestedEventHandler(string info, ref string password);
		public event PasswordRequestedEventHandler PasswordRequested;

		// Handling acquisition completed and failed
		public delegate void AcquisitionFinishedEventHandler();
		public event AcquisitionFinishedEventHandler AcquisitionFinished;

		public delegate void AcquisitionFailedEventHandler(GALRALIX.PluginManager.Status status);
		/// <summary>
		/// Raised for fatal and aborted sessions, and for failed sessions only when the wizard form
		/// is not a WizardForm.
		/// </summary>
		public event AcquisitionFailedEventHandler AcquisitionFailed;

		// Handling switching sessions
		public delegate void SessionNextEventHandler();
		public event SessionNextEventHandler SessionNext;

		public delegate void AcquisitionResultRequestedEventHandler(int messageType, string caption, string message, int isRewrite);

		public event AcquisitionResultRequestedEventHandler AcquisitionResultRequested;


		public delegate void EnableCancelEventHandler(bool enabled);
		public event EnableCancelEventHandler EnableCancel;


		public bool AcquisitionClick
		{
			get { return acquisitionClick; }
			set { acquisitionClick = value; }
		}

		/// <summary>
		/// Controls GetContAcqNodes: WorkspaceSelection drops unchecked nodes, while other values
		/// keep every node the search returns. StartWizardAcquisition resets it to All.
		/// </summary>
		public GALRALIX.WizardAcquisition.SpecifySelectionPage.Selection ContinueAcquireSelection
		{
			get { return continueAcquireSelection_; }
			set { continueAcquireSelection_ = value; }
		}

		/// <summary>
		/// Read only when a session is initialised, so changing it afterwards does not affect a
		/// session that already exists.
		/// </summary>
		public GALRALIX.WizardAcquisition.AcquisitionTypes AcquisitionType
		{
			get { return currentAcquisitionType_; }
			set { currentAcquisitionType_ = value; }
		}
		public bool ContinueAcquisitionCurrentPlugin
		{
			get { return continueAcquisitionCurrentPlugin; }
			set { continueAcquisitionCurrentPlugin = value; }
		}

		public bool SortAfterFinish
		{
			get { return sortAfterFinish_; }
			set { sortAfterFinish_ = value; }
		}
		/// <summary>
		/// Null before a session is initialised and again after DoneSession.
		/// </summary>
		public GALRALIX.PluginManager.BaseSession CurrentSession
		{
			get { return session_; }
		}
		public bool EnableWaitProgressWindow
		{
			get { return enableWaitProgressWindow_; }
			set { enableWaitProgressWindow_ = value; }
		}

		private bool sortAfterFinish_ = true;
		private bool acquisitionClick = false;
		private GALRALIX.WizardAcquisition.SpecifySelectionPage.Selection continueAcquireSelection_;
		private GALRALIX.WizardAcquisition.AcquisitionTypes currentAcquisitionType_;

		private bool continueAcquisitionCurrentPlugin = false;

		private GALRALIX.PluginManager.BaseSession session_;

		private bool enableWaitProgressWindow_ = true;
		/// <summary>
		/// The last wizard created by StartWizardAcquisition; its concrete type decides how session
		/// success and failure are reported.
		/// </summary>
		private Form wizardForm_ = null;

		private System.Threading.AutoResetEvent evt = new System.Threading.AutoResetEvent(false);

		public AcquisitionManager()
		{

		}

		#region Acquisition Functions

		/// <summary>
		/// Keeps each top-level item of the model root that has at least one continuable node after
		/// the selection filter. For example, with three root items where only the second has
		/// checked continuable nodes under WorkspaceSelection, the result holds just that one item.
		/// </summary>
		public Model.Data.TreeItem[] GetContAcqDevices()
		{
			var items = new List<Model.Data.TreeItem>();

			foreach (TreeItem item in Common.Model.Root)
			{
				var nodes = GetContAcqNodes(item);
				if (nodes.Count > 0)
				{
					items.Add(item);
				}
			}

			return items.ToArray();
		}

		/// <summary>
		/// Returns the list produced by the search algorithm. Under WorkspaceSelection, unchecked
		/// nodes are removed from it before it is returned.
		/// </summary>
		public List<TreeItem> GetContAcqNodes(Model.Data.TreeItem root)
		{
			var nodes = Common.Model.Algorithms.SearchContinueAcqNodesAlgorithm.Search(root);

			if (continueAcquireSelection_ == GALRALIX.WizardAcquisition.SpecifySelectionPage.Selection.WorkspaceSelection)
			{
				// Unchecked nodes are gathered first and removed in a second loop, because
				// removing from a List while a foreach runs over it throws
				// InvalidOperationException.
				var uncheckedNodes = new List<TreeItem>();

				foreach (var node in nodes)
				{
					if (node.CheckState == Model.Data.CheckState.Unchecked)
						uncheckedNodes.Add(node);
				}

				foreach (var ucheckedNode in uncheckedNodes)
				{
					nodes.Remove(ucheckedNode);
				}
			}

			return nodes;
		}

		/// <summary>
		/// A cell counts as internal when its text starts with "[internal]".
		/// </summary>
		public bool IsInternalProperty(Cell cell)
		{
			string name = cell.ToString();

			return IsInternalPropertyName(name);
		}

		/// <summary>
		/// Binary-serialises the object and returns the stream's buffer as Base64 text, which
		/// DeserializeObject turns back into an object.
		/// </summary>
		public string SerializeObject(object collection)
		{
			MemoryStream stream = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();

			formatter.Serialize(stream, collection);
			string result = Convert.ToBase64String(stream.GetBuffer());

			stream.Close();

			return result;
		}

		public object DeserializeObject(string data)
		{
			object result = null;

			// Convert.FromBase64String throws FormatException when the text is not valid Base64.
			byte[] buffer = Convert.FromBase64String(data);
			MemoryStream stream = new MemoryStream(buffer);
			BinaryFormatter formatter = new BinaryFormatter();

			result = formatter.Deserialize(stream);

			stream.Close();

			return result;
		}

		/// <summary>
		/// Replaces session_ with a new acquisition session built from the current model and the
		/// plugin and serial log options. Detaching and disposing a session is done by DoneSession.
		/// </summary>
		public void InitAcquireSession(GALRALIX.PluginManager.PluginInfo info)
		{
			session_ = new GALRALIX.PluginManager.AcquisitionSession(
				Common.Model,
				info,
				Common.Options.PluginLog,
				Common.Options.SerialLog);
			InitSessionEvents();
		}

		/// <summary>
		/// Same as InitAcquireSession, but creates a session of the continue-acquisition kind.
		/// </summary>
		public void InitContinueAcquireSession(GALRALIX.PluginManager.PluginInfo info)
		{
			session_ = new GALRALIX.PluginManager.ContinueAcquisitionSession(
				Common.Model,
				info,
				Common.Options.PluginLog,
				Common.Options.SerialLog);
			InitSessionEvents();
		}

		private void InitSessionEvents()
		{
			// Every handler attached here is detached in DoneSession, so the two lists must stay
			// in step when an event is added.
			session_.SessionFinished += new GALRALIX.PluginManager.ASession.SessionFinishedEventHandler(session__SessionFinished);
			session_.SessionFailed += new GALRALIX.PluginManager.ASession.SessionFailedEventHandler(session__SessionFailed);
			session_.SessionFatal += new GALRALIX.PluginManager.ASession.SessionFatalEventHandler(session__SessionFatal);
			session_.SessionAborted += new GALRALIX.PluginManager.ASession.SessionAbortedEventHandler(session__SessionAborted);
			session_.SessionNext += new GALRALIX.PluginManager.BaseSession.SessionNextEventHandler(session__SessionNext);
			session_.SessionSucceeded += new GALRALIX.PluginManager.ASession.SessionSucceededEventHandler(session_SessionSucceeded);
			session_.ProgressChanged += new GALRALIX.PluginManager.BaseSession.ProgressEventHandler(session__ProgressChanged);
			session_.TotalProgressChanged += new GALRALIX.PluginManager.BaseSession.TotalProgressEventHandler(session__TotalProgressChanged);
			session_.RequestPin += new GALRALIX.PluginManager.BaseSession.RequestPinEventHandler(session__RequestPin);
			session_.RequestPuk += new GALRALIX.PluginManager.BaseSession.RequestPukEventHandler(session__RequestPuk);
			session_.RequestPause += new GALRALIX.PluginManager.BaseSession.RequestPauseEventHandler(session__RequestPause);
			session_.RequestPassword += new GALRALIX.PluginManager.BaseSession.RequestPasswordEventHandler(session__RequestPassword);
			session_.RequestAcquisitionResult += new GALRALIX.PluginManager.BaseSession.RequestAcquisitionResultEventHandler(session__RequestAcquisitionResult);

			// Both flags are fixed from AcquisitionType at this point. Quick acquisition and
			// continue acquisition are mutually exclusive, and a plain Acquisition leaves both
			// false.
			session_.IsQuickAcquisition = (AcquisitionType == GALRALIX.WizardAcquisition.AcquisitionTypes.QuickAcquisition);

			session_.IsContinueAcquisition = (AcquisitionType == GALRALIX.WizardAcquisition.AcquisitionTypes.ContinueAcquire);

			session_.EnableCancel += new GALRALIX.PluginManager.BaseSession.EnableCancelEventHandler(session__EnableCancel);
		}

		public void DoneSession()
		{
			if (session_ != null)
			{
				// A new delegate instance detaches the handler, because delegates compare equal
				// when their target and method match.
				session_.SessionFinished -= new GALRALIX.PluginManager.ASession.SessionFinishedEventHandler(session__SessionFinished);
				session_.SessionFailed -= new GALRALIX.PluginManager.ASession.SessionFailedEventHandler(session__SessionFailed);
				session_.SessionFatal -= new GALRALIX.PluginManager.ASession.SessionFatalEventHandler(session__SessionFatal);
				session_.SessionAborted -= new GALRALIX.PluginManager.ASession.SessionAbortedEventHandler(session__SessionAborted);
				session_.SessionNext -= new GALRALIX.PluginManager.BaseSession.SessionNextEventHandler(session__SessionNext);
				session_.SessionSucceeded -= new GALRALIX.PluginManager.ASession.SessionSucceededEventHandler(session_SessionSucceeded);
				session_.ProgressChanged -= new GALRALIX.PluginManager.BaseSession.ProgressEventHandler(session__ProgressChanged);
				session_.TotalProgressChanged -= new GALRALIX.PluginManager.BaseSession.TotalProgressEventHandler(session__TotalProgressChanged);
				session_.RequestPin -= new GALRALIX.PluginManager.BaseSession.RequestPinEventHandler(session__RequestPin);
				session_.RequestPuk -= new GALRALIX.PluginManager.BaseSession.RequestPukEventHandler(session__RequestPuk);
				session_.RequestPause -= new GALRALIX.PluginManager.BaseSession.RequestPauseEventHandler(session__RequestPause);
				session_.RequestPassword -= new GALRALIX.PluginManager.BaseSession.RequestPasswordEventHandler(session__RequestPassword);
				session_.RequestAcquisitionResult -= new GALRALIX.PluginManager.BaseSession.RequestAcquisitionResultEventHandler(session__RequestAcquisitionResult);
				session_.EnableCancel -= new GALRALIX.PluginManager.BaseSession.EnableCancelEventHandler(session__EnableCancel);

				// The session is disposed only after all handlers are detached. Clearing the field
				// makes further DoneSession calls do nothing.
				session_.Dispose();
				session_ = null;
			}
		}

		private bool IsInternalPropertyName(string name)
		{
			return name.StartsWith("[internal]");
		}

		#endregion

		#region Operations

		public void StartWizardAcquisition(Form parentForm, AcquisitionTypes type)
		{
			// Creates a temporary model when none exists, so the dirty and root checks that follow
			// never see a null model.
			if (null == Common.Model)
				Common.ModelPool.New(ModelTypes.Temporary);

			// The prompt appears only when the model is dirty and the root has items. Answering No
			// returns before any state changes, so the type and selection keep their earlier
			// values.
			if (Common.Model.IsDirty && 0 != Common.Model.Root.SubItemsCount &&
				DialogResult.No == MessageBox.Show(Common.ResourceManager.GetString("MessageBox.ProceedSavingData.Message"),
				Common.ResourceManager.GetString("MessageBox.ProceedSavingData.Header"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
			{
				return;
			}

			AcquisitionType = type;
			// Resetting the selection stops a workspace filter from an earlier run carrying over
			// into this one.
			continueAcquireSelection_ = GALRALIX.WizardAcquisition.SpecifySelectionPage.Selection.All;

			switch (type)
			{
				case GALRALIX.WizardAcquisition.AcquisitionTypes.Acquisition:
					Tracer.WriteLine("Acquisition", "AcquisitionType");
					break;
				case GALRALIX.WizardAcquisition.AcquisitionTypes.ContinueAcquire:
					Tracer.WriteLine("ContinueAcquisition", "AcquisitionType");
					break;
				case GALRALIX.WizardAcquisition.AcquisitionTypes.QuickAcquisition:
					Tracer.WriteLine("QuickAcquisition", "AcquisitionType");
					break;
			}

			// If the factory returns something that is not a Form, the as-cast gives null and the
			// next line throws. ShowDialog is modal and returns only after the wizard closes.
			wizardForm_ = GALRALIX.Manager.GUIFactory.CreateWizardAcquisition() as Form;
			wizardForm_.ShowDialog(parentForm);
		}


		#endregion

		#region Plugin Events

		private void session__SessionFinished()
		{
			OnAcquisitionFinished();
		}

		/// <summary>
		/// Adds a success message named after the feature the session processed. Nothing is
		/// recorded when the wizard is not a WizardForm or the session has no processed feature.
		/// </summary>
		void session_SessionSucceeded()
		{
			if (wizardForm_ is WizardAcquisition.WizardForm)
			{
				Feature feature = null;

				if (session_ is AcquisitionSession)
				{
					feature = (session_ as PluginManager.AcquisitionSession).ProcessedFeature;
				}
				else if (session_ is ContinueAcquisitionSession)
				{
					feature = (session_ as PluginManager.ContinueAcquisitionSession).ProcessedFeature;
				}

				if (feature != null)
				{
					GALRALIX.AcquisitionResult.Message msg = new GALRALIX.AcquisitionResult.Message(feature.Name);
					(wizardForm_ as WizardAcquisition.WizardForm).Messages.Add(msg);
				}
			}
		}

		/// <summary>
		/// Failures are collected in the wizard's message list together with their status. Only
		/// when there is no WizardForm does this raise AcquisitionFailed, and a failure with a null
		/// feature is then dropped silently.
		/// </summary>
		private void session__SessionFailed(GALRALIX.PluginManager.Status status)
		{
			if (wizardForm_ is WizardAcquisition.WizardForm)
			{
				Feature feature = null;

				if (session_ is AcquisitionSession)
				{
					feature = (session_ as PluginManager.AcquisitionSession).ProcessedFeature;
				}
				else if (session_ is ContinueAcquisitionSession)
				{
					feature = (session_ as PluginManager.ContinueAcquisitionSession).ProcessedFeature;
				}

				if (feature != null)
				{
					GALRALIX.AcquisitionResult.Message msg = new GALRALIX.AcquisitionResult.Message(feature.Name, status);
					(wizardForm_ as WizardAcquisition.WizardForm).Messages.Add(msg);
				}
			}
			else
			{
				OnAcquisitionFailed(status);
			}
		}

		/// <summary>
		/// Fatal and aborted outcomes always raise AcquisitionFailed, whatever form is showing.
		/// </summary>
		private void session__SessionFatal(GALRALIX.PluginManager.Status status)
		{
			OnAcquisitionFailed(status);
		}

		private void session__SessionAborted(GALRALIX.PluginManager.Status status)
		{
			OnAcquisitionFailed(status);
		}

		private void session__ProgressChanged(int progress, string progressText, string topicText, string detailsText)
		{
			OnProgressChanged(progress, progressText, topicText, detailsText);
		}

		private void session__TotalProgressChanged(double progress)
		{
			OnTotalProgressChanged(progress);
		}

		/// <summary>
		/// The ref forwarding lets a value set by a UI handler travel back to the session.
		/// </summary>
		private void session__RequestPin(int tries, ref string pin)
		{
			OnPinRequested(tries, ref pin);
		}

		private void session__RequestPuk(int tries, ref string pin, ref string puk)
		{
			OnPukRequested(tries, ref pin, ref puk);
		}

		private void session__RequestPause(int waitEnable, int waitValue, string summary, string details)
		{
			OnPauseRequested(waitEnable, waitValue, summary, details);
		}

		private void session__RequestPassword(string info, ref string password)
		{
			OnPasswordRequested(info, ref password);
		}

		private void session__RequestAcquisitionResult(int messageType, string caption, string message, int isRewrite)
		{
			OnAcquisitionResultRequsted(messageType, caption, message, isRewrite);
		}

		private void session__SessionNext()
		{
			OnSessionNext();
		}

		private void session__EnableCancel(bool enabled)
		{
			OnEnableCancel(enabled);
		}

		#endregion

		#region Event Generators

		/// <summary>
		/// Each generator checks for null because an event with no subscribers is null, and
		/// invoking it would throw.
		/// </summary>
		private void OnAcquisitionFinished()
		{
			if (AcquisitionFinished != null)
				AcquisitionFinished();
		}

		private void OnAcquisitionFailed(GALRALIX.PluginManager.Status status)
		{
			if (AcquisitionFailed != null)
				AcquisitionFailed(status);
		}

		private void OnSessionNext()
		{
			if (SessionNext != null)
				SessionNext();
		}

		/// <summary>
		/// Public, so code outside the session can also push progress to the same listeners.
		/// </summary>
		public void OnProgressChanged(int progress, string progressText, string topicText, string detailsText)
		{
			if (ProgressChanged != null)
				ProgressChanged(progress, progressText, topicText, detailsText);
		}

		public void OnTotalProgressChanged(double totalProgres)
		{
			if (TotalProgressChanged != null)
				TotalProgressChanged(totalProgres);
		}

		private void OnPinRequested(int tries, ref string pin)
		{
			if (PinRequested != null)
				PinRequested(tries, ref pin);
		}

		private void OnPukRequested(int tries, ref string pin, ref string puk)
		{
			if (PukRequested != null)
				PukRequested(tries, ref pin, ref puk);
		}

		private void OnPauseRequested(int waitEnable, int waitValue, string summary, string details)
		{
			if (PauseRequested != null)
				PauseRequested(waitEnable, waitValue, summary, details);
		}

		private void OnPasswordRequested(string info, ref string password)
		{
			if (PasswordRequested != null)
				PasswordRequested(info, ref password);
		}

		private void OnAcquisitionResultRequsted(int messageType, string caption, string message, int isRewrite)
		{
			if (AcquisitionResultRequested != null)
				AcquisitionResultRequested(messageType, caption, message, isRewrite);
		}

		private void Plugin_SetContinueAcquisition(bool value)
		{
			continueAcquisitionCurrentPlugin = value;
		}

		private void OnEnableCancel(bool enabled)
		{
			if (EnableCancel != null)
				EnableCancel(enabled);
		}

		#endregion
	}
}

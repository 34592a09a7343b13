/*
 * Runs the user interface of one device acquisition: a wizard control whose set of pages depends
 * on the acquisition type, plus handlers for events raised by Common.AcquisitionManager. The
 * constructor builds the controls and title. OnLoad then creates and registers the pages and hooks
 * the events, and OnClosed ends the session and unhooks them. Handlers that need an answer (PIN,
 * PUK, password, wait page) switch the page through CrossThreadOperation.Invoke, then block on
 * eventResume until Resume is set. On finish or failure, CompleteSaving may sort the model, then
 * saves, closes and reopens the database. Closing is allowed only after CloseWisard sets
 * internalClosing; any other close is sent through the cancel logic first.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using GALRALIX.AcquisitionResult;
using GALRALIX.PluginManager;
using Model.Algorithms;
using Model.Data;
using GALRALIX.MagicSorter;

namespace GALRALIX.WizardAcquisition {

	/// <summary>
	/// Acquisition wizard
	/// </summary>
	public class WizardForm : Form, ISorterObserver {

		#region Page codes

		/// <summary>
		/// The welcome page code is shared by both modes, so it has no Continue counterpart.
		/// </summary>
		private const int WelcomePageCode = 32784;

		// Acquisition
		private const int ManufacturerPageCode = 32788;
		private const int HelpPageCode = 32789;
		private const int ModelPageCode = 32790;
		private const int ConnectionPageCode = 32791;
		private const int EntitiesPageCode = 32792;
		private const int ProgressPageCode = 32793;
		private const int WaitProgressPageCode = 32794;
		private const int PasswordPageCode = 32795;
		private const int FinishPageCode = 32796;
		private const int FailedPageCode = 32797;
		private const int PinPageCode = 32798;
		private const int AcqResultPageCode = 32800;

		// Continue acquisition
		private const int ContinueDevicePageCode = 32785;
		/// <summary>
		/// Continue codes reuse values from the acquisition set, for example ContinueHelpPageCode
		/// and ManufacturerPageCode are both 32788. This works because Init clears the wizard and
		/// registers only one mode's pages, so a code must be unique only within its own mode.
		/// </summary>
		private const int ContinueSelectionPageCode = 32786;
		private const int ContinueConnectionPageCode = 32787;
		private const int ContinueHelpPageCode = 32788;
		private const int ContinueProgressPageCode = 32789;
		private const int ContinueWaitProgressPageCode = 32790;
		private const int ContinuePasswordPageCode = 32791;
		private const int ContinueFinishPageCode = 32792;
		private const int ContinueFailedPageCode = 32793;
		private const int ContinuePinPageCode = 32794;
		private const int ContinueAcqResultPageCode = 32796;

		#endregion

		#region Events Handlers
		/// <summary>
		/// Sorting is asked for before saving because CompleteSaving reads SortAfterFinish, which
		/// AskForSorting sets from the user's answer.
		/// </summary>
		private void AcquisitionManager_AcquisitionFinished() {
			bool isAquisitionSucceeded = true;
			try {
				CrossThreadOperation.Invoke(this, delegate {
					AskForSorting();
				});
				// The flag passed here is true, so whether sorting runs depends only on the answer
				// given in AskForSorting.
				CompleteSaving(isAquisitionSucceeded);
			} catch (Exception e) {
				// A failure in sorting or saving is only traced. The finally block still tells the
				// finish page that the session is over.
				Trace.WriteLine("<AcquisitionManager_AcquisitionFinished> Catch and block exception: " + e.Message);
			} finally {
				CrossThreadOperation.Invoke(this, pageFinish.DeviceManagerSessionFinished);
			}
		}

		private void AcquisitionManager_AcquisitionFailed(Status status) {
			try {
				bool isAquisitionSucceeded = false;
				// Clears any earlier choice to sort. Because false is passed below, CompleteSaving
				// skips sorting and only saves and reopens the database.
				Common.AcquisitionManager.SortAfterFinish = false;
				CompleteSaving(isAquisitionSucceeded);
			} catch (Exception e) {
				Trace.WriteLine("<AcquisitionManager_AcquisitionFailed> Catch and block exception: " + e.Message);
			} finally {
				// The status travels inside the object array and is read back as args[0] in
				// AcquisitionManager_AcquisitionFailedInvoke.
				CrossThreadOperation.Invoke(this, AcquisitionManager_AcquisitionFailedInvoke, status);
			}
		}

		private void AcquisitionManager_AcquisitionFailedInvoke(object[] args) {
			pageFailed.DeviceManagerSessionFailed((Status) args[0]);
		}

		/// <summary>
		/// Shows the PIN page of the current mode, then blocks the calling thread until Resume is
		/// set. pin receives whatever the page holds at that moment, including after a cancel,
		/// because the cancel path on this page aborts the session and sets Resume.
		/// </summary>
		private void AcquisitionManager_PinRequested(int tries, ref string pin) {
			CrossThreadOperation.Invoke(this, delegate {
				wizardControl.ChangeWizardPage(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire ? ContinuePinPageCode : PinPageCode);
				pagePin.RequestPinPuk(tries, PageCodes.Pin);
			} );
			// This wait blocks the thread that raised the event. If that were the UI thread, the
			// page could never receive the click that releases it.
			eventResume.WaitOne();
			// eventResume is a manual reset event and stays signalled after Set. Without this
			// Reset, the next WaitOne in any handler would return at once.
			eventResume.Reset();
			pin = pagePin.GetPin;
		}

		/// <summary>
		/// Uses the same page as the PIN request, in PUK mode, and returns both values after the
		/// same wait and reset.
		/// </summary>
		private void AcquisitionManager_PukRequested(int tries, ref string pin, ref string puk) {
			CrossThreadOperation.Invoke(this, delegate {
				wizardControl.ChangeWizardPage(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire ? ContinuePinPageCode : PinPageCode);
				pagePin.RequestPinPuk(tries, PageCodes.Puk);
			} );
			eventResume.WaitOne();
			eventResume.Reset();
			pin = pagePin.GetPin;
			puk = pagePin.GetPuk;
		}

		/// <summary>
		/// Only stores data; nothing is shown here. Any integer other than 1 becomes false. summary
		/// and details are resource keys whose texts are kept for SessionNext. waitValue alone
		/// decides EnableWaitProgressWindow, which SessionNext reads.
		/// </summary>
		private void AcquisitionManager_PauseRequested(int waitEnable, int waitValue, string summary, string details) {
			CrossThreadOperation.Invoke(this, delegate {
				waitValue_ = waitValue == 1 ? true : false;
				waitEnable_ = waitEnable == 1 ? true : false;
				summary_ = Common.ResourceManager.GetString(summary);
				details_ = Common.ResourceManager.GetString(details);
				Common.AcquisitionManager.EnableWaitProgressWindow = waitValue_;
			} );
		}

		/// <summary>
		/// If the wait window is enabled, shows the wait page with the data stored by
		/// PauseRequested and blocks until Resume is set. Otherwise it returns at once. Example:
		/// after PauseRequested with waitValue 1 the session waits here; with 0 it continues.
		/// </summary>
		private void AcquisitionManager_SessionNext() {
			CrossThreadOperation.Invoke(this, delegate {
				if (Common.AcquisitionManager.EnableWaitProgressWindow) {
					if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire) {
						wizardControl.ChangeWizardPage(ContinueWaitProgressPageCode);
					} else {
						wizardControl.ChangeWizardPage(WaitProgressPageCode);
					}
					pageWaitProgress.UpdatePage(waitValue_, waitEnable_, summary_, details_);
				}
			} );
			// The flag is read a second time outside the invoked delegate. The wait happens only
			// if it is still enabled.
			if (Common.AcquisitionManager.EnableWaitProgressWindow) {
				eventResume.WaitOne();
				eventResume.Reset();
			}
		}

		/// <summary>
		/// Same block-until-Resume pattern as the PIN request; password receives the page's value
		/// after release.
		/// </summary>
		private void AcquisitionManager_PasswordRequested(string info, ref string password) {
			CrossThreadOperation.Invoke(this, delegate {
				wizardControl.ChangeWizardPage(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire ? ContinuePasswordPageCode : PasswordPageCode);
				pagePassword.UpdatePage(info);
			} );
			eventResume.WaitOne();
			eventResume.Reset();
			password = pagePassword.GetPassword;
		}


		/// <summary>
		/// Texts from the last PauseRequested; they stay empty until the first one arrives.
		/// </summary>
		private string summary_ = string.Empty;

		private string details_ = string.Empty;

		/// <summary>
		/// Turns one result from the acquisition into a stored message. It first checks that a
		/// target device node exists in the open model. When isRewrite is 1, a new collection
		/// replaces all earlier messages; otherwise the message is appended to Messages. The
		/// collection is serialized through AcquisitionManager, then assigned back to Messages.
		/// </summary>
		private void AcquisitionManager_AcquisitionResultRequested(int messageType, string caption, string message, int isRewrite) {
			CrossThreadOperation.Invoke(this, delegate {
				GALRALIX.AcquisitionResult.Message acquisitionMessage = new GALRALIX.AcquisitionResult.Message();
				MessageCollection acquisitionMessageCollection;
				// The value goes through Convert.ToInt16 first, which throws OverflowException for
				// any value outside the short range.
				acquisitionMessage.Type = (ParseMessageType) Convert.ToInt16(messageType);
				acquisitionMessage.Caption = caption;
				acquisitionMessage.Text = message;
				TreeItem acquisitionItem;
				acquisitionItem = Common.AcquisitionManager.CurrentSession.DeviceNode;
				if (acquisitionItem == null) {
					// With no device node in the session, the last child of the model root is
					// taken. Example: with 3 children, the item at index 2 is kept. With an empty
					// root the result stays null and the exception below is thrown.
					int count = Common.Model.Root.SubItemsCount;
					int index = 0;
					foreach (TreeItem item in Common.Model.Root) {
						if (index == count - 1) {
							acquisitionItem = item;
						}
						index ++;
					}
				}
				else {
					// The node is looked up again by ID so that the instance found is the one held
					// by the current Common.Model.Root.
					acquisitionItem = Common.Model.Algorithms.SearchItemByIdAlgorithm.Search(Common.Model.Root, acquisitionItem.ID);
				}
				if (acquisitionItem == null) {
					// This is thrown inside the invoked delegate, before any message is added or
					// serialized.
					throw new Exception("The DeviceNode is not found");
				}
				bool isRewriteFormerAcquisition = isRewrite == 1 ? true : false;
				if (isRewriteFormerAcquisition == false) {
					// In the append case the existing collection object is changed in place, so
					// any holder of the old reference sees the new message too.
					acquisitionMessageCollection = Messages;
				}
				else {
					acquisitionMessageCollection = new MessageCollection();
				}
				acquisitionMessageCollection.Add(acquisitionMessage);
				// Serialization happens before Messages is reassigned, so in the rewrite case the
				// old collection is still current while it runs.
				Common.AcquisitionManager.SerializeObject(acquisitionMessageCollection);
				Messages = acquisitionMessageCollection;
			});
		}

		#endregion

		#region Fields

		/// <summary>
		/// Action "Next"
		/// </summary>
		private WelcomePage pageWelcome = null;

		/// <summary>
		/// Acquisition: select the device manufacturer
		/// </summary>
		private ManufacturerPage pageManufacturer = null;

		/// <summary>
		/// Acquisition: select the device mode
		/// </summary>
		private ModelsPage pageModels = null;

		/// <summary>
		/// Acquisition: select the connection type
		/// </summary>
		private ConnectionsPage pageConnections = null;

		/// <summary>
		/// Acquisition: select the data to acquire
		/// </summary>
		private EntitiesPage pageEntities = null;

		/// <summary>
		/// Acquisition: show the progress
		/// </summary>
		private ProgressPage pageProgress = null;

		/// <summary>
		/// Acquisition: show the progress .. wait until event occurs..
		/// </summary>
		private WaitProgressPage pageWaitProgress = null;

		/// <summary>
		/// Acquisition:		PasswordRequested
		/// </summary>
		private PasswordPage pagePassword = null;

		/// <summary>
		/// Acquisition:		PinRequested
		/// </summary>
		private PinPage pagePin = null;

		/// <summary>
		/// Acquisition:		Acquisition finished
		/// </summary>
		private FinishPage pageFinish = null;

		/// <summary>
		/// Acquisition:		Can't by device
		/// </summary>
		private FailedPage pageFailed = null;

		/// <summary>
		/// Acquisition help page
		/// </summary>
		private HelpPage pageHelp = null;
		
		/// <summary>
		/// Acquisition Result page
		/// </summary>
		private AcqResultPage pageAcqResult = null;

		/// <summary>
		/// Continue acquisition:	available devices
		/// </summary>
		private DevicesPage pageDevices= null;

		/// <summary>
		/// Continue acquisition:	Specify selection
		/// </summary>
		private SpecifySelectionPage pageSpecifySelection = null;

		/// <summary>
		/// True if form is closed by Finish button.
		/// </summary>
		private bool internalClosing;

		/// <summary>
		/// True if wail progress window is not visible otherwise false.
		/// </summary>
		private bool waitEnable_;

		/// <summary>
		/// True if wail progress window is visible otherwise false.
		/// </summary>
		private bool waitValue_;

		/// <summary>
		/// Wizard control
		/// </summary>
		private RennoVia.Controls.Wizard.WizardControl wizardControl;

		/// <summary>
		/// Components container
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// When false, the next cancel is ignored and the flag is set back to true, so exactly one
		/// cancel is skipped per false assignment.
		/// </summary>
		public bool cancelWizard = true;

		/// <summary>
		/// Manual reset event.
		/// Sets by button event and releases WaitOne call.
		/// 
		/// WaitButton	progress bar - stoping acquisition 
		/// OK			request password
		/// OK			request PIN/PUK
		/// </summary>
		private ManualResetEvent eventResume = new ManualResetEvent(false);

		/// <summary>
		/// Acquisition "Messages"
		/// </summary>
		private MessageCollection messages = new MessageCollection();
		/// <summary>
		/// The setter stores the given reference as is. AcquisitionResultRequested replaces it on
		/// every rewrite.
		/// </summary>
		public MessageCollection Messages {
			get {
				return messages;
			}
			set {
				messages = value;
			}
		}


		#endregion

		/// <summary>
		/// Property to access object outside this class
		/// </summary>
		public ManualResetEvent Resume {
			// Exposes the event that releases a handler blocked in WaitOne. WizardControlCancel
			// also sets it through this property.
			get {
				return eventResume;
			}
		}

		/// <summary>
		/// Property to access object outside this class
		/// </summary>
		public bool CancelWizard {
			get {
				return cancelWizard;
			}
			set {
				cancelWizard = value;
			}
		}

		/// <summary>
		/// Init acquisition variables
		/// </summary>
		private void InitAcquisition() {
			// Placeholders
			pageManufacturer = new ManufacturerPage(); 
			pageModels = new ModelsPage(); 
			pageEntities = new EntitiesPage(); 

			// Init must run first: the shared pages added below (welcome, connections, progress
			// and others) are created there, and only the pages specific to this mode are built in
			// this method.
			wizardControl.WelcomePage = WelcomePageCode;
			wizardControl.FinishPage = FinishPageCode;

			wizardControl.AddPage(WelcomePageCode, pageWelcome);
			wizardControl.AddPage(ManufacturerPageCode, pageManufacturer);
			wizardControl.AddPage(HelpPageCode, pageHelp);
			wizardControl.AddPage(ModelPageCode, pageModels);
			wizardControl.AddPage(ConnectionPageCode, pageConnections);
			wizardControl.AddPage(EntitiesPageCode, pageEntities);
			wizardControl.AddPage(ProgressPageCode, pageProgress);
			wizardControl.AddPage(WaitProgressPageCode, pageWaitProgress);
			wizardControl.AddPage(PasswordPageCode, pagePassword);
			wizardControl.AddPage(PinPageCode, pagePin);
			wizardControl.AddPage(FinishPageCode, pageFinish);
			wizardControl.AddPage(FailedPageCode, pageFailed);
			wizardControl.AddPage(AcqResultPageCode, pageAcqResult);
		}


		/// <summary>
		/// Init continue acquisition variables
		/// </summary>
		private void InitContinueAcquire() {
			// Placeholders
			pageDevices = new DevicesPage();
			pageSpecifySelection = new SpecifySelectionPage();

			wizardControl.WelcomePage = WelcomePageCode;
			// Continue mode keeps the shared welcome page but ends on its own finish code.
			wizardControl.FinishPage = ContinueFinishPageCode;

			wizardControl.AddPage(WelcomePageCode, pageWelcome);
			// This mode has no manufacturer, model or entities pages; the devices and selection
			// pages take their place before connection.
			wizardControl.AddPage(ContinueDevicePageCode, pageDevices);
			wizardControl.AddPage(ContinueSelectionPageCode, pageSpecifySelection);
			wizardControl.AddPage(ContinueConnectionPageCode, pageConnections);
			wizardControl.AddPage(ContinueHelpPageCode, pageHelp);
			wizardControl.AddPage(ContinueProgressPageCode, pageProgress);
			wizardControl.AddPage(ContinueWaitProgressPageCode, pageWaitProgress);
			wizardControl.AddPage(ContinuePasswordPageCode, pagePassword);
			wizardControl.AddPage(ContinuePinPageCode, pagePin);
			wizardControl.AddPage(ContinueFinishPageCode, pageFinish);
			wizardControl.AddPage(ContinueFailedPageCode, pageFailed);
			wizardControl.AddPage(ContinueAcqResultPageCode, pageAcqResult);
		}

		/// <summary>
		/// Init wizard variables
		/// </summary>
		private void Init() {
			// Builds the page set from scratch, so each call starts from an empty wizard.
			Trace.WriteLine("<WizardForm::Init>");

			// Clear pages
			wizardControl.RemovePages();
			// SuspendLayout and ResumeLayout bracket the creation of all pages, so layout runs
			// once at the end.
			this.SuspendLayout();

			// Welcome page is the same for all modes
			pageWelcome = new WelcomePage();
			pageConnections = new ConnectionsPage(); 
			pageProgress = new ProgressPage();
			pageWaitProgress = new WaitProgressPage();
			pagePassword = new PasswordPage();
			pagePin = new PinPage();
			pageFinish = new FinishPage();
			pageFailed = new FailedPage();
			pageHelp = new HelpPage();
			pageAcqResult = new AcqResultPage();

			// QuickAcquisition registers exactly the same pages as Acquisition. An unknown type
			// fails the assert and leaves only the cleared wizard.
			switch (Common.AcquisitionManager.AcquisitionType) {
				case AcquisitionTypes.Acquisition:
					Trace.WriteLine("-- Acquisition --");
					InitAcquisition();
					break;
				case AcquisitionTypes.QuickAcquisition:
					Trace.WriteLine("-- QuickAcquisition --");
					InitAcquisition();
					break;
				case AcquisitionTypes.ContinueAcquire:
					Trace.WriteLine("-- ContinueAcquire --");
					InitContinueAcquire();
					break;
				default:
					Trace.WriteLine("-- default --");
					Trace.Assert(false, "Undefined acquisition mode");
					break;
			}
			this.ResumeLayout(false);
			Trace.WriteLine("</WizardForm::Init>");
		}

		/// <summary>
		/// Initialize components
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
			this.wizardControl = new RennoVia.Controls.Wizard.WizardControl();
			this.SuspendLayout();
			//
			// wizardControl
			// 
			resources.ApplyResources(this.wizardControl, "wizardControl");
			this.wizardControl.Name = "wizardControl";
			this.wizardControl.Finish += new EventHandler(WizardControlFinish);
			this.wizardControl.Cancel += new EventHandler(WizardControlCancel);
			// 
			// WizardForm
			// 
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.wizardControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.IsMdiContainer = true;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WizardForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Closing += new System.ComponentModel.CancelEventHandler(WizardForm_Closing);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Init form title
		/// </summary>
		private void InitResources() {
			// The title is chosen in the constructor, so AcquisitionType must be set before the
			// form is created.
			if (Common.AcquisitionManager.AcquisitionType.Equals(AcquisitionTypes.ContinueAcquire)) {
				this.Text = Common.ResourceManager.GetString("WizardAcquisition.Continue.Text");
			}
			else {
				this.Text = Common.ResourceManager.GetString("WizardAcquisition.Text");
			}
		}

		/// <summary>
		/// WizardForm Closing
		/// </summary>
		private void WizardForm_Closing(object sender, CancelEventArgs e) {
			// A close not started by CloseWisard goes through the cancel logic. internalClosing is
			// checked again afterwards because that logic may call CloseWisard. If it did not, for
			// example after the user answers No, the close is cancelled.
			wizardControl.EnableButton(WizardButtons.Back, false);
			if (!internalClosing) {
				wizardControl.CancelClick();
				if (!internalClosing) {
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Hooks to device manager
		/// </summary>
		private void HookToDevice() {
			// Every handler is attached here, after Init in OnLoad, so each page exists before any
			// event can reach it.
			Common.AcquisitionManager.AcquisitionFinished += new AcquisitionManager.AcquisitionFinishedEventHandler(AcquisitionManager_AcquisitionFinished);
			Common.AcquisitionManager.AcquisitionFailed += new AcquisitionManager.AcquisitionFailedEventHandler(AcquisitionManager_AcquisitionFailed);
			Common.AcquisitionManager.PinRequested += new AcquisitionManager.PinRequestedEventHandler(AcquisitionManager_PinRequested);
			Common.AcquisitionManager.PukRequested += new AcquisitionManager.PukRequestedEventHandler(AcquisitionManager_PukRequested);
			Common.AcquisitionManager.PauseRequested += new AcquisitionManager.PauseRequestedEventHandler(AcquisitionManager_PauseRequested);
			Common.AcquisitionManager.SessionNext += new AcquisitionManager.SessionNextEventHandler(AcquisitionManager_SessionNext);
			Common.AcquisitionManager.PasswordRequested += new AcquisitionManager.PasswordRequestedEventHandler(AcquisitionManager_PasswordRequested);
			Common.AcquisitionManager.AcquisitionResultRequested += new AcquisitionManager.AcquisitionResultRequestedEventHandler(AcquisitionManager_AcquisitionResultRequested);
		}
		
		/// <summary>
		/// Unhooks to device manager
		/// </summary>
		private void UnhookFromDevice() {
			// Removing a new delegate works because delegates with the same target and method
			// compare equal. Handlers are removed in the reverse order of HookToDevice.
			Common.AcquisitionManager.AcquisitionResultRequested -= new AcquisitionManager.AcquisitionResultRequestedEventHandler(AcquisitionManager_AcquisitionResultRequested);
			Common.AcquisitionManager.PasswordRequested -= new AcquisitionManager.PasswordRequestedEventHandler(AcquisitionManager_PasswordRequested);
			Common.AcquisitionManager.SessionNext -= new AcquisitionManager.SessionNextEventHandler(AcquisitionManager_SessionNext);
			Common.AcquisitionManager.PauseRequested -= new AcquisitionManager.PauseRequestedEventHandler(AcquisitionManager_PauseRequested);
			Common.AcquisitionManager.PukRequested -= new AcquisitionManager.PukRequestedEventHandler(AcquisitionManager_PukRequested);
			Common.AcquisitionManager.PinRequested -= new AcquisitionManager.PinRequestedEventHandler(AcquisitionManager_PinRequested);
			Common.AcquisitionManager.AcquisitionFailed -= new AcquisitionManager.AcquisitionFailedEventHandler(AcquisitionManager_AcquisitionFailed);
			Common.AcquisitionManager.AcquisitionFinished -= new AcquisitionManager.AcquisitionFinishedEventHandler(AcquisitionManager_AcquisitionFinished);
		}

		/// <summary>
		/// Hook to sorter
		/// </summary>
		private void HookToSorter() {
			// Sorter progress reaches OnSetProgress, which ignores it unless acquisition sorting
			// is running.
			Common.SorterManager.ProgressChanged += new GALRALIX.MagicSorter.SorterManager.ProgressChangedEventHandler(OnSetProgress);
		}

		/// <summary>
		/// Unhook from sorter
		/// </summary>
		private void UnhookFromSorter() {
			Common.SorterManager.ProgressChanged -= new GALRALIX.MagicSorter.SorterManager.ProgressChangedEventHandler(OnSetProgress);
		}


		#region Overrides

		/// <summary>
		/// Cleanup
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Only the designer container is disposed here, and only when disposing is true.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// OnClosed
		/// </summary>
		protected override void OnClosed(EventArgs e) {
			Trace.WriteLine("<WizardForm::OnClosed>");
			wizardControl.EnableButton(WizardButtons.Back, false);
			// The session is ended while the handlers are still attached; they are detached just
			// after.
			Common.AcquisitionManager.DoneSession();
			UnhookFromDevice();
			UnhookFromSorter();
			base.OnClosed(e);
			Trace.WriteLine("</WizardForm::OnClosed>");
		}
		
		/// <summary>
		/// OnClosing
		/// </summary>
		protected override void OnClosing(CancelEventArgs e) {
			wizardControl.EnableButton(WizardButtons.Back, false);
			base.OnClosing(e);
		}
		
		/// <summary>
		/// OnLoad
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			Trace.WriteLine("<WizardForm::OnLoad>");
			// Order matters: pages are built, then events are hooked, then the wizard is activated
			// on the registered welcome page.
			Init();
			HookToDevice();
			HookToSorter();
			wizardControl.Activate();
			base.OnLoad(e);
			Trace.WriteLine("</WizardForm::OnLoad>");
		}

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public WizardForm() {
			// internalClosing starts false, so any close before CloseWisard goes through the
			// cancel path.
			internalClosing	= false;
			InitializeComponent();
			InitResources();
			TabStop = false;
		}

		/// <summary>
		/// The flag is set before Close so that WizardForm_Closing lets this close through.
		/// </summary>
		public void CloseWisard() {
			internalClosing = true;
			Close();
		}

		/// <summary>
		/// WizardControlCancel
		/// </summary>
		private void WizardControlCancel(object sender, EventArgs e) {
			// Skips one cancel when cancelWizard was cleared, and re-arms it for the next one.
			if (!cancelWizard) {
				cancelWizard = true;
				return;
			}
			// These codes stay 0 for an unknown acquisition type, so the comparisons below match
			// no registered page code.
			int finishPage = 0;
			int finishPage2 = 0;
			int progressPage = 0;

			switch (Common.AcquisitionManager.AcquisitionType) {
				case AcquisitionTypes.Acquisition:
					finishPage = FailedPageCode;
					finishPage2 = FinishPageCode;
					progressPage = ProgressPageCode;
					break;
				case AcquisitionTypes.QuickAcquisition:
					finishPage = FailedPageCode;
					finishPage2 = FinishPageCode;
					progressPage = ProgressPageCode;
					break;
				case AcquisitionTypes.ContinueAcquire:
					finishPage = ContinueFailedPageCode;
					finishPage2 = ContinueFinishPageCode;
					progressPage = ContinueProgressPageCode;
					break;
			}

			// On the finish or failed page the form closes with no question. On any other page the
			// user must confirm with Yes.
			if( !(wizardControl.SelectedPage.Equals( finishPage2 )) && !(wizardControl.SelectedPage.Equals (finishPage ))) { 
				DialogResult dr = MessageBox.Show(this,
					Common.ResourceManager.GetString("WizardAcquisition.Action.Cancel"),
					Common.ResourceManager.GetString("WizardAcquisition.Text"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);

				if (DialogResult.Yes == dr) {
					wizardControl.EnableButton(WizardButtons.Back, false);

					// A running sort is aborted first, whatever page is shown.
					if (Common.SorterManager.AcquisitionSorting) {
						Common.SorterManager.Abort();
						Common.SorterManager.AcquisitionSorting = false;
					}

					// On the progress page the session is only aborted; the form stays open.
					if (wizardControl.SelectedPage.Equals(progressPage)) {
						Common.AcquisitionManager.CurrentSession.Abort();
						wizardControl.EnableButton(WizardButtons.Back, false);
					}
					else {
						// On the wait page the plugin is disconnected and the form closes at once.
						if (wizardControl.SelectedPage.Equals(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire ? ContinueWaitProgressPageCode : WaitProgressPageCode)) {
							wizardControl.EnableButton(WizardButtons.Back, false);
							Common.AcquisitionManager.CurrentSession.Plugin.Disconnect();
							CloseWisard();
						}
						else {
							// On the PIN page the session is aborted and Resume is set, so the PIN
							// or PUK handler blocked in WaitOne returns.
							if (wizardControl.SelectedPage.Equals(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire ? ContinuePinPageCode : PinPageCode)) {
								Common.AcquisitionManager.CurrentSession.Abort();
								wizardControl.EnableButton(WizardButtons.Back, false);
								wizardControl.EnableButton(WizardButtons.Next, false);
								Resume.Set();
							}
							else {
								// On the password page, aborting and setting Resume likewise
								// release the blocked password handler.
								if (wizardControl.SelectedPage.Equals(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire ? ContinuePasswordPageCode : PasswordPageCode)) {
									Common.AcquisitionManager.CurrentSession.Abort();
									wizardControl.EnableButton(WizardButtons.Back, false);
									Resume.Set();
								}
								else {
									// On any other page, such as welcome or the selection pages,
									// the form simply closes.
									CloseWisard();
								}
							}
						}
					}
				}
			} 
			else {
				wizardControl.EnableButton(WizardButtons.Back, false);
				CloseWisard();
			}
		}

		/// <summary>
		/// WizardControlFinish
		/// </summary>
		private void WizardControlFinish(object sender, EventArgs e) {
			// Finish is disabled before closing so a second click cannot start another close.
			wizardControl.EnableButton(WizardButtons.Finish, false);	
			CloseWisard();
		}

		/// <summary>
		/// The messages below update the progress page with -1 as progress and a status text.
		/// Sorting runs only when SortAfterFinish is set and the acquisition succeeded. The local
		/// node count reaches the totalSorter_ field only through OnInitProgress, which
		/// OnSetProgress needs to compute a percentage. AcquisitionSorting is true only while Sort
		/// runs.
		/// </summary>
		private void CompleteSaving(bool isAquisitionSucceeded) {
			Common.AcquisitionManager.OnProgressChanged(-1, "", "", "Please wait...");
			Common.AcquisitionManager.OnTotalProgressChanged(-1);
			if (Common.AcquisitionManager.SortAfterFinish) {
				if (isAquisitionSucceeded) {
					Common.SorterManager.AcquisitionSorting = true;
					int totalSorter_ = Common.Model.Algorithms.SubNodesCountAlgorithm.Execute(Common.Model.Root);
					OnInitProgress(totalSorter_);
					Common.AcquisitionManager.OnProgressChanged(-1, "", "", Common.ResourceManager.GetString("WizardAcquisition.ProgressPage.Sorting"));
					Common.SorterManager.Sort(Common.Model.Root);
					Common.SorterManager.AcquisitionSorting = false;
				}
			}
			Common.AcquisitionManager.OnProgressChanged(-1, "", "", Common.ResourceManager.GetString("Application.Database.Saving"));
			// The model is saved, closed and reopened from the same path, then made writable
			// before OnDatabaseAcquired is raised. EnableWaitProgressWindow is cleared between
			// close and open, so a later SessionNext does not block.
			Common.Model.Save();
			string path = Common.Model.GetPath();
			Common.Model.Close();
			Common.AcquisitionManager.EnableWaitProgressWindow = false;
			Common.Model.Open(path);
			Common.Model.ReadOnlyMode = false;
			Common.Model.OnDatabaseAcquired();
		}

		private void AskForSorting() {
			// The question is shown for every service except mSIM_Card_Seizure. Button2, which is
			// No, is the default answer.
			if (Common.Service != ServiceEnum.mSIM_Card_Seizure) {
                DialogResult result = MessageBox.Show(
					Manager.GUIFactory.MainForm,
					Common.ResourceManager.GetString("WizardAcquisition.Sorting.MessageBox.Text"),
					Common.ResourceManager.GetString("WizardAcquisition.Sorting.MessageBox.Caption"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2
					);

				if (DialogResult.Yes == result) {
					Common.AcquisitionManager.SortAfterFinish = true;
				} else {
					Common.AcquisitionManager.SortAfterFinish = false;
				}
			} else {
				// Under that service no question is asked and sorting is always off.
				Common.AcquisitionManager.SortAfterFinish = false;
			}
		}

		/// <summary>
		/// Set Message. Implementation of ISorterObserver.
		/// </summary>
		/// <param name="message"></param>
		public void OnSetMessage(string message) {
			// Forwards sorter messages to the same progress channel that acquisition uses, with -1
			// as progress.
			Common.AcquisitionManager.OnProgressChanged(-1, "", "", message);
		}

		/// <summary>
		/// Init Progress. Implementation of ISorterObserver.
		/// </summary>
		/// <param name="totalItems"></param>
		public void OnInitProgress(int totalItems) {
			// Sets the total that OnSetProgress divides by; a zero or negative value disables
			// percentage updates.
			totalSorter_ = totalItems;
		}

		/// <summary>
		/// Set Progress. Implementation of ISorterObserver.
		/// </summary>
		/// <param name="items"></param>
		public void OnSetProgress(int items) {
			// Nothing is reported before a positive total is set, or when the sort was not started
			// by CompleteSaving.
			if ((totalSorter_ <= 0) || (!Common.SorterManager.AcquisitionSorting)) {
				return;
			}
			// Integer division truncates and the result is capped. Example: 250 of 1000 gives 25,
			// 999 of 1000 gives 99, and 1200 of 1000 gives 120, which is clamped to 100.
			int progress = 100 * items / totalSorter_;
			if (progress > 100) {
				progress = 100;
			}
			// Only the percentage changes; the text arguments are passed as null.
			Common.AcquisitionManager.OnProgressChanged(progress, null, null, null);
		}

		/// <summary>
		/// Starts at -1, so OnSetProgress reports nothing until OnInitProgress sets a positive
		/// total.
		/// </summary>
		private int totalSorter_ = -1;
	}

}

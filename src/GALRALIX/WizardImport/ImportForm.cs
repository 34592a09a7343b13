namespace GALRALIX.WizardImport {
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;
	using RennoVia.Controls.Wizard;

	public class ImportForm : Form {
		private bool internalClosing = false;
		private StartPage _start = new StartPage();
		private TypePage _type = new TypePage();
		private SourcePage _source = new SourcePage();
		private TowerSourcePage _towerSource = new TowerSourcePage();
		private TowerSettingsPage _towerSettings = new TowerSettingsPage();
		private PreprocessPage _preprocess = new PreprocessPage();
		private ProcessPage _process = new ProcessPage();
		private FinishPage _finish = new FinishPage();
		private FailedPage _failed = new FailedPage();
		private RennoVia.Controls.Wizard.WizardControl WizardImport;

		private System.ComponentModel.Container components;

		public ImportForm() {
			InitializeComponent();
			Initialize();
		}

		private void Initialize() {
			WizardImport.FinishPage = -1; // WARNING: It's important to set FinishPage=-1 & WizardPage=0 before adding pages to the
			WizardImport.SelectedPage = 0; // WizardControl. The WizardControl.AddPage sample code requires the last added page to be
			// a WelcomePage, so we must reset these once the pages are added.

			WizardImport.WelcomePage = -1; // See above.

			this.Text = Common.ResourceManager.GetString("WizardImport.Text");
			WizardImport.SuspendLayout();

			//
			// pages
			//
			WizardImport.AddPage(0, _start);
			WizardImport.AddPage(1, _type);
			WizardImport.AddPage(2, _source);
			WizardImport.AddPage(3, _towerSource);
			WizardImport.AddPage(4, _towerSettings);
			WizardImport.AddPage(5, _preprocess);
			WizardImport.AddPage(6, _process);
			WizardImport.AddPage(7, _finish);
			WizardImport.AddPage(8, _failed);
			// Going forward from the process page leads to the finish page (7), and going back
			// leads to the failure page (8).
			_process.BackPage = 8;
			_process.NextPage = 7;

			ResumeLayout(true);

			WizardImport.WelcomePage = 0;
			WizardImport.FinishPage = 7;
			WizardImport.Activate();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.WizardImport = new RennoVia.Controls.Wizard.WizardControl();
			this.SuspendLayout();
			// 
			// WizardImport
			// 
			this.WizardImport.Location = new System.Drawing.Point(0, 0);
			this.WizardImport.Name = "WizardImport";
			this.WizardImport.Size = new System.Drawing.Size(490, 361);
			this.WizardImport.TabIndex = 0;
			this.WizardImport.Cancel += new System.EventHandler(this.WizardImportCancel);
			this.WizardImport.Finish += new System.EventHandler(this.WizardImportFinish);
			// 
			// ImportForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 362);
			this.ControlBox = false;
			this.Controls.Add(this.WizardImport);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Zenvador\'s Device Seizure Import Wizard";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ImportForm_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The manager is reached through Common and can outlive this form. Unhooking here keeps
		/// its events from reaching a closed form.
		/// </summary>
		protected override void OnClosed(EventArgs e) {
			UnhookFromManager();
			base.OnClosed(e);
		}

		protected override void OnLoad(EventArgs e) {
			HookToManager();
			base.OnLoad(e);
		}

		private void HookToManager() {
			Common.WizardBackupImportManager.OnSessionFinished += WizardBackupImportManager_OnSessionFinished;
			Common.WizardBackupImportManager.OnSessionFailed += WizardBackupImportManager_OnSessionFailed;
			Common.WizardBackupImportManager.OnSessionAborted += WizardBackupImportManager_OnSessionAborted;
		}

		private void UnhookFromManager() {
			Common.WizardBackupImportManager.OnSessionAborted -= WizardBackupImportManager_OnSessionAborted;
			Common.WizardBackupImportManager.OnSessionFinished -= WizardBackupImportManager_OnSessionFinished;
			Common.WizardBackupImportManager.OnSessionFailed -= WizardBackupImportManager_OnSessionFailed;
		}

		/// <summary>
		/// Page 8 is the failure page. The import is already over there, so the form closes without
		/// asking.
		/// </summary>
		private void WizardImportCancel(object sender, EventArgs e) {
			int currentPage = WizardImport.SelectedPage;
			if (!currentPage.Equals(8)) {
				DialogResult result = MessageBox.Show(this, Common.ResourceManager.GetString("WizardImport.Messages.Cancel"),
					Common.ResourceManager.GetString("WizardImport.Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);

				if (DialogResult.Yes == result) {
					internalClosing = true;
					// On the process page the running session is aborted instead of closing the
					// form. The form then stays open until the abort handler shows the failure
					// page.
					if (WizardImport.SelectedPage.Equals(6)) {
						internalClosing = false;
						Common.WizardBackupImportManager.Session.Abort();
					} else {
						Close();
					}
				} else {
					// When the user declines while on the process page, the running import goes
					// on.
					internalClosing = false;
				}
			} else {
				internalClosing = true;
				Close();
			}
		}

		private void WizardImportFinish(object sender, EventArgs e) {
			internalClosing = true;
			Close();
		}

		/// <summary>
		/// A close not started by the wizard is routed through the Cancel button, so the user is
		/// asked to confirm. The close goes ahead only if that handler set internalClosing;
		/// otherwise it is cancelled.
		/// </summary>
		private void ImportForm_Closing(object sender, CancelEventArgs e) {
			if (false == internalClosing) {
				WizardImport.CancelClick();
				if (false == internalClosing) {
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// The case database is saved, closed and reopened at the same path so the form works with
		/// the file after the import. This is skipped when the model has no path.
		/// </summary>
		private void WizardBackupImportManager_OnSessionFinished() {
			try {
				if (Common.Model.GetPath() != string.Empty) {
					Common.Model.Save();
					// The path is read before Close so that Open reopens the same file.
					string path = Common.Model.GetPath();
					Common.Model.Close();
					Common.Model.Open(path);
					Common.Model.ReadOnlyMode = false;
					Common.Model.OnDatabaseAcquired();
				}
			} catch (Exception x) {
				Trace.WriteLine("<BackupImportManager_Finished> Catch and block exception: " + x.Message);
			} finally {
				// The page change is marshalled onto the form's thread.
				CrossThreadOperation.Invoke(this, () => {
					WizardImport.ChangeWizardPage(7);
				});
			}
		}

		private void WizardBackupImportManager_OnSessionFailed(PluginManager.Status status) {
			try {
				if (Common.Model.GetPath() != string.Empty) {
					Common.Model.Save();
					string path = Common.Model.GetPath();
					Common.Model.Close();
					Common.Model.Open(path);
					Common.Model.ReadOnlyMode = false;
					Common.Model.OnDatabaseAcquired();
				}
			} catch (Exception x) {
				Trace.WriteLine("<BackupImportManager_Failed> Catch and block exception: " + x.Message);
			} finally {
				// CrossThreadOperation makes it so that current status MUST be passed to the
				// failure page as an invocation argument, so that it would always remain unchanged
				// even when the session is deleted afterwards (in the finish code). Otherwise,
				// the failure page becomes exposed to a null reference exception.
				CrossThreadOperation.Invoke(this, WizardBackupImportManager_OnSessionFailedInvoke, new object[] { status });
			}
		}

		private void WizardBackupImportManager_OnSessionFailedInvoke(object[] args) {
			_failed.WizardBackupImportManagerFailed((PluginManager.Status)args[0]);
		}

		/// <summary>
		/// An aborted session ends on the same failure page as a failed one.
		/// </summary>
		private void WizardBackupImportManager_OnSessionAborted(PluginManager.Status status) {
			try {
				if (Common.Model.GetPath() != string.Empty) {
					Common.Model.Save();
					string path = Common.Model.GetPath();
					Common.Model.Close();
					Common.Model.Open(path);
					Common.Model.ReadOnlyMode = false;
					Common.Model.OnDatabaseAcquired();
				}
			} catch (Exception x) {
				Trace.WriteLine("<BackupImportManager_Failed> Catch and block exception: " + x.Message);
			} finally {
				// CrossThreadOperation makes it so that current status MUST be passed to the
				// failure page as an invocation argument, so that it would always remain unchanged
				// even when the session is deleted afterwards (in the finish code). Otherwise,
				// the failure page becomes exposed to a null reference exception.
				CrossThreadOperation.Invoke(this, WizardBackupImportManager_OnSessionAbortedInvoke, new object[] { status });
			}
		}

		private void WizardBackupImportManager_OnSessionAbortedInvoke(object[] args) {
			_failed.WizardBackupImportManagerFailed((PluginManager.Status)args[0]);
		}

	}
}

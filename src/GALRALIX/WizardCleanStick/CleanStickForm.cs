/*
 * Hosts a six-page cleaning wizard in a fixed tool window and keeps the shared model in step with
 * the stick import manager. The constructor builds the controls, registers the pages under fixed
 * ids and marks the start and finish pages. Loading the form subscribes to the manager's Finished
 * and Failed events, and closing it unsubscribes. Either event, if the model has a path and
 * unsaved changes, saves it, reopens the same path writable and announces the acquisition. A close
 * not started by the wizard's Cancel or Finish is turned into a cancel request.
 */
using System;
using System.Windows.Forms;

using GALRALIX.PluginManager;


namespace GALRALIX.WizardCleanStick
{
    public class CleanStickForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Page ids used as keys in AddPage; SelectedPage is compared against the finish and failed
        /// ids to decide whether cancelling needs confirmation.
        /// </summary>
        private const int startPageId_ = 0;
        private const int entriesPageId_ = 1;
        private const int preprocessPageId_ = 2;
        private const int processPageId_ = 3;
        private const int finishPageId_ = 4;
        private const int failedPageId_ = 5;
        
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Set to true only when Cancel or Finish has decided to close; CleanStickFormClosing lets
        /// the close through only then.
        /// </summary>
        private bool internalClosing_ = false;

        private RennoVia.Controls.Wizard.WizardControl WizardCleanStick;
        
        private StartPage startPage_ = new StartPage();
        private EntriesPage entriesPage_ = new EntriesPage();
        private PreprocessPage preprocessPage_ = new PreprocessPage();
        private ProcessPage processPage_ = new ProcessPage();
        private FinishPage finishPage_ = new FinishPage();
        private FailedPage failedPage_ = new FailedPage();

		public CleanStickForm()
		{
            internalClosing_ = false;
            // InitializeComponent must run first, since Initialize uses the wizard control it
            // creates.
            InitializeComponent();
			Initialize();
		}

        private void ModelEnableCancelButton(bool enable)
        {
            this.WizardCleanStick.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Cancel,enable);
        }

		protected override void
		OnLoad( EventArgs e ) 
		{
            // The manager's events reach this form only between load and OnClosed, where they are
            // removed again.
            HookToDevice();
			base.OnLoad( e );
		}
		
		protected override void
		OnClosed( EventArgs e ) 
		{
            UnhookFromDevice();
            base.OnClosed (e);
		}

		protected override void
		Dispose( bool disposing )
		{
			if ( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Exposes the finish and failed page ids to other code as static values.
        /// </summary>
        public static int FinishPagetId
        {
            get {return finishPageId_;}
        }

        public static int FailedPagetId
        {
            get {return failedPageId_;}
        }

        private void Initialize()
		{
			// Welcome and finish pages are cleared to -1 before any page is added and set to real
			// ids only after all six pages are registered.
			this.WizardCleanStick.FinishPage = -1;
			this.WizardCleanStick.SelectedPage = 0;
			this.WizardCleanStick.WelcomePage = -1;
            this.Text = Common.ResourceManager.GetString("WizardCleanStick.Text");
        
			WizardCleanStick.SuspendLayout();
            WizardCleanStick.AddPage(startPageId_, startPage_);            
            WizardCleanStick.AddPage(entriesPageId_, entriesPage_);
            WizardCleanStick.AddPage(preprocessPageId_, preprocessPage_);
            WizardCleanStick.AddPage(processPageId_, processPage_);
            WizardCleanStick.AddPage(finishPageId_, finishPage_);
            WizardCleanStick.AddPage(failedPageId_, failedPage_);
                		
			this.ResumeLayout( true );

            this.WizardCleanStick.WelcomePage = startPageId_;
            this.WizardCleanStick.FinishPage = finishPageId_;
            this.WizardCleanStick.Activate();
		}

        private void WizardCleanStickCancel(object sender, System.EventArgs e)
        {

            // On the finish or failed page there is nothing left to interrupt, so the wizard
            // closes without asking; on any other page a No answer keeps it open.
            if (this.WizardCleanStick.SelectedPage != CleanStickForm.finishPageId_
                && this.WizardCleanStick.SelectedPage != CleanStickForm.failedPageId_)
                {
                    DialogResult r = System.Windows.Forms.MessageBox.Show(
                            this,
                            Common.ResourceManager.GetString("WizardCleanStick.Messages.Cancel"),
                            Common.ResourceManager.GetString("WizardCleanStick.Text"),
                            System.Windows.Forms.MessageBoxButtons.YesNo,
                            System.Windows.Forms.MessageBoxIcon.Question);
                    if (r != DialogResult.Yes)
                    {
                        return;
                    }
                }
            // Set before Close so that CleanStickFormClosing does not cancel this close.
            internalClosing_ = true;
            Close();
        }

        private void WizardCleanStickFinish(object sender, System.EventArgs e)
        {
            internalClosing_ = true;
            Close();
        }

        private void CleanStickFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close not flagged by the wizard is routed through its cancel click; if that does
            // not set internalClosing_, the close is cancelled and the form stays open.
            if (!internalClosing_)
            {
                this.WizardCleanStick.CancelClick();
                if (!internalClosing_)
                    e.Cancel = true;
            }
        }

        private void AcquisitionManager_AcquisitionFinished()
        {
			// Runs only for a model with a non-empty path and unsaved changes; the path is read
			// after Save, then the model is closed, reopened from that path, set writable, and
			// OnDatabaseAcquired is raised.
			if(Common.Model.GetPath() != string.Empty && Common.Model.IsDirty)
			{
                Common.Model.Save();
				string path = Common.Model.GetPath();

				Common.Model.Close();
				Common.Model.Open(path);
                Common.Model.ReadOnlyMode = false;                
                Common.Model.OnDatabaseAcquired();
			}
        }

        private void AcquisitionManager_AcquisitionFailed(Status status)
        {
            // Same reload as on success, so changes already in the model are saved even when
            // acquisition fails.
            if(Common.Model.GetPath() != string.Empty && Common.Model.IsDirty)
            {
                Common.Model.Save();
                string path = Common.Model.GetPath();

                Common.Model.Close();
                Common.Model.Open(path);
                Common.Model.ReadOnlyMode = false;                
                Common.Model.OnDatabaseAcquired();
            }
        }

        private void HookToDevice()
        {
            Common.WizardImportStickManager.Finished        += new GALRALIX.WizardImportStickManager.FinishedEventHandler(AcquisitionManager_AcquisitionFinished);
            Common.WizardImportStickManager.Failed          +=new GALRALIX.WizardImportStickManager.FailedEventHandler(AcquisitionManager_AcquisitionFailed);
        }
        
        private void UnhookFromDevice()
        {
            // Removing a newly created delegate works because delegates with the same target and
            // method compare equal.
            Common.WizardImportStickManager.Finished        -= new GALRALIX.WizardImportStickManager.FinishedEventHandler(AcquisitionManager_AcquisitionFinished);
            Common.WizardImportStickManager.Failed          -= new GALRALIX.WizardImportStickManager.FailedEventHandler(AcquisitionManager_AcquisitionFailed);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.WizardCleanStick = new RennoVia.Controls.Wizard.WizardControl();
            this.SuspendLayout();
            // 
            // WizardCleanStick
            // 
            this.WizardCleanStick.Location = new System.Drawing.Point(0, 0);
            this.WizardCleanStick.Name = "WizardCleanStick";
            this.WizardCleanStick.Size = new System.Drawing.Size(490, 361);
            this.WizardCleanStick.TabIndex = 0;
            this.WizardCleanStick.Cancel += new System.EventHandler(this.WizardCleanStickCancel);
            this.WizardCleanStick.Finish += new System.EventHandler(this.WizardCleanStickFinish);
            // 
            // CleanStickForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(490, 362);
            this.ControlBox = false;
            this.Controls.Add(this.WizardCleanStick);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CleanStickForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Zenvador\'s Device Seizure CSI Stick Cleaning Wizard";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.CleanStickFormClosing);
            this.ResumeLayout(false);

		}
		#endregion
	}
}

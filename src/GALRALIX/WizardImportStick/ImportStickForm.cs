/*
 * Hosts the stick import wizard: the form builds a WizardControl, registers nine pages by their Id
 * values, and sends both Cancel and window closing through one confirmation path. From load to
 * close it listens to Common.WizardImportStickManager. Either the Finished or the Failed event
 * runs CompleteSaving, which saves and reopens the model, sorts it if that option is on, and
 * announces the acquired database. As an ISorterObserver it passes sorter progress back to the
 * manager as percentages.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GALRALIX;
using GALRALIX.AcquisitionResult;
using GALRALIX.PluginManager;
using GALRALIX.MagicSorter;

using RennoVia.Controls.Wizard;
using Model;
using Model.Algorithms;

namespace GALRALIX.WizardImportStick
{
	/// <summary>
	/// Summary description for ImportStickForm.
	/// </summary>
	public class ImportStickForm : Form, ISorterObserver
	{
		#region private data
		/// <summary>
		/// Item count from OnInitProgress. OnSetProgress divides by it, so OnInitProgress must come
		/// first.
		/// </summary>
		private int totalSorter_ = 0;
		/// <summary>
		/// Set just before this form closes itself; ImportStickFormClosing lets a close through
		/// only when it is true.
		/// </summary>
		private bool internalClosing_ = false;
		private System.ComponentModel.Container components;
		private WizardControl WizardImportStick;

		private StartPage       startPage_       = new StartPage();
		private EntriesPage     entriesPage_     = new EntriesPage();
		private PreprocessPage  preprocessPage_  = new PreprocessPage();
        private ProcessPage     processPage_     = new ProcessPage();
        private AcqResultPage   acqResultPage_   = new AcqResultPage();
        private FinishPage      finishPage_      = new FinishPage();
        private FailedPage      failedPage_      = new FailedPage();
        private TypePage        typePage_        = new TypePage();
        private SourcePage      sourcePage_      = new SourcePage();
	
		private MessageCollection messages = new MessageCollection();
		#endregion
		
        #region constructor & destructor
		public ImportStickForm()
		{
            // Copies the auto sorting option into the acquisition manager before any page is
            // built; CompleteSaving reads it once acquisition ends.
            Common.AcquisitionManager.SortAfterFinish = Common.Options.AutoSorting;
            InitializeComponent();
			Initialize();
		}
        #endregion

        #region private methods
        private void ModelEnableCancelButton(bool enable)
        {
            WizardImportStick.EnableButton(WizardButtons.Cancel, enable);
        }
	    #endregion

		#region protected methods
		protected override void OnLoad(EventArgs e)
		{
			// Hooking in OnLoad and unhooking in OnClosed ties the manager subscriptions to the
			// window's lifetime.
			HookToDevice();

			base.OnLoad(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			UnhookFromDevice();

			base.OnClosed(e);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		
		#region Members of ISorterObserver

		public void OnSetMessage(string message)
		{
			Common.WizardImportStickManager.OnProgress(-1, "", "", message);
		}

		public void OnInitProgress(int totalItems)
		{
			totalSorter_ = totalItems;
		}

		public void OnSetProgress(int items)
		{	
			// Multiplying before dividing keeps integer precision: 30 of 120 items gives 3000 /
			// 120 = 25, whereas 30 / 120 first would give 0.
			Common.WizardImportStickManager.OnProgress(100 * items / totalSorter_, null, null, null);	
		}
		#endregion
        
	    #region properties
        public static int FinishPagetId
        {
            get { return 5; }
        }

        public static int FailedPagetId
        {
            get { return 6; }
        }
        
        public static int AcqResultPageId
        {
            get { return 4; }
        }

        public MessageCollection Messages
		{
            get { return messages; }
            set { messages = value; }
		}
		#endregion
        
        #region private methods
        private void Initialize()
		{
			// Welcome and finish are cleared to -1 while the pages are added. They are set to the
			// real ids only after every page is registered, just before Activate.
			WizardImportStick.FinishPage  = -1;
			WizardImportStick.SelectedPage = 0;
			WizardImportStick.WelcomePage  = -1;

			this.Text = Common.ResourceManager.GetString("WizardImportStick.Text");

			WizardImportStick.SuspendLayout();

			WizardImportStick.AddPage(StartPage.Id,         (IWizardPage)startPage_);
            WizardImportStick.AddPage(TypePage.Id,          (IWizardPage)typePage_);
            WizardImportStick.AddPage(PreprocessPage.Id,    (IWizardPage)preprocessPage_);
            WizardImportStick.AddPage(ProcessPage.Id,       (IWizardPage)processPage_);
            WizardImportStick.AddPage(AcqResultPage.Id,     (IWizardPage)acqResultPage_);
            WizardImportStick.AddPage(FinishPage.Id,        (IWizardPage)finishPage_);
            WizardImportStick.AddPage(FailedPage.Id,        (IWizardPage)failedPage_);
            WizardImportStick.AddPage(EntriesPage.Id,       (IWizardPage)entriesPage_);
            WizardImportStick.AddPage(SourcePage.Id,        (IWizardPage)sourcePage_);

			this.ResumeLayout(true);

            WizardImportStick.WelcomePage = StartPage.Id;
            WizardImportStick.FinishPage  = FinishPage.Id;
            WizardImportStick.Activate();
            
		}
		private void CompleteSaving()
		{
			Common.WizardImportStickManager.OnProgress(-1, "", "", Common.ResourceManager.GetString("Application.Database.Saving"));
			Common.Model.Save();
			// The path is read before Close so the same database can be reopened.
			string path = Common.Model.GetPath();
			Common.Model.Close();
			Common.Model.Open(path);
			Common.Model.ReadOnlyMode = false;

			// Sorting runs on the reopened model, and OnDatabaseAcquired is raised only after
			// saving, reopening and any sorting are done.
			if (Common.AcquisitionManager.SortAfterFinish)
			{
				Common.SorterManager.Sort(Common.Model.Root);
			}

			Common.Model.OnDatabaseAcquired();
		}
		#endregion
		
        private void WizardImportStickCancel(object sender, EventArgs e)
		{
			// On the finish and failed pages the form closes without a prompt. On the preprocess
			// and process pages a Yes only aborts the running import, and the form stays open. On
			// any other page a Yes closes the form and a No keeps it.
			if (           WizardImportStick.SelectedPage.Equals(FinishPage.Id)) {}
			else if (      WizardImportStick.SelectedPage.Equals(FailedPage.Id)) {}
			else if ( (    WizardImportStick.SelectedPage.Equals(PreprocessPage.Id)) ||
				      (    WizardImportStick.SelectedPage.Equals(ProcessPage.Id) ) )
			{
                DialogResult result = MessageBox.Show(this, Common.ResourceManager.GetString("WizardImportStick.ProcessPage.OnCancel.MessageBox.Text"), Common.ResourceManager.GetString("WizardImportStick.Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (DialogResult.Yes == result)
				{
					Common.WizardImportStickManager.Abort();
				}
				return;
			}
			else                
            {
		        DialogResult result = MessageBox.Show(this, Common.ResourceManager.GetString("WizardImportStick.Messages.Cancel"), Common.ResourceManager.GetString("WizardImportStick.Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (DialogResult.Yes != result) return;
            }
			internalClosing_ = true;
			Close();
		}

        private void WizardImportStickFinish(object sender, EventArgs e)
		{	
			internalClosing_ = true;
			Close();
		}
        
        private void ImportStickFormClosing(object sender, CancelEventArgs e)
        {
            // A close not started by this form is routed through the wizard's Cancel button, and
            // it goes ahead only if that handler set internalClosing_.
            if (internalClosing_ != true)
			{
				WizardImportStick.CancelClick();
				if (internalClosing_ != true)
				{
					e.Cancel = true;
				}
			}
        }

        #region private methods
        private void AcquisitionManager_AcquisitionFinished()
        {
            CompleteSaving();
        }

        /// <summary>
        /// A failed acquisition goes through the same save, reopen and sort steps as a finished
        /// one.
        /// </summary>
        private void AcquisitionManager_AcquisitionFailed(Status status)
        {
            CompleteSaving();
        }

        private void HookToDevice()
        {
            Common.WizardImportStickManager.Finished += new WizardImportStickManager.FinishedEventHandler(this.AcquisitionManager_AcquisitionFinished);
            Common.WizardImportStickManager.Failed   += new WizardImportStickManager.FailedEventHandler(this.AcquisitionManager_AcquisitionFailed);
            
        }
        
        private void UnhookFromDevice()
        {
            Common.WizardImportStickManager.Finished -= new WizardImportStickManager.FinishedEventHandler(this.AcquisitionManager_AcquisitionFinished);
            Common.WizardImportStickManager.Failed   -= new WizardImportStickManager.FailedEventHandler(this.AcquisitionManager_AcquisitionFailed);
            
        }
        #endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.WizardImportStick = new RennoVia.Controls.Wizard.WizardControl();
            this.SuspendLayout();
            // 
            // WizardImportStick
            // 
            this.WizardImportStick.Location = new System.Drawing.Point(0, 0);
            this.WizardImportStick.Name = "WizardImportStick";
            this.WizardImportStick.Size = new System.Drawing.Size(490, 361);
            this.WizardImportStick.TabIndex = 0;
            this.WizardImportStick.Cancel += new System.EventHandler(this.WizardImportStickCancel);
            this.WizardImportStick.Finish += new System.EventHandler(this.WizardImportStickFinish);
            // 
            // ImportStickForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(490, 362);
            this.ControlBox = false;
            this.Controls.Add(this.WizardImportStick);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportStickForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Zenvador\'s Device Seizure CSI Stick Import Wizard";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ImportStickFormClosing);
            this.ResumeLayout(false);

		}
		#endregion
		
	}
}

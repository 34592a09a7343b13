/*
 * Hosts a report-generation wizard in a fixed tool-window dialog. The constructor builds the
 * WizardControl. Initialize then registers eight pages under the integer keys in the static fields
 * and subscribes to the model's EnableCancelButton event, which Dispose removes again. The
 * internalClosing flag gates closing: it is set only by a confirmed cancel, a cancel on the failed
 * page, or Finish. Any other close attempt is sent through the wizard's cancel handling and vetoed
 * unless that handling set the flag. Finish can also open the generated target through the shell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Text;

using Export;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	public class ReportsForm : System.Windows.Forms.Form
	{

        /// <summary>
        /// These are the page keys passed to AddPage. SelectedPage is compared against them, for
        /// example failed (7) in ReportWizardCancel.
        /// </summary>
        public static int start = 0;
        public static int scheme = 1;
        public static int mode = 2;
        public static int target = 3;
        public static int preprocess = 4;
        public static int process = 5;
        public static int finish = 6;
        public static int failed = 7;
        
        private StartPage _start = new StartPage();
		private SchemePage _schemes = new SchemePage();
        private ModePage _mode = new ModePage();
        private TargetPage _target = new TargetPage();
        private PreprocessPage _preprocess = new PreprocessPage();
		private ProcessPage _process = new ProcessPage();
        private FinishPage _finish = new FinishPage();
        private FailedPage _failed = new FailedPage();
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Only code paths that decide to close set this to true. ReportsForm_Closing cancels any
		/// close while it is still false.
		/// </summary>
		private bool internalClosing;
		private RennoVia.Controls.Wizard.WizardControl ReportWizard;


		public ReportsForm()
		{
			internalClosing = false;
			InitializeComponent();
			Initialize();
		}

		

		private void Initialize()
		{
			// Welcome and finish pages are cleared to -1 before any page exists. They are set to
			// start and finish only after every page has been added.
			ReportWizard.FinishPage = -1;
			ReportWizard.SelectedPage = 0;
            ReportWizard.WelcomePage = -1;

            // The title's resource key depends on whether the selected scheme is named exactly
            // "XML". A null scheme uses the generic report key.
            string wizTitle = Common.WizardReportManager.SelectedScheme != null
                              && Common.WizardReportManager.SelectedScheme.Name == "XML" ? 
                                "WizardXMLReport.Text" : "WizardReport.Text";
            Text = Common.ResourceManager.GetString(wizTitle);

			ReportWizard.SuspendLayout();
			ReportWizard.AddPage(start, _start);
			ReportWizard.AddPage(scheme, _schemes);
            ReportWizard.AddPage(mode, _mode);
			ReportWizard.AddPage(target, _target);
            ReportWizard.AddPage(preprocess, _preprocess);
            ReportWizard.AddPage(process, _process);
            ReportWizard.AddPage(finish, _finish);            
            ReportWizard.AddPage(failed, _failed);
            
            // Navigation from the process page is fixed: Back returns to preprocess (4) and Next
            // goes to finish (6).
            _process.BackPage = preprocess;
			_process.NextPage = finish;            
            
            ResumeLayout(true);

            ReportWizard.WelcomePage = start;
            ReportWizard.FinishPage = finish;
            
            ReportWizard.Activate();
            // Lets the model toggle the wizard's Cancel button while the form is open.
            Common.Model.EnableCancelButton += 
                new Model.Data.Storage.IStorageModel.EnableCancelButtonEventHandler(Model_EnableCancelButton);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{                  
                // Removing a freshly created delegate works because delegate equality compares the
                // target object and the method.
                Common.Model.EnableCancelButton -= new Model.Data.Storage.IStorageModel.EnableCancelButtonEventHandler(Model_EnableCancelButton);
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
            ReportWizard = new RennoVia.Controls.Wizard.WizardControl();
            SuspendLayout();

            ReportWizard.Location = new Point(0,0);
            ReportWizard.Name = "ReportWizard";
            ReportWizard.Size = new Size(490, 361);
            ReportWizard.TabIndex = 0;
            ReportWizard.Cancel += new EventHandler(ReportWizardCancel);
            ReportWizard.Finish += new EventHandler(ReportWizardFinish);

            AutoScaleMode = AutoScaleMode.None;
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(490, 362);
            ControlBox = false;
            Controls.Add(ReportWizard);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ReportsForm";            
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Zenvador's Device Seizure Report Wizard";
            Closing += new CancelEventHandler(ReportsForm_Closing);
            ResumeLayout(false);
		}

		private void ReportWizardCancel(object sender, EventArgs e)
		{	
			// While MessageLock is set, cancel requests are ignored completely and the form stays
			// open.
			if (Common.WizardReportManager.MessageLock == false)
            {
                // On the failed page the form closes without asking. On any other page the user
                // must answer Yes to the cancel message.
                if (failed == ReportWizard.SelectedPage)
                {
                    internalClosing = true;
                    Close();
                }
                else
                {
                    string
                        wizTitle = Common.WizardReportManager.SelectedScheme != null
                        && Common.WizardReportManager.SelectedScheme.Name == "XML" ?
                          "WizardXMLReport.Text" : "WizardReport.Text",
                        wizBody = Common.WizardReportManager.SelectedScheme != null
                        && Common.WizardReportManager.SelectedScheme.Name == "XML" ?
                          "WizardXMLReport.Messages.Cancel" : "WizardReport.Messages.Cancel";

                    DialogResult result = MessageBox.Show(this, Common.ResourceManager.GetString(wizBody),
                                          Common.ResourceManager.GetString(wizTitle),
                                          MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (DialogResult.Yes == result)
                    {
                        internalClosing = true;
                        Close();
                    }
                }
            }
		}

		private void ReportWizardFinish(object sender, EventArgs e)
		{
            // The flag is set before Close so that ReportsForm_Closing lets this close through.
            internalClosing = true;
			Close();
			// Target is opened with the shell verb "Open". Any exception from starting the process
			// is swallowed, so a failed open shows no error.
			try
			{
				if (Common.WizardReportManager.OpenAfterGeneration)
				{
					Process f = new Process();
					f.StartInfo.FileName = Common.WizardReportManager.Target;
					f.StartInfo.Verb = "Open";
					f.Start();
				}
			}
			catch (Exception)
			{
			}
			
		}

        private void Model_EnableCancelButton(bool enable)
        {
            ReportWizard.EnableButton(WizardButtons.Cancel,enable);
        }

        private void ReportsForm_Closing(object sender, CancelEventArgs e)
        {
            // A close the code did not start is sent through the wizard's cancel click. If
            // internalClosing is still false after that call, the close is vetoed.
            if (!internalClosing)
            {
                ReportWizard.CancelClick();
                if (!internalClosing) e.Cancel = true;
            }
            
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using GALRALIX.WizardBurn;
using Model.Data;

namespace GALRALIX.WizardBurn
{
	/// <summary>
	/// Holds the description of one disc recorder. The Id is fixed when the object is built, and
	/// both lists start out empty, never null.
	/// </summary>
	public class RecorderInfo
	{
		public RecorderInfo(string id)
		{
			id_ = id;
			SupportedProfiles = new List<string>();
			VolumePathNames = new List<string>();
		}

		#region Properties
		public string Id
		{
			get { return id_; }
		}

		public string ProductId
		{
			get;
			set;
		}

		public string ProductRevision
		{
			get;
			set;
		}

		public string VendorId
		{
			get;
			set;
		}

		public bool CanLoadMedia
		{
			get;
			set;
		}

		public bool IsSupported
		{
			get;
			set;
		}

		public List<string> SupportedProfiles
		{
			get;
			set;
		}

		public List<string> VolumePathNames
		{
			get;
			set;
		}
		#endregion

		private string id_;
	}

	/// <summary>
	/// Burn form definition.
	/// </summary>
	public class BurnForm : Form
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public BurnForm()
		{
			InitializeComponent();
			InitializeWizard();
		}

		/// <summary>
		/// Initializes and setup wizard.
		/// </summary>
		private void InitializeWizard()
		{
			// Welcome and finish pages are unset while the pages are added and are only assigned
			// once all pages exist.
			burnWizard_.FinishPage = -1;
			burnWizard_.SelectedPage = 0;
			burnWizard_.WelcomePage = -1;
			burnWizard_.SuspendLayout();

			// The page indexes are also hard-coded in burnWizard_Cancel: 4 is the burn in progress
			// and 6 is the failure page.
			burnWizard_.AddPage(0, pageStart_);
			burnWizard_.AddPage(1, pageRecorders_);
			burnWizard_.AddPage(2, pageOptions_);
			burnWizard_.AddPage(3, pagePreprocess_);
			burnWizard_.AddPage(4, pageProcess_);
            burnWizard_.AddPage(5, pageFinish_);
            burnWizard_.AddPage(6, pageFailed_);

            // From the process page, Back leads to the failure page and Next leads to the finish
            // page.
            pageProcess_.BackPage = 6;
            pageProcess_.NextPage = 5;

			ResumeLayout(true);

			burnWizard_.WelcomePage = 0;
            burnWizard_.FinishPage = 5;

			burnWizard_.Activate();
		}

		/// <summary>
		/// Setup wizard control.
		/// </summary>
		private void InitializeComponent()
		{
            this.burnWizard_ = new RennoVia.Controls.Wizard.WizardControl();
            this.SuspendLayout();
            // 
            // burnWizard_
            // 
            this.burnWizard_.Location = new System.Drawing.Point(0, 0);
            this.burnWizard_.Name = "burnWizard_";
            this.burnWizard_.Size = new System.Drawing.Size(490, 361);
            this.burnWizard_.TabIndex = 0;
            this.burnWizard_.Finish += new System.EventHandler(this.burnWizard_Finish);
            this.burnWizard_.Cancel += new System.EventHandler(this.burnWizard_Cancel);
            // 
            // BurnForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(490, 362);
            this.ControlBox = false;
            this.Controls.Add(this.burnWizard_);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BurnForm";
            this.Text = Common.ResourceManager.GetString("WizardBurn.Title");
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.burnForm_Closing);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Cancels the wizard burn process.
		/// </summary>
		/// <param name="sender">The object sent the message.</param>
		/// <param name="e">An System.EventArgs containing data related to this event.</param>
		private void burnWizard_Cancel(object sender, EventArgs e)
		{
			//  Special case = form closing on "page" directly after finish
			if (6 == burnWizard_.SelectedPage)
			{
				// The flag is set before Close so that burnForm_Closing lets the close go through
				// instead of cancelling it again.
				closing_ = true;
				Close();
			}
			else if (4 == burnWizard_.SelectedPage)	// Process page
			{
				//  If wizard is currently burning
				DialogResult dr = MessageBox.Show(
					this, Common.ResourceManager.GetString("WizardBurn.Messages.CancelBurn"),
					Common.ResourceManager.GetString("WizardBurn.Title"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Exclamation);
				// During the burn, answering Yes only asks for the write to stop. The form stays
				// open.
				if (DialogResult.Yes == dr)
				{
					Common.WizardBurnManager.CancelWrite();
				}
			}
			else
			{
				DialogResult dr = MessageBox.Show(
					this, Common.ResourceManager.GetString("WizardBurn.Messages.Cancel"),
					Common.ResourceManager.GetString("WizardBurn.Title"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
				if (DialogResult.Yes == dr)
				{
					closing_ = true;
					Close();
				}
			}
		}

		/// <summary>
		/// Finish button clicked handler.
		/// </summary>
		/// <param name="sender">The object sent the message.</param>
		/// <param name="e">An System.EventArgs containing data related to this event.</param>
		private void burnWizard_Finish(object sender, EventArgs e)
		{
			closing_ = true;
			Close();
		}

		/// <summary>
		/// Handles burn form Closing event.
		/// </summary>
		/// <param name="sender">The object sent the message.</param>
		/// <param name="e">An System.ComponentModel.CancelEventArgs containing data related to this event.</param>
		private void burnForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing from outside the wizard, such as Alt+F4, is sent through the wizard's cancel
			// logic. The close is blocked unless that logic set closing_.
			if (!closing_)
			{
				burnWizard_.CancelClick();
				if (!closing_)
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Wizard control.
		/// </summary>
		private RennoVia.Controls.Wizard.WizardControl burnWizard_;

		/// <summary>
		/// Closing flag.
		/// </summary>
		private bool closing_;

		/// <summary>
		/// Start page.
		/// </summary>
		private StartPage pageStart_ = new StartPage();
   
		/// <summary>
		/// Recorders select page.
		/// </summary>
		private RecordersPage pageRecorders_ = new RecordersPage();
    
		/// <summary>
		/// Options select page.
		/// </summary>
		private OptionsPage pageOptions_ = new OptionsPage();
  
		/// <summary>
		/// Preprocess page.
		/// </summary>
		private PreprocessPage pagePreprocess_ = new PreprocessPage();
           
		/// <summary>
		/// Burn process page.
		/// </summary>
		private ProcessPage pageProcess_ = new ProcessPage();
   
		/// <summary>
		/// Burn failed page.
		/// </summary>
		private FailedPage pageFailed_ = new FailedPage();
        
		/// <summary>
		/// Finish page.
		/// </summary>
		private FinishPage pageFinish_ = new FinishPage();
	}	
}

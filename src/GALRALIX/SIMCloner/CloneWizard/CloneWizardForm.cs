using System;
using System.ComponentModel;
using System.Windows.Forms;
using GALRALIX.PluginManager;
using RennoVia.Controls.Wizard;

namespace GALRALIX.SIMCloner.CloneWizard
{
	/// <summary>
	/// SIM cloning wizard: welcome, source card, target card, copy (with the PIN page when the
	/// source card asks for it), then finish or failed.
	/// </summary>
	public class CloneWizardForm : Form
	{
		public const int WelcomePageCode = 0;
		public const int SourcePageCode = 1;
		public const int TargetPageCode = 2;
		public const int ProgressPageCode = 3;
		public const int PinPageCode = 4;
		public const int FinishPageCode = 10;
		public const int FailedPageCode = 11;

		private WizardControl wizardControl_;
		private WelcomePage welcomePage_ = new WelcomePage();
		private SourcePage sourcePage_ = new SourcePage();
		private TargetPage targetPage_ = new TargetPage();
		private ProgressPage progressPage_ = new ProgressPage();
		private PinPage pinPage_ = new PinPage();
		private FinishPage finishPage_ = new FinishPage();
		private FailedPage failedPage_ = new FailedPage();

		/// <summary>
		/// True once the form may close without asking.
		/// </summary>
		private bool internalClosing_;

		public CloneWizardForm()
		{
			InitializeComponent();

			Text = Common.ResourceManager.GetString("SimClonerWizard.Text");

			wizardControl_.AddPage(WelcomePageCode, welcomePage_);
			wizardControl_.AddPage(SourcePageCode, sourcePage_);
			wizardControl_.AddPage(TargetPageCode, targetPage_);
			wizardControl_.AddPage(ProgressPageCode, progressPage_);
			wizardControl_.AddPage(PinPageCode, pinPage_);
			wizardControl_.AddPage(FinishPageCode, finishPage_);
			wizardControl_.AddPage(FailedPageCode, failedPage_);
			wizardControl_.WelcomePage = WelcomePageCode;
			wizardControl_.FinishPage = FinishPageCode;
			// The progress page moves on only when the copy ends.
			progressPage_.NextPage = FinishPageCode;
		}

		private void InitializeComponent()
		{
			this.wizardControl_ = new WizardControl();
			this.SuspendLayout();
			this.wizardControl_.Location = new System.Drawing.Point(0, 0);
			this.wizardControl_.Name = "wizardControl_";
			this.wizardControl_.Size = new System.Drawing.Size(490, 361);
			this.wizardControl_.TabIndex = 0;
			this.wizardControl_.Cancel += new EventHandler(this.wizardControl__Cancel);
			this.wizardControl_.Finish += new EventHandler(this.wizardControl__Finish);
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(490, 362);
			this.ControlBox = false;
			this.Controls.Add(this.wizardControl_);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CloneWizardForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Closing += new CancelEventHandler(this.CloneWizardForm_Closing);
			this.ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			Common.SimCloningManager.PinRequested += new CloningManager.PinRequestedEventHandler(Manager_PinRequested);
			Common.SimCloningManager.Finished += new CloningManager.FinishedEventHandler(Manager_Finished);
			Common.SimCloningManager.Failed += new CloningManager.FailedEventHandler(Manager_Failed);
			wizardControl_.Activate();
			base.OnLoad(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			Common.SimCloningManager.PinRequested -= new CloningManager.PinRequestedEventHandler(Manager_PinRequested);
			Common.SimCloningManager.Finished -= new CloningManager.FinishedEventHandler(Manager_Finished);
			Common.SimCloningManager.Failed -= new CloningManager.FailedEventHandler(Manager_Failed);
			base.OnClosed(e);
		}

		private void Manager_PinRequested(int triesLeft)
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				wizardControl_.ChangeWizardPage(PinPageCode);
			});
		}

		private void Manager_Finished()
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				wizardControl_.ChangeWizardPage(FinishPageCode);
			});
		}

		/// <summary>
		/// The failed page becomes the wizard's last page, so its Close button finishes.
		/// </summary>
		private void Manager_Failed(Status status)
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				wizardControl_.FinishPage = FailedPageCode;
				failedPage_.SimClonerSessionFailed(status);
			});
		}

		private void wizardControl__Finish(object sender, EventArgs e)
		{
			internalClosing_ = true;
			Close();
		}

		/// <summary>
		/// On the finish and failed pages the copy is over and the form closes. While the copy
		/// runs (progress or PIN page) it is aborted and the failed page follows; elsewhere the
		/// user confirms.
		/// </summary>
		private void wizardControl__Cancel(object sender, EventArgs e)
		{
			int page = wizardControl_.SelectedPage;
			if (page != FinishPageCode && page != FailedPageCode)
			{
				DialogResult result = MessageBox.Show(this,
					Common.ResourceManager.GetString("SimClonerWizard.Messages.Cancel"),
					Common.ResourceManager.GetString("SimClonerWizard.Text"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (DialogResult.Yes != result)
				{
					return;
				}
				if (page == ProgressPageCode || page == PinPageCode)
				{
					Common.SimCloningManager.Abort();
					return;
				}
			}
			internalClosing_ = true;
			Close();
		}

		private void CloneWizardForm_Closing(object sender, CancelEventArgs e)
		{
			if (!internalClosing_)
			{
				wizardControl_.CancelClick();
				if (!internalClosing_)
				{
					e.Cancel = true;
				}
			}
		}
	}
}

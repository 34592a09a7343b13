using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Runs the report: entering the page starts the manager's report thread, the bar follows its
	/// progress (0-100), and the wizard moves to the finish page when the report is written or to
	/// the failed page when it fails.
	/// </summary>
	public class ProcessPage : InteriorPage
	{
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelTextDetails;
		private System.ComponentModel.IContainer components = null;

		public ProcessPage()
		{
			InitializeComponent();
			HookToManager();

			this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			this.Title = Common.ResourceManager.GetString("WizardReport.ProcessPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardReport.ProcessPage.Subtitle");
		}

		private void HookToManager()
		{
			Common.WizardReportManager.Reported += new WizardReportManager.ReportedEventHandler(ManagerReported);
			Common.WizardReportManager.Aborted += new WizardReportManager.AbortedEventHandler(ManagerAborted);
			Common.WizardReportManager.Failed += new WizardReportManager.FailedEventHandler(ManagerFailed);
			Common.WizardReportManager.ProgressChanged += new WizardReportManager.ProgressChangedEventHandler(ManagerProgressChanged);
		}

		private void UnhookFromManager()
		{
			Common.WizardReportManager.Reported -= new WizardReportManager.ReportedEventHandler(ManagerReported);
			Common.WizardReportManager.Aborted -= new WizardReportManager.AbortedEventHandler(ManagerAborted);
			Common.WizardReportManager.Failed -= new WizardReportManager.FailedEventHandler(ManagerFailed);
			Common.WizardReportManager.ProgressChanged -= new WizardReportManager.ProgressChangedEventHandler(ManagerProgressChanged);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnhookFromManager();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.labelTextDetails = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(40, 248);
			this.progressBar.Maximum = 100;
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(408, 23);
			this.progressBar.TabIndex = 1;
			// 
			// labelTextDetails
			// 
			this.labelTextDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labelTextDetails.Location = new System.Drawing.Point(45, 137);
			this.labelTextDetails.Name = "labelTextDetails";
			this.labelTextDetails.Size = new System.Drawing.Size(400, 40);
			this.labelTextDetails.TabIndex = 2;
			this.labelTextDetails.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ProcessPage
			// 
			this.Controls.Add(this.labelTextDetails);
			this.Controls.Add(this.progressBar);
			this.Name = "ProcessPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.progressBar, 0);
			this.Controls.SetChildIndex(this.labelTextDetails, 0);
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);

			this.Wizard.EnableButton(WizardButtons.Next, false);
			this.Wizard.EnableButton(WizardButtons.Back, false);
			progressBar.Value = 0;

			Common.WizardReportManager.Proceed(Common.Model);
		}

		/// <summary>
		/// Holding the report mutex while the user answers keeps the report from passing its
		/// guarded steps until the question is settled.
		/// </summary>
		public override void OnCancel(EventArgs args)
		{
			System.Threading.Mutex mutex = Common.WizardReportManager.ReportMutex;
			if (mutex != null)
			{
				mutex.WaitOne();
			}
			DialogResult val = MessageBox.Show(this, Common.ResourceManager.GetString("WizardReport.ProcessPage.OnCancel.MessageBox.Text"),
				Common.ResourceManager.GetString("WizardReport.Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (DialogResult.Yes == val)
			{
				Common.WizardReportManager.Abort();
				this.Wizard.EnableButton(WizardButtons.Cancel, false);
			}
			else
			{
				this.Wizard.EnableButton(WizardButtons.Cancel, true);
			}
			if (mutex != null)
			{
				mutex.ReleaseMutex();
			}
		}

		#region event handling
		private void ManagerReported()
		{
			CrossThreadOperation.Invoke(this, delegate {
				this.Wizard.ChangeWizardPage(this.NextPage);
			});
		}

		private void ManagerFailed(bool result, string text)
		{
			CrossThreadOperation.Invoke(this, delegate {
				this.Wizard.ChangeWizardPage(ReportsForm.failed);
			});
		}

		private void ManagerAborted()
		{
			CrossThreadOperation.Invoke(this, delegate {
				// An aborted report finishes the whole wizard.
				this.Wizard.OnFinish(new EventArgs());
			});
		}

		private void ManagerProgressChanged(Int32 progress, String text)
		{
			CrossThreadOperation.Invoke(this, delegate {
				if (progress >= progressBar.Minimum && progress <= progressBar.Maximum)
					progressBar.Value = progress;
				if (text != null)
					labelTextDetails.Text = text;
			});
		}
		#endregion
	}
}

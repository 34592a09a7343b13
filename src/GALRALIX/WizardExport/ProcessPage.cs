/*
 * Wizard page that runs an export through the shared Common.WizardExportManager and shows its
 * progress. The constructor subscribes to the manager's Exporting, Progress, Exported and Aborted
 * events, and Dispose unsubscribes. Entering the page locks Back and Next and calls Proceed with
 * Common.Model. The handlers pass their work to the page's thread with
 * CrossThreadOperation.Invoke, where they set the bar's range and value, change the status text,
 * move to the next page or finish the wizard. Cancel asks for confirmation while holding the
 * manager's Mutex.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	/// <summary>
	/// Summary description for ProcessPage.
	/// </summary>
	public class ProcessPage : InteriorPage
	{
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelTextDetails;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public ProcessPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			HookToManager();

			this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			this.Title = Common.ResourceManager.GetString("WizardExport.ProcessPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardExport.ProcessPage.Subtitle");
		}
		#region methods
		#region internal methods: delegates
		private void HookToManager()
		{
			Common.WizardExportManager.Exporting+= new GALRALIX.WizardExportManager.ExportingEventHandler(ManagerExporting);
			Common.WizardExportManager.Aborted+= new GALRALIX.WizardExportManager.AbortedEventHandler(ManagerAborted);
			Common.WizardExportManager.Exported+= new GALRALIX.WizardExportManager.ExportedEventHandler(ManagerExported);
			Common.WizardExportManager.Progress+= new GALRALIX.WizardExportManager.ProgressEventHandler(ManagerProgress);
		}
		/// <summary>
		/// Removes the same four handlers; new delegate instances still match because delegates
		/// compare equal by target and method.
		/// </summary>
		private void UnhookFromManager()
		{
			Common.WizardExportManager.Exporting-= new GALRALIX.WizardExportManager.ExportingEventHandler(ManagerExporting);
			Common.WizardExportManager.Aborted-= new GALRALIX.WizardExportManager.AbortedEventHandler(ManagerAborted);
			Common.WizardExportManager.Exported-= new GALRALIX.WizardExportManager.ExportedEventHandler(ManagerExported);
			Common.WizardExportManager.Progress-= new GALRALIX.WizardExportManager.ProgressEventHandler(ManagerProgress);
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The manager's events hold references to this page, so unhooking here stops them
				// from keeping it alive or calling into a disposed control.
				UnhookFromManager();
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelTextDetails = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(40, 248);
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
		#endregion

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage (args, PrevPage);

			this.Wizard.EnableButton(WizardButtons.Next, false);
			this.Wizard.EnableButton(WizardButtons.Back, false);

			Common.WizardExportManager.Proceed(Common.Model);
		}

		public override void OnCancel(EventArgs args)
		{
			DialogResult val;

			// The Mutex is held for the whole question, so any thread waiting on it blocks until
			// the user answers and ReleaseMutex runs.
			Common.WizardExportManager.Mutex.WaitOne();
			val = MessageBox.Show(this, Common.ResourceManager.GetString("WizardExport.ProcessPage.OnCancel.MessageBox.Text"), Common.ResourceManager.GetString("WizardExport.Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (DialogResult.Yes==val)
			{
				Common.WizardExportManager.Abort();
				// After an abort Cancel is disabled; if the manager raises Aborted, ManagerAborted
				// finishes the wizard.
				this.Wizard.EnableButton(WizardButtons.Cancel, false);
			}
			else
			{
				this.Wizard.EnableButton(WizardButtons.Cancel, true);
			}
			Common.WizardExportManager.Mutex.ReleaseMutex();
		}

		#region event handling
		private void ManagerExporting(int maxValue)
		{
			try
			{
				CrossThreadOperation.Invoke(this, delegate {
					progressBar.Maximum = maxValue;
				});
			}
			catch(Exception e)
			{
				Trace.WriteLine(e.Message + " : " + e.StackTrace);
				// Rethrows with the original stack after tracing it.
				throw;
			}
		}
		private void ManagerExported()
		{
			CrossThreadOperation.Invoke(this, delegate {
				this.Wizard.ChangeWizardPage(this.NextPage);
			});
		}
		private void ManagerProgress(int value, string message)
		{
			CrossThreadOperation.Invoke(this, delegate {
				// ProgressBar.Value throws outside Minimum..Maximum, so such values are skipped:
				// with Maximum 50 set by Exporting, a value of 60 leaves the bar unchanged.
				if (value>=progressBar.Minimum && value<=progressBar.Maximum)
					progressBar.Value = value;
				// A null message keeps the previous text, so updates that carry only a number
				// don't blank the label.
				if (message != null)
					labelTextDetails.Text = message;
			});
		}
		private void ManagerAborted()
		{
			CrossThreadOperation.Invoke(this, delegate {
				this.Wizard.OnFinish(new EventArgs());
			});
		}
		#endregion /event handling
		#endregion /methods
	}
}

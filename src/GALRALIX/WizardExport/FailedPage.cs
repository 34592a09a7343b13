using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	/// <summary>
	/// Shown when the export fails: it listens to the manager's Failed event, switches the wizard
	/// here and shows the reason. The only way out is Cancel, relabelled "Close".
	/// </summary>
	public class FailedPage : InteriorPage
	{
		private System.Windows.Forms.Label labelText_;
		private System.Windows.Forms.TextBox textReason_;
		private System.ComponentModel.Container components = null;

		public FailedPage()
		{
			InitializeComponent();
			HookToManager();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardExport.FailedPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardExport.FailedPage.Subtitle");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnhookFromManager();
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelText_ = new System.Windows.Forms.Label();
			this.textReason_ = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// labelText_
			// 
			this.labelText_.Location = new System.Drawing.Point(16, 88);
			this.labelText_.Name = "labelText_";
			this.labelText_.Size = new System.Drawing.Size(456, 32);
			this.labelText_.TabIndex = 1;
			this.labelText_.Text = Common.ResourceManager.GetString("WizardExport.FailedPage.TextLabel.Text");
			// 
			// textReason_
			// 
			this.textReason_.BackColor = System.Drawing.Color.White;
			this.textReason_.Location = new System.Drawing.Point(16, 128);
			this.textReason_.Multiline = true;
			this.textReason_.Name = "textReason_";
			this.textReason_.ReadOnly = true;
			this.textReason_.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textReason_.Size = new System.Drawing.Size(456, 168);
			this.textReason_.TabIndex = 2;
			// 
			// FailedPage
			// 
			this.Controls.Add(this.textReason_);
			this.Controls.Add(this.labelText_);
			this.Name = "FailedPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelText_, 0);
			this.Controls.SetChildIndex(this.textReason_, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void HookToManager()
		{
			Common.WizardExportManager.Failed += new WizardExportManager.FailedEventHandler(this.ManagerFailed);
		}

		private void UnhookFromManager()
		{
			Common.WizardExportManager.Failed -= new WizardExportManager.FailedEventHandler(this.ManagerFailed);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Next, false);
			Wizard.EnableButton(WizardButtons.Cancel, true);
			Wizard.ChangeTextButton(WizardButtons.Cancel, "Close");
			base.OnEnterPage(args, PrevPage);
		}

		/// <summary>
		/// Raised on the export thread, so the page switch is marshalled to the UI thread.
		/// </summary>
		private void ManagerFailed(bool result, string text)
		{
			CrossThreadOperation.Invoke(this, delegate {
				textReason_.Text = text;
				this.Wizard.ChangeWizardPage(ExportForm.failed);
			});
		}
	}
}

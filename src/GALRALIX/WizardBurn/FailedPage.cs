using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardBurn
{
	/// <summary>
	/// Shown after a failed or cancelled burn (the process page moves here); it shows the
	/// manager's last error, or that the burn was cancelled. The case has been reopened by then;
	/// the only way out is Cancel, which closes the wizard on this page.
	/// </summary>
	public class FailedPage : InteriorPage
	{
		private System.Windows.Forms.Label labelText_;
		private System.Windows.Forms.TextBox textReason_;

		public FailedPage()
		{
			InitializeComponent();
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
			this.labelText_.Text = Common.ResourceManager.GetString("WizardBurn.FailedPage.TextLabel.Text");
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
			this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			this.Title = Common.ResourceManager.GetString("WizardBurn.FailedPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardBurn.FailedPage.Subtitle");
			this.Controls.Add(this.textReason_);
			this.Controls.Add(this.labelText_);
			this.Name = "FailedPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelText_, 0);
			this.Controls.SetChildIndex(this.textReason_, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			string reason = Common.WizardBurnManager.LastError;
			textReason_.Text = string.IsNullOrEmpty(reason)
				? Common.ResourceManager.GetString("WizardBurn.Messages.BurnCancelled")
				: reason;
			Wizard.EnableButton(WizardButtons.Next, false);
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Cancel, true);
			Wizard.ChangeTextButton(WizardButtons.Cancel, Common.ResourceManager.GetString("WizardBurn.FailedPage.CloseButton.Text"));
		}
	}
}

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Last page of the report wizard, reached when the report has been written. Its check box
	/// decides whether Finish opens the report.
	/// </summary>
	public class FinishPage : CompletionPage
	{
		private Label labelCongratulation_;
		private Label labelText_;
		private CheckBox checkOpen_;

		public FinishPage()
		{
			InitializeComponent();
		}

		#region Form Designer generated code
		private void InitializeComponent()
		{
			this.labelCongratulation_ = new System.Windows.Forms.Label();
			this.labelText_ = new System.Windows.Forms.Label();
			this.checkOpen_ = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// labelCongratulation_
			// 
			this.labelCongratulation_.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelCongratulation_.Location = new System.Drawing.Point(184, 16);
			this.labelCongratulation_.Name = "labelCongratulation_";
			this.labelCongratulation_.Size = new System.Drawing.Size(296, 48);
			this.labelCongratulation_.TabIndex = 1;
			this.labelCongratulation_.Text = Common.ResourceManager.GetString("WizardReport.FinishPage.CongratulationLabel.Text");
			this.labelCongratulation_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelText_
			// 
			this.labelText_.Location = new System.Drawing.Point(184, 80);
			this.labelText_.Name = "labelText_";
			this.labelText_.Size = new System.Drawing.Size(296, 64);
			this.labelText_.TabIndex = 2;
			this.labelText_.Text = Common.ResourceManager.GetString("WizardReport.FinishPage.TextLabel.Text");
			// 
			// checkOpen_
			// 
			this.checkOpen_.Location = new System.Drawing.Point(184, 160);
			this.checkOpen_.Name = "checkOpen_";
			this.checkOpen_.Size = new System.Drawing.Size(296, 24);
			this.checkOpen_.TabIndex = 3;
			this.checkOpen_.Text = Common.ResourceManager.GetString("WizardReport.FinishPage.OpenCheckBox.Text");
			this.checkOpen_.CheckedChanged += new System.EventHandler(this.CheckOpenCheckedChanged);
			// 
			// FinishPage
			// 
			this.WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
			this.WatermarkImageSizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.checkOpen_);
			this.Controls.Add(this.labelText_);
			this.Controls.Add(this.labelCongratulation_);
			this.Name = "FinishPage";
			this.Controls.SetChildIndex(this.labelCongratulation_, 0);
			this.Controls.SetChildIndex(this.labelText_, 0);
			this.Controls.SetChildIndex(this.checkOpen_, 0);
			this.ResumeLayout(false);
		}
		#endregion

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			checkOpen_.Checked = Common.WizardReportManager.OpenAfterGeneration;
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Next, false);
			base.OnEnterPage(args, PrevPage);
		}

		private void CheckOpenCheckedChanged(object sender, EventArgs e)
		{
			Common.WizardReportManager.OpenAfterGeneration = checkOpen_.Checked;
		}
	}
}

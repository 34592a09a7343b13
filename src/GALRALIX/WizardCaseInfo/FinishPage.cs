using System;
using System.Drawing;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardCaseInfo
{
	/// <summary>
	/// Last page of the case information wizard: Finish writes the entered information into the
	/// case (CaseInfoForm's Finish handler).
	/// </summary>
	public class FinishPage : CompletionPage
	{
		private Label labelCongratulation_;
		private Label labelText_;

		public FinishPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelCongratulation_ = new System.Windows.Forms.Label();
			this.labelText_ = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelCongratulation_
			// 
			this.labelCongratulation_.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelCongratulation_.Location = new System.Drawing.Point(184, 16);
			this.labelCongratulation_.Name = "labelCongratulation_";
			this.labelCongratulation_.Size = new System.Drawing.Size(296, 40);
			this.labelCongratulation_.TabIndex = 1;
			this.labelCongratulation_.Text = Common.ResourceManager.GetString("WizardCaseInfo.FinishPage.CongratulationLabel.Text");
			// 
			// labelText_
			// 
			this.labelText_.Location = new System.Drawing.Point(184, 72);
			this.labelText_.Name = "labelText_";
			this.labelText_.Size = new System.Drawing.Size(296, 232);
			this.labelText_.TabIndex = 2;
			this.labelText_.Text = Common.ResourceManager.GetString("WizardCaseInfo.FinishPage.TextLabel.Text");
			// 
			// FinishPage
			// 
			this.Name = "FinishPage";
			this.BackColor = System.Drawing.SystemColors.Window;
			this.WatermarkImageSizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
			this.Controls.Add(this.labelText_);
			this.Controls.Add(this.labelCongratulation_);
			this.Controls.SetChildIndex(this.labelCongratulation_, 0);
			this.Controls.SetChildIndex(this.labelText_, 0);
			this.ResumeLayout(false);
		}
	}
}

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Welcome page of the report wizard: a greeting and a short text over the logo watermark.
	/// </summary>
	public class StartPage : CompletionPage
	{
		System.Windows.Forms.Label labelWelcome_;
		System.Windows.Forms.Label labelText_;

		#region constructors & destructors
		public StartPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelWelcome_ = new System.Windows.Forms.Label();
			this.labelText_ = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelWelcome_
			// 
			this.labelWelcome_.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelWelcome_.Location = new System.Drawing.Point(184, 16);
			this.labelWelcome_.Name = "labelWelcome_";
			this.labelWelcome_.Size = new System.Drawing.Size(296, 40);
			this.labelWelcome_.TabIndex = 1;
			this.labelWelcome_.Text = Common.ResourceManager.GetString("WizardReport.StartPage.WelcomeLabel.Text");
			// 
			// labelText_
			// 
			this.labelText_.Location = new System.Drawing.Point(184, 72);
			this.labelText_.Name = "labelText_";
			this.labelText_.Size = new System.Drawing.Size(296, 232);
			this.labelText_.TabIndex = 2;
			this.labelText_.Text = Common.ResourceManager.GetString("WizardReport.StartPage.TextLabel.Text");
			// 
			// StartPage
			// 
			this.Name = "StartPage";
			this.BackColor = System.Drawing.SystemColors.Window;
			this.WatermarkImageSizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
			this.Controls.Add(this.labelText_);
			this.Controls.Add(this.labelWelcome_);
			this.Controls.SetChildIndex(this.labelWelcome_, 0);
			this.Controls.SetChildIndex(this.labelText_, 0);
			this.ResumeLayout(false);
		}
		#endregion

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			Wizard.EnableButton(WizardButtons.Next, true);
			base.OnEnterPage(args, PrevPage);
		}
	}
}

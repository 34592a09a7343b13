/*
 * Completion page of the burn wizard, showing congratulation and explanatory text from resources
 * over a stretched logo watermark.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using DeviceManager;
using RennoVia.Controls.Wizard;
using RennoVia.Controls;

namespace GALRALIX.WizardBurn
{	
	public class FinishPage : CompletionPage
	{		
		private Label labelCongratulation_;
		private Label labelText_;	

		/// <summary>
		/// Default constructor.
		/// </summary>
		public FinishPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region Form Designer generated code

		/// <summary>
		/// This method initializes the component.
		/// </summary>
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
			this.labelCongratulation_.Size = new System.Drawing.Size(296, 48);
			this.labelCongratulation_.TabIndex = 1;
			this.labelCongratulation_.Text = Common.ResourceManager.GetString("WizardBurn.FinishPage.CongratulationLabel.Text");
			this.labelCongratulation_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelText_
			// 
			this.labelText_.Location = new System.Drawing.Point(184, 80);
			this.labelText_.Name = "labelText_";
			this.labelText_.Size = new System.Drawing.Size(296, 64);
			this.labelText_.TabIndex = 2;
			this.labelText_.Text = Common.ResourceManager.GetString("WizardBurn.FinishPage.TextLabel.Text");			
			// 
			// FinishPage
			// 
			this.WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
			this.WatermarkImageSizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.labelText_);
			this.Controls.Add(this.labelCongratulation_);
			this.Name = "FinishPage";
			this.Controls.SetChildIndex(this.labelCongratulation_, 0);
			this.Controls.SetChildIndex(this.labelText_, 0);
			this.ResumeLayout(false);
		}
		#endregion

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			// Next is disabled on entry before the base handling runs, because there is no further
			// step after this page.
			Wizard.EnableButton(WizardButtons.Next, false);
			base.OnEnterPage (args, PrevPage);
		}
	}
}

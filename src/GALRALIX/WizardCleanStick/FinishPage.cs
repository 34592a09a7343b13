using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardCleanStick
{
	/// <summary>
	/// Last page: the chosen bases were erased from the stick.
	/// </summary>
	public class FinishPage : CompletionPage
	{
		private Label CongratulationLabel;
		private Label TextLabel;

		public FinishPage()
		{
			InitializeComponent();

			WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
			CongratulationLabel.Text = Common.ResourceManager.GetString("WizardCleanStick.FinishPage.CongratulationLabel.Text");
			TextLabel.Text = Common.ResourceManager.GetString("WizardCleanStick.FinishPage.TextLabel.Text");
		}

		private void InitializeComponent()
		{
			this.CongratulationLabel = new Label();
			this.TextLabel = new Label();
			this.SuspendLayout();
			// 
			// CongratulationLabel
			// 
			this.CongratulationLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.CongratulationLabel.Location = new Point(184, 16);
			this.CongratulationLabel.Name = "CongratulationLabel";
			this.CongratulationLabel.Size = new Size(296, 40);
			this.CongratulationLabel.TabIndex = 1;
			this.CongratulationLabel.Text = "WizardCleanStick.FinishPage.CongratulationLabel.Text";
			// 
			// TextLabel
			// 
			this.TextLabel.Location = new Point(184, 72);
			this.TextLabel.Name = "TextLabel";
			this.TextLabel.Size = new Size(296, 80);
			this.TextLabel.TabIndex = 2;
			this.TextLabel.Text = "WizardCleanStick.FinishPage.TextLabel.Text";
			// 
			// FinishPage
			// 
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.TextLabel);
			this.Controls.Add(this.CongratulationLabel);
			this.Name = "FinishPage";
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Cancel, false);
		}
	}
}

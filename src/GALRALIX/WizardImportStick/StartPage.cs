using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardImportStick
{
	/// <summary>
	/// Welcome page of the stick import wizard. Leaving it reads the attached stick's bases and
	/// opens the stick session.
	/// </summary>
	public class StartPage : CompletionPage
	{
		private Label WelcomeLabel;
		private Label TextLabel;

		/// <summary>Page code in ImportStickForm.</summary>
		public static int Id { get { return 0; } }

		public StartPage()
		{
			InitializeComponent();
			UpdateResource();
		}

		private void InitializeComponent()
		{
			this.WelcomeLabel = new Label();
			this.TextLabel = new Label();
			this.SuspendLayout();
			// 
			// WelcomeLabel
			// 
			this.WelcomeLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.WelcomeLabel.Location = new Point(184, 16);
			this.WelcomeLabel.Name = "WelcomeLabel";
			this.WelcomeLabel.Size = new Size(296, 40);
			this.WelcomeLabel.TabIndex = 1;
			this.WelcomeLabel.Text = "WizardImportStick.StartPage.WelcomeLabel.Text";
			// 
			// TextLabel
			// 
			this.TextLabel.Location = new Point(184, 72);
			this.TextLabel.Name = "TextLabel";
			this.TextLabel.Size = new Size(296, 80);
			this.TextLabel.TabIndex = 2;
			this.TextLabel.Text = "WizardImportStick.StartPage.TextLabel.Text";
			// 
			// StartPage
			// 
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.TextLabel);
			this.Controls.Add(this.WelcomeLabel);
			this.Name = "StartPage";
			this.Controls.SetChildIndex(this.WelcomeLabel, 0);
			this.Controls.SetChildIndex(this.TextLabel, 0);
			this.ResumeLayout(false);
		}

		private void UpdateResource()
		{
			WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
			WelcomeLabel.Text = Common.ResourceManager.GetString("WizardImportStick.StartPage.WelcomeLabel.Text");
			TextLabel.Text = Common.ResourceManager.GetString("WizardImportStick.StartPage.TextLabel.Text");
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			Wizard.EnableButton(WizardButtons.Next, Common.Loader.IsInitialized);
			base.OnEnterPage(args, PrevPage);
		}

		public override void OnLeavePage(EventArgs args)
		{
			Common.WizardImportStickManager.InitStickSession();
			base.OnLeavePage(args);
		}
	}
}

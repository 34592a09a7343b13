using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardImport
{
	/// <summary>
	/// Welcome page of the import wizard. Next needs the loader, which lists the import plug-ins.
	/// </summary>
	public class StartPage : CompletionPage
	{
		private Label WelcomeLabel;
		private Label TextLabel;

		public StartPage()
		{
			InitializeComponent();

			WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
			WelcomeLabel.Text = Common.ResourceManager.GetString("WizardImport.StartPage.WelcomeLabel.Text");
			TextLabel.Text = Common.ResourceManager.GetString("WizardImport.StartPage.TextLabel.Text");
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
			this.WelcomeLabel.Text = "WizardImport.StartPage.WelcomeLabel.Text";
			// 
			// TextLabel
			// 
			this.TextLabel.Location = new Point(184, 72);
			this.TextLabel.Name = "TextLabel";
			this.TextLabel.Size = new Size(296, 80);
			this.TextLabel.TabIndex = 2;
			this.TextLabel.Text = "WizardImport.StartPage.TextLabel.Text";
			// 
			// StartPage
			// 
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.TextLabel);
			this.Controls.Add(this.WelcomeLabel);
			this.Name = "StartPage";
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			Wizard.EnableButton(WizardButtons.Next, Common.Loader.IsInitialized);
			base.OnEnterPage(args, PrevPage);
		}
	}
}

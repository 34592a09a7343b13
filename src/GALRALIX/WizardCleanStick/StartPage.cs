/*
 * Sets up a wizard completion page that shows a bold heading, a body text and a stretched
 * watermark image, all loaded from the resource manager. Each time the page is left, it calls
 * Common.WizardImportStickManager.InitStickSession.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardCleanStick
{
	public class StartPage : CompletionPage
	{
		private System.Windows.Forms.Label TextLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label WelcomeLabel;

		public StartPage()
		{
			InitializeComponent();
            // This must follow InitializeComponent, because the labels it fills are created there
            // and would still be null before it.
            UpdateResource();
        }

		/// <summary>
		/// Overload the Overrideable LeavePage method
		/// </summary>
		public override void OnLeavePage(EventArgs args)
		{
			// This runs every time the page is left, before the base class finishes its own leave
			// handling.
			Common.WizardImportStickManager.InitStickSession();
			base.OnLeavePage (args);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        /// <summary>
        /// Обновляет  ресурсы.
        /// </summary>
        private void UpdateResource()
        {
            // These lookups replace the designer's Text values, which are only the resource keys
            // themselves.
            WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
            WelcomeLabel.Text = Common.ResourceManager.GetString("WizardCleanStick.StartPage.WelcomeLabel.Text");
            TextLabel.Text = Common.ResourceManager.GetString("WizardCleanStick.StartPage.TextLabel.Text");
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.TextLabel = new System.Windows.Forms.Label();
            this.WelcomeLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // WelcomeLabel
            // 
            this.WelcomeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WelcomeLabel.Location = new System.Drawing.Point(184, 16);
            this.WelcomeLabel.Name = "WelcomeLabel";
            this.WelcomeLabel.Size = new System.Drawing.Size(296, 40);
            this.WelcomeLabel.TabIndex = 1;
            this.WelcomeLabel.Text = "WizardCleanStick.StartPage.WelcomeLabel.Text";
            // 
            // TextLabel
            // 
            this.TextLabel.Location = new System.Drawing.Point(184, 72);
            this.TextLabel.Name = "TextLabel";
            this.TextLabel.Size = new System.Drawing.Size(296, 232);
            this.TextLabel.TabIndex = 2;
            this.TextLabel.Text = "WizardCleanStick.StartPage.TextLabel.Text";
            // 
            // StartPage
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.TextLabel);
            this.Controls.Add(this.WelcomeLabel);
            this.Name = "StartPage";
            this.WatermarkImageSizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Controls.SetChildIndex(this.WelcomeLabel, 0);
            this.Controls.SetChildIndex(this.TextLabel, 0);
            this.ResumeLayout(false);

		}
		#endregion
	}
}

/*
 * Wizard page that shows the current acquisition plugin's help text, or moves on at once when the
 * plugin has none. The constructor loads the icon, title and subtitle from resources, and
 * OnEnterPage enables navigation and then either fills the read-only text box or leaves the page.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GALRALIX;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	public class HelpPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.TextBox textBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		#region ======================== Component Designer generated code ====
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.BackColor = System.Drawing.SystemColors.Info;
			this.textBox.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.textBox.Location = new System.Drawing.Point(16, 80);
			this.textBox.Multiline = true;
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = true;
			this.textBox.Size = new System.Drawing.Size(456, 216);
			this.textBox.TabIndex = 1;
			// 
			// HelpPage
			// 
			this.Controls.Add(this.textBox);
			this.Name = "HelpPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.textBox, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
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
		#region ======================== OnEnterPage ==========================
		public override void OnEnterPage(EventArgs agrs, int PrevPage)
		{	
			Wizard.EnableButton( WizardButtons.Next, true );
			Wizard.EnableButton( WizardButtons.Back, true );
			Wizard.EnableButton( WizardButtons.Cancel, true );
			if (Common.AcquisitionManager.CurrentSession.Plugin.IsHelpPresent)
			{
				// HelpMessage is passed to GetPluginString, which supplies the text shown.
				textBox.Text = Common.ResourceManager.GetPluginString(
					Common.AcquisitionManager.CurrentSession.Plugin.HelpMessage);
				textBox.Refresh();
			}
			else 
			{
				// With no help to show, the page steps back unless PrevPage is 32788, and steps
				// forward in that case; base.OnEnterPage still runs after either branch.
				if (PrevPage != 32788)
					Wizard.BackClick();
				else
					Wizard.NextClick();
			}
			base.OnEnterPage(agrs,PrevPage);
		}

		#endregion
		#region ======================== Constructor ==========================
		public HelpPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.HelpPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.HelpPage.Subtitle");
		}
		#endregion

	}
}

/*
 * Wizard page that asks for a password partway through an acquisition and then sends the wizard
 * back to the page that opened it. OnEnterPage records the calling page and clears the box. The
 * TextChanged handler allows Next only while the box holds text. OnNext signals Resume on the
 * parent WizardForm before jumping back, and UpdatePage lets other code replace the explanatory
 * text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Summary description for PasswordPage.
	/// </summary>
	public class PasswordPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.Label labelPasswordDesc;
		private System.Windows.Forms.Label labelEnterPassword;
		private System.Windows.Forms.TextBox editPassword;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// Index of the page shown before this one; set in OnEnterPage and used by OnNext as the
		/// destination.
		/// </summary>
		private int previousPage;
		public string GetPassword
		{
			get 
			{
				return this.editPassword.Text;
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			labelPasswordDesc = new System.Windows.Forms.Label();
			editPassword = new System.Windows.Forms.TextBox();
			labelEnterPassword = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// labelPasswordDesc
			// 
			labelPasswordDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			labelPasswordDesc.Location = new System.Drawing.Point(24, 88);
			labelPasswordDesc.Name = "labelPasswordDesc";
			labelPasswordDesc.Size = new System.Drawing.Size(440, 120);
			labelPasswordDesc.TabIndex = 0;
			labelPasswordDesc.Text = Common.ResourceManager.GetString("WizardAcquisition.PasswordPage.labelPasswordDesc.Text");
			// 
			// editPassword
			// 
			editPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			editPassword.Location = new System.Drawing.Point(144, 216);
			editPassword.Name = "editPassword";
			editPassword.PasswordChar = '*';
			editPassword.Size = new System.Drawing.Size(184, 22);
			editPassword.TabIndex = 1;
			editPassword.Text = "";
			// 
			// labelEnterPassword
			// 
			labelEnterPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			labelEnterPassword.Location = new System.Drawing.Point(24, 216);
			labelEnterPassword.Name = "labelEnterPassword";
			labelEnterPassword.Size = new System.Drawing.Size(112, 23);
			labelEnterPassword.TabIndex = 2;
			labelEnterPassword.Text = Common.ResourceManager.GetString("WizardAcquisition.PasswordPage.labelEnterPassword.Text");
			// 
			// PasswordPage
			// 
			Controls.Add(labelEnterPassword);
			Controls.Add(editPassword);
			Controls.Add(labelPasswordDesc);
			Name = "PasswordPage";
			VisibleWizardPage = true;
			Controls.SetChildIndex(labelPasswordDesc, 0);
			Controls.SetChildIndex(editPassword, 0);
			Controls.SetChildIndex(labelEnterPassword, 0);
			ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region	  Override methods
		public override void OnEnterPage(EventArgs e, int PrevPage)
		{
			previousPage = PrevPage; 
			this.Wizard.EnableButton(WizardButtons.Cancel, true);
			// Next starts disabled; typing a password enables it again.
			this.Wizard.EnableButton(WizardButtons.Next, false);
			this.Wizard.EnableButton(WizardButtons.Back, true);
			// Clearing fires TextChanged when the box held text, and with an empty box that
			// handler keeps Next disabled, so a previous password is not carried over.
			this.editPassword.Clear();
			base.OnEnterPage (e, PrevPage);
		}

		public override void OnNext(EventArgs args, ref int pageNext)
		{
			(this.Wizard.Parent as WizardForm).Resume.Set();
			// Replaces the usual forward move so the wizard returns to the page recorded on entry.
			pageNext = previousPage;
		}
		#endregion
		public delegate void dlUpdatePage(string textInf);
		public void UpdatePage(string textInf)
		{
			this.labelPasswordDesc.Text = textInf;
		}
		public PasswordPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		
			this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			this.Title = Common.ResourceManager.GetString("WizardAcquisition.PasswordPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.PasswordPage.Subtitle");
			this.editPassword.TextChanged += new EventHandler(editPassword_TextChanged);

		}

		private void editPassword_TextChanged(object sender, EventArgs e)
		{
			// Skips the update while the page has no wizard attached.
			if (this.Wizard != null)
				this.Wizard.EnableButton(WizardButtons.Next, this.editPassword.Text.Length > 0);
		}

	}
}

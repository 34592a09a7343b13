using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Model.Data;

using Common = GALRALIX.Common;
using IAboutForm = GALRALIX.GUI.Interfaces.IAboutForm;

namespace GALRALIX.GUI.MWF
{
	public class AboutFormDS : System.Windows.Forms.Form, GALRALIX.GUI.Interfaces.IAboutForm
	{
		private System.Windows.Forms.LinkLabel labelLink;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.Label labelHeader;
		private System.Windows.Forms.PictureBox pictureProduct;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelLicenseOwner;
		private System.Windows.Forms.GroupBox groupLicense;
		private System.Windows.Forms.TextBox textMD5Registered;
		private System.Windows.Forms.Label labelProperty;
		private System.Windows.Forms.Label labelUnauthorized;
		/// <summary>
		/// Never assigned in the shown code, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components;

		public AboutFormDS()
		{
			// Must run first, since every control field below is null until this call creates it.
			InitializeComponent();

			// RPC and Vega use about.bmp; every other service gets logo.bmp.
			if (Common.Service == ServiceEnum.RPC || Common.Service == ServiceEnum.Vega)
				pictureProduct.Image = Common.ResourceManager.GetImage("about.bmp", Common.Service);
			else
				pictureProduct.Image = Common.ResourceManager.GetImage("logo.bmp", Common.Service);

			// Cleared so the designer key text stays hidden until the Version setter runs.
			labelVersion.Text		= "";
			labelCopyright.Text		= GALRALIX.Common.ResourceManager.GetString("Application.Copyright");
			labelLink.Text			= GALRALIX.Common.ResourceManager.GetString("Application.URL");
			labelCopyright.Text		= GALRALIX.Common.ResourceManager.GetString("Application.Copyright");
			labelHeader.Text		= GALRALIX.Common.ResourceManager.GetString("Application.Name.Full");
			labelLicenseOwner.Text	= GALRALIX.Common.ResourceManager.GetString("AboutForm.labelLicense.Text");
			textMD5Registered.Text	= GALRALIX.Common.ResourceManager.GetString("AboutForm.Licenses.MD5");
			labelProperty.Text		= GALRALIX.Common.ResourceManager.GetString("AboutForm.labelProperty.Text");
			labelUnauthorized.Text	= GALRALIX.Common.ResourceManager.GetString("AboutForm.labelUnauthorized.Text");

			// AboutForm.Text must take the full application name as {0}.
			Text					= String.Format(GALRALIX.Common.ResourceManager.GetString("AboutForm.Text"),
				GALRALIX.Common.ResourceManager.GetString("Application.Name.Full"));
		}

		/// <summary>
		/// Puts the image at the left and stacks the other controls in a column at x 184; the texts
		/// set here are resource keys that the constructor overwrites.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelLink = new System.Windows.Forms.LinkLabel();
			this.buttonOk = new System.Windows.Forms.Button();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.labelHeader = new System.Windows.Forms.Label();
			this.pictureProduct = new System.Windows.Forms.PictureBox();
			this.labelVersion = new System.Windows.Forms.Label();
			this.groupLicense = new System.Windows.Forms.GroupBox();
			this.labelLicenseOwner = new System.Windows.Forms.Label();
			this.textMD5Registered = new System.Windows.Forms.TextBox();
			this.labelProperty = new System.Windows.Forms.Label();
			this.labelUnauthorized = new System.Windows.Forms.Label();
			this.groupLicense.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelLink
			// 
			this.labelLink.AutoSize = true;
			this.labelLink.Location = new System.Drawing.Point(184, 88);
			this.labelLink.Name = "labelLink";
			this.labelLink.Size = new System.Drawing.Size(86, 16);
			this.labelLink.TabIndex = 30;
			this.labelLink.TabStop = true;
			this.labelLink.Text = "Application.URL";
			this.labelLink.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelLinkClicked);
			// 
			// buttonOk
			// 
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(496, 360);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(72, 23);
			this.buttonOk.TabIndex = 29;
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(this.buttonOkClick);
			// 
			// labelCopyright
			// 
			this.labelCopyright.AutoSize = true;
			this.labelCopyright.Location = new System.Drawing.Point(184, 64);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new System.Drawing.Size(111, 16);
			this.labelCopyright.TabIndex = 28;
			this.labelCopyright.Text = "Application.Copyright";
			this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelHeader
			// 
			this.labelHeader.AutoSize = true;
			this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelHeader.Location = new System.Drawing.Point(184, 16);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(126, 16);
			this.labelHeader.TabIndex = 27;
			this.labelHeader.Text = "Application.Name.Full  ";
			this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureProduct
			// 
			this.pictureProduct.Location = new System.Drawing.Point(8, 17);
			this.pictureProduct.Name = "pictureProduct";
			this.pictureProduct.Size = new System.Drawing.Size(164, 314);
			this.pictureProduct.TabIndex = 26;
			this.pictureProduct.TabStop = false;
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new System.Drawing.Point(184, 40);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(151, 16);
			this.labelVersion.TabIndex = 36;
			this.labelVersion.Text = "AboutForm.labelVersion.Text";
			// 
			// groupLicense
			// 
			this.groupLicense.Controls.Add(this.labelLicenseOwner);
			this.groupLicense.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupLicense.Location = new System.Drawing.Point(184, 110);
			this.groupLicense.Name = "groupLicense";
			this.groupLicense.Size = new System.Drawing.Size(382, 40);
			this.groupLicense.TabIndex = 38;
			this.groupLicense.TabStop = false;
			// 
			// labelLicenseOwner
			// 
			this.labelLicenseOwner.AutoSize = true;
			this.labelLicenseOwner.Location = new System.Drawing.Point(8, 16);
			this.labelLicenseOwner.Name = "labelLicenseOwner";
			this.labelLicenseOwner.Size = new System.Drawing.Size(152, 16);
			this.labelLicenseOwner.TabIndex = 0;
			this.labelLicenseOwner.Text = "AboutForm.labelLicense.Text";
			// 
			// textMD5Registered
			// 
			this.textMD5Registered.BackColor = System.Drawing.SystemColors.Control;
			this.textMD5Registered.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textMD5Registered.Location = new System.Drawing.Point(184, 158);
			this.textMD5Registered.Multiline = true;
			this.textMD5Registered.Name = "textMD5Registered";
			this.textMD5Registered.Size = new System.Drawing.Size(382, 40);
			this.textMD5Registered.TabIndex = 42;
			this.textMD5Registered.Text = "AboutForm.Licenses.MD5";
			// 
			// labelProperty
			// 
			this.labelProperty.Location = new System.Drawing.Point(184, 208);
			this.labelProperty.Name = "labelProperty";
			this.labelProperty.Size = new System.Drawing.Size(384, 48);
			this.labelProperty.TabIndex = 43;
			this.labelProperty.Text = "AboutForm.labelProperty.Text";
			// 
			// labelUnauthorized
			// 
			this.labelUnauthorized.Location = new System.Drawing.Point(184, 264);
			this.labelUnauthorized.Name = "labelUnauthorized";
			this.labelUnauthorized.Size = new System.Drawing.Size(384, 72);
			this.labelUnauthorized.TabIndex = 44;
			this.labelUnauthorized.Text = "AboutForm.labelUnauthorized.Text";
			// 
			// AboutFormDS
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(578, 392);
			this.Controls.Add(this.labelUnauthorized);
			this.Controls.Add(this.labelProperty);
			this.Controls.Add(this.groupLicense);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.labelLink);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.labelCopyright);
			this.Controls.Add(this.labelHeader);
			this.Controls.Add(this.pictureProduct);
			this.Controls.Add(this.textMD5Registered);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutFormDS";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "AboutForm.Text Application.Name.Full";
			this.groupLicense.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		private void buttonOkClick(object sender, System.EventArgs e)
		{
			Close();
		}

		private void labelLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Opens the link text with its shell handler, so the resource must hold a
				// launchable address; a failure is reported and the dialog stays open.
				System.Diagnostics.Process.Start(labelLink.Text);
			}
			catch (Exception ex)
			{
				// The text and caption both show the link text, and the body adds the exception
				// message.
				MessageBox.Show(this, labelLink.Text + "\n\n" + ex.Message, labelLink.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The new modifier hides Form.Show only for calls made through this type; a call through a
		/// Form reference still opens the form modeless.
		/// </summary>
		public new void Show()
		{
			ShowDialog();
		}

		/// <summary>
		/// Passes parentForm as the owner, so CenterParent centers the dialog over that form.
		/// </summary>
		public void ShowAsModal(System.Windows.Forms.Form parentForm)
		{
			ShowDialog(parentForm);
		}

		public Version Version
		{
			set
			{
				Version version = value;

				// The format string gets Major, Minor, Build and Revision as {0} to {3}; for new
				// Version(1, 2), Build and Revision are -1 and print as -1. A null value throws
				// here.
				labelVersion.Text = String.Format(GALRALIX.Common.ResourceManager.GetString("AboutForm.labelVersion.Text"),
					version.Major, version.Minor, version.Build, version.Revision);
			}
		}

		/// <summary>
		/// Reads and writes labelLicenseOwner directly, so a value set here replaces the resource
		/// text the constructor put there.
		/// </summary>
		public string License
		{
			get
			{
				return labelLicenseOwner.Text;
			}
			set
			{
				labelLicenseOwner.Text = value;
			}
		}

		/// <summary>
		/// The getter always returns an empty string, and the setter drops any value assigned.
		/// </summary>
		public string HardwareID
		{
			get
			{
				return "";
			}
			set
			{
			}
		}
	}
}

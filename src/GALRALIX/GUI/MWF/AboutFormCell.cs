/*
 * Shows a fixed-size about dialog. The constructor first builds the controls, then replaces each
 * designer text with a string from Common.ResourceManager and picks the picture by Common.Service.
 * Callers then set Version and License through IAboutForm. They open the dialog with Show or
 * ShowAsModal, and both calls block until the OK button or the window's close box ends it.
 * Clicking the link label starts its text as a process.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;
using Model.Data;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.MWF
{
	public class AboutFormCell : System.Windows.Forms.Form, IAboutForm
	{
		private System.Windows.Forms.PictureBox pictureProduct;
		private System.Windows.Forms.Label labelHeader;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.LinkLabel labelLink;
		private System.Windows.Forms.GroupBox groupLicense;
		private System.Windows.Forms.Label labelLicenseOwner;
		private System.Windows.Forms.TextBox textMD5Registered;
		private System.Windows.Forms.Label labelProperty;
		private System.Windows.Forms.Label labelUnauthorized;
		private System.Windows.Forms.Button buttonOk;
		private System.ComponentModel.Container components = null;

		public AboutFormCell()
		{
			// Must run before the lookups below, because it creates every control they write to.
			InitializeComponent();

			if (Common.Service == ServiceEnum.StaticSolutions)
			{
				// The picture box auto-sizes, so its size follows the chosen image.
				pictureProduct.Image = Common.ResourceManager.GetImage("about.bmp",Common.Service);
			}
			else
			{
				pictureProduct.Image = Common.ResourceManager.GetImage("logo.bmp",Common.Service);
			}
			// Cleared so the designer's placeholder pattern never shows before Version is set.
			labelVersion.Text = "";
			labelCopyright.Text = Common.ResourceManager.GetString("Application.Copyright");
			labelLink.Text = Common.ResourceManager.GetString("Application.URL");
			labelCopyright.Text = Common.ResourceManager.GetString("Application.Copyright");
			labelHeader.Text = Common.ResourceManager.GetString("Application.Name.Full");
			labelLicenseOwner.Text = Common.ResourceManager.GetString("AboutForm.labelLicense.Text");
			// The borderless multiline box takes the control colour, so this notice looks like a
			// label but its text can still be selected and copied.
			textMD5Registered.Text = Common.ResourceManager.GetString("AboutForm.Licenses.MD5");
			labelProperty.Text = Common.ResourceManager.GetString("AboutForm.labelProperty.Text");
			labelUnauthorized.Text = Common.ResourceManager.GetString("AboutForm.labelUnauthorized.Text");
			// AboutForm.Text is a format string whose {0} receives the full application name.
			this.Text = String.Format(Common.ResourceManager.GetString("AboutForm.Text"), 
																Common.ResourceManager.GetString("Application.Name.Full"));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutFormCell));
			this.pictureProduct = new System.Windows.Forms.PictureBox();
			this.labelHeader = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.labelLink = new System.Windows.Forms.LinkLabel();
			this.groupLicense = new System.Windows.Forms.GroupBox();
			this.labelLicenseOwner = new System.Windows.Forms.Label();
			this.textMD5Registered = new System.Windows.Forms.TextBox();
			this.labelProperty = new System.Windows.Forms.Label();
			this.labelUnauthorized = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureProduct)).BeginInit();
			this.groupLicense.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureProduct
			// 
			this.pictureProduct.Location = new System.Drawing.Point(8, 17);
			this.pictureProduct.Name = "pictureProduct";
			this.pictureProduct.Size = new System.Drawing.Size(164, 314);
			this.pictureProduct.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureProduct.TabIndex = 0;
			this.pictureProduct.TabStop = false;
			// 
			// labelHeader
			// 
			this.labelHeader.AutoSize = true;
			this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelHeader.Location = new System.Drawing.Point(184, 16);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(165, 13);
			this.labelHeader.TabIndex = 1;
			this.labelHeader.Text = "Zenvador\'s SIM Card Seizure";
			this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new System.Drawing.Point(184, 40);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(134, 13);
			this.labelVersion.TabIndex = 37;
			this.labelVersion.Text = "version {0}.{1} build {2}.{3}";
			// 
			// labelCopyright
			// 
			this.labelCopyright.AutoSize = true;
			this.labelCopyright.Location = new System.Drawing.Point(184, 64);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new System.Drawing.Size(312, 13);
			this.labelCopyright.TabIndex = 38;
			this.labelCopyright.Text = "Copyright © Zenvador Corporation 2002-2010.  All rights reserved.";
			this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelLink
			// 
			this.labelLink.AutoSize = true;
			this.labelLink.Location = new System.Drawing.Point(184, 88);
			this.labelLink.Name = "labelLink";
			this.labelLink.Size = new System.Drawing.Size(172, 13);
			this.labelLink.TabIndex = 39;
			this.labelLink.TabStop = true;
			this.labelLink.Text = "http://www.zenvador-forensics.example";
			this.labelLink.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelLinkClicked);
			// 
			// groupLicense
			// 
			this.groupLicense.Controls.Add(this.labelLicenseOwner);
			this.groupLicense.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupLicense.Location = new System.Drawing.Point(184, 110);
			this.groupLicense.Name = "groupLicense";
			this.groupLicense.Size = new System.Drawing.Size(382, 40);
			this.groupLicense.TabIndex = 40;
			this.groupLicense.TabStop = false;
			// 
			// labelLicenseOwner
			// 
			this.labelLicenseOwner.AutoSize = true;
			this.labelLicenseOwner.Location = new System.Drawing.Point(8, 16);
			this.labelLicenseOwner.Name = "labelLicenseOwner";
			this.labelLicenseOwner.Size = new System.Drawing.Size(64, 13);
			this.labelLicenseOwner.TabIndex = 0;
			this.labelLicenseOwner.Text = "Not Defined";
			// 
			// textMD5Registered
			// 
			this.textMD5Registered.BackColor = System.Drawing.SystemColors.Control;
			this.textMD5Registered.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textMD5Registered.Location = new System.Drawing.Point(184, 158);
			this.textMD5Registered.Multiline = true;
			this.textMD5Registered.Name = "textMD5Registered";
			this.textMD5Registered.Size = new System.Drawing.Size(382, 40);
			this.textMD5Registered.TabIndex = 43;
			this.textMD5Registered.Text = "SIM Card Seizure uses an implementation of MD5 Copyrighted © 1995 by RSA Data Sec" +
				"urity, Inc. and Eric Young, 7-Zip library licensed under the GNU LGPL license (w" +
				"ww.7-zip.org).";
			// 
			// labelProperty
			// 
			this.labelProperty.Location = new System.Drawing.Point(184, 208);
			this.labelProperty.Name = "labelProperty";
			this.labelProperty.Size = new System.Drawing.Size(384, 48);
			this.labelProperty.TabIndex = 44;
			this.labelProperty.Text = "AboutForm.labelProperty.Text";
			// 
			// labelUnauthorized
			// 
			this.labelUnauthorized.Location = new System.Drawing.Point(184, 264);
			this.labelUnauthorized.Name = "labelUnauthorized";
			this.labelUnauthorized.Size = new System.Drawing.Size(384, 72);
			this.labelUnauthorized.TabIndex = 45;
			this.labelUnauthorized.Text = resources.GetString("labelUnauthorized.Text");
			// 
			// buttonOk
			// 
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(496, 360);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(72, 23);
			this.buttonOk.TabIndex = 46;
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(this.buttonOkClick);
			// 
			// AboutFormCell
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(578, 392);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.labelUnauthorized);
			this.Controls.Add(this.labelProperty);
			this.Controls.Add(this.textMD5Registered);
			this.Controls.Add(this.groupLicense);
			this.Controls.Add(this.labelLink);
			this.Controls.Add(this.labelCopyright);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.labelHeader);
			this.Controls.Add(this.pictureProduct);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AboutFormCell";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			((System.ComponentModel.ISupportInitialize)(this.pictureProduct)).EndInit();
			this.groupLicense.ResumeLayout(false);
			this.groupLicense.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Closing ends the ShowDialog call made by Show or ShowAsModal and returns control to
		/// whoever opened the dialog.
		/// </summary>
		private void buttonOkClick(object sender, System.EventArgs e)
		{		
			this.Close();
		}

		private void labelLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Opens the link text through the shell, normally in the default browser. Any
				// failure is shown in a message box rather than leaving the click handler.
				Process.Start(labelLink.Text);
			}
			catch (Exception ex)
			{
				// The body shows the link text, a blank line and the exception message, and the
				// caption repeats the link text.
				MessageBox.Show(this, labelLink.Text + "\n\n" + ex.Message, 
												labelLink.Text, 
												MessageBoxButtons.OK, 
												MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Always modal: this hides Form.Show and blocks until the dialog closes.
		/// </summary>
		public void Show()
		{
			this.ShowDialog();
		}

		/// <summary>
		/// Works like Show, except parentForm becomes the owner, so the dialog stays above it and
		/// opens modal to it.
		/// </summary>
		public void ShowAsModal(Form parentForm)
		{
			this.ShowDialog(parentForm);
		}

		
		// IAboutForm
		#region IAboutForm implementation
		public Version Version
		{
			set
			{
				// A null value throws when Major is read, and labelVersion keeps its previous
				// text.
				Version version = value;
				labelVersion.Text = String.Format(Common.ResourceManager.GetString("AboutForm.labelVersion.Text"),
					version.Major, version.Minor, version.Build, version.Revision);
			}
		}
		public string License
		{
			get
			{
				// Returns the displayed text, so before any set this is the resource string.
				return labelLicenseOwner.Text;
			}
			set
			{
				labelLicenseOwner.Text = value;
			}
		}

		public string HardwareID
		{
			set
			{
			}
			get
			{
				return "";
			}
		}
		#endregion
	}
}

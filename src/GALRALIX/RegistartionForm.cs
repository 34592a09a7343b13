/*
 * Shows the licence state of the current service and lets the user enter a name, company and
 * activation key to register. The constructor builds the controls, then Init fills them from
 * Common.KeyLicenseManager.KeyLicenseInfo. Init picks a trial, invalid-key or registered status
 * and hides or locks controls to match. The Register button runs OnRegister, which validates the
 * fields and has Common.Loader check and install the candidate licence; only then is it written
 * back to the shared licence manager. Closing depends on internalClosing, which the form sets
 * itself just before each Close call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Model.Data;

namespace GALRALIX
{
	/// <summary>
	/// Summary description for RegistartionForm.
	/// </summary>
	public class RegistartionForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Starts false and is set true only right before this form's own Close calls; nothing in
		/// this form sets it back.
		/// </summary>
		private bool internalClosing = false;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonRegister;
		private System.Windows.Forms.Button buttonLater;
		private System.Windows.Forms.PictureBox picture;
		private System.Windows.Forms.TextBox textBoxHID;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.TextBox textBoxCompany;
		private System.Windows.Forms.TextBox textBoxKey;
		private System.Windows.Forms.Label labelHID;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelCompany;
		private System.Windows.Forms.Label labelKey;
		private System.Windows.Forms.Label labelRegStatus;
		private System.Windows.Forms.GroupBox groupBoxLine;
		private System.Windows.Forms.GroupBox groupBoxReg;
		private System.Windows.Forms.GroupBox groupBoxTrialExecs;
		private System.Windows.Forms.Label labelTrialExecutionsLeft;
		private System.Windows.Forms.Label labelTrialDaysLeft;

		public RegistartionForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Init must run after InitializeComponent, because it fills controls that
			// InitializeComponent creates.
			Init();
		}

		/// <summary>
		/// Reads the shared licence info once and derives every displayed text from it, so a
		/// licence changed elsewhere after construction shows only in a newly built form.
		/// </summary>
		private void Init()
		{
			Text = GetCaptionOfMainForm();

			labelHID.Text			= Common.ResourceManager.GetString("RegistartionForm.LabelHardwareID.Text");
			labelName.Text			= Common.ResourceManager.GetString("RegistartionForm.LabelName.Text");
			labelCompany.Text		= Common.ResourceManager.GetString("RegistartionForm.LabelCompany.Text");
			labelKey.Text			= Common.ResourceManager.GetString("RegistartionForm.LabelKey.Text");
			labelTrialDaysLeft.Text	= Common.ResourceManager.GetString("RegistartionForm.LabelTrialDeysLeft.Text");
			labelTrialExecutionsLeft.Text = Common.ResourceManager.GetString("RegistartionForm.LabelTrialExecutionsLeft.Text");
			
			buttonRegister.Text		= Common.ResourceManager.GetString("RegistartionForm.Button.Register.Text");
			buttonLater.Text		= Common.ResourceManager.GetString("RegistartionForm.Button.Later.Text");
			
			labelTrialDaysLeft.Text		= Common.ResourceManager.GetString("RegistartionForm.LabelTrialDeysLeft.Text");
			labelTrialExecutionsLeft.Text = Common.ResourceManager.GetString("RegistartionForm.LabelTrialExecutionsLeft.Text");

			// The hardware ID box is read-only from the designer, so the value shown here is the
			// one OnRegister puts in the candidate licence.
			PluginManager.KeyLicenseInfo data;
			data = Common.KeyLicenseManager.KeyLicenseInfo;
			textBoxHID.Text = data.HardwareID;
			textBoxCompany.Text = data.Company;
			textBoxName.Text = data.Name;
			
			// The count is appended to the localized label, so a label of "Trial Days Left:" with
			// Days = 12 reads "Trial Days Left: 12".
			string tmp = labelTrialDaysLeft.Text + " " + string.Format("{0}", data.Days);
			labelTrialDaysLeft.Text = tmp;
			
			string tmp1 = labelTrialExecutionsLeft.Text + " " + string.Format("{0}", data.Executes);
			labelTrialExecutionsLeft.Text = tmp1;

			// The logo, like the caption, is looked up from the current Common.Service value.
			picture.Image = Common.ResourceManager.GetImage("logo.bmp", Common.Service); 
			
			// Trial text is the default status, kept when the key is neither invalid nor
			// registered.
			string tmp2 = Common.ResourceManager.GetString("RegistartionForm.Label.TrialState.Trial");
			if (PluginManager.LicenseStatus.InvalidKey == data.LicenseStatus)
			{
				tmp2 = Common.ResourceManager.GetString("RegistartionForm.Label.TrialState.InvalidKey");
				groupBoxTrialExecs.Visible = false;
			}
			// This runs after the invalid-key check, so the Registered text wins if both apply.
			if (data.IsRegistered)
			{
				buttonRegister.Visible	= false;
				// The Later button stays wired to buttonLater_Click, so as OK it still closes the
				// dialog.
				buttonLater.Text		= Common.ResourceManager.GetString("RegistartionForm.Button.Ok.Text");
				
				tmp2 = Common.ResourceManager.GetString("RegistartionForm.Label.TrialState.Registered");
				// Name and company stay visible but cannot be edited; the key box is never filled
				// from the licence, so it stays empty and locked.
				textBoxCompany.ReadOnly	= true;
				textBoxName.ReadOnly	= true;
				textBoxKey.ReadOnly		= true;
				groupBoxTrialExecs.Visible = false;
			}

			// This appends to the label's current text, so Init must run only once. For example,
			// "Registration:" becomes "Registration: <state>".
			labelRegStatus.Text += " " + tmp2;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Any close not started by this form's own code is cancelled, so the dialog ends only
			// through the Later/OK button or a successful registration.
			if(!internalClosing) e.Cancel = true;
			base.OnClosing(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);
		}

		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			OnRegister();
		}

		/// <summary>
		/// Replaces the designer caption at startup; for example, with Service equal to
		/// DeviceSeizure the caption comes from the DeviceSeizure caption resource.
		/// </summary>
		private string GetCaptionOfMainForm()
		{
			// Any other service leaves the caption empty.
			string sResult = "";

			if (Common.Service == ServiceEnum.DSLite)
				sResult = Common.ResourceManager.GetString("RegistrationForm.DSLite.Caption");
			else if (Common.Service == ServiceEnum.DeviceSeizure)
				sResult = Common.ResourceManager.GetString("RegistrationForm.DeviceSeizure.Caption");
			else if (Common.Service == ServiceEnum.SIMCardSeizure)
				sResult = Common.ResourceManager.GetString("RegistrationForm.SIMCardSeizure.Caption");

			return sResult;
		}

		/// <summary>
		/// Validation stops at the first failure with a warning and leaves the form open. The
		/// fields check fails only when name and company are both empty, so a name of "A" with an
		/// empty company goes on to the key check.
		/// </summary>
		private void OnRegister()
		{
			//Проверим заполнены ли поля регистрации
			if (textBoxName.Text == "" && textBoxCompany.Text == "")
			{
				MessageBox.Show(this, Common.ResourceManager.GetString("RegistartionForm.Register.Error.EmptyFields"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			// Compared with "" exactly, so a key made only of spaces passes here and is left to
			// CheckKeyLicense to accept or refuse.
			if (textBoxKey.Text == "")
			{
				MessageBox.Show(this, Common.ResourceManager.GetString("RegistartionForm.Register.Error.EmptyKey"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			//Сохраняем данные о регистрации
			PluginManager.KeyLicenseInfo keyLicenseInfo;
			keyLicenseInfo = Common.KeyLicenseManager.KeyLicenseInfo;
			// Builds the candidate licence from the typed name, company and key. Days, runs, the
			// registered flag and the status are carried over from the current licence.
			PluginManager.KeyLicenseInfo tmp = new PluginManager.KeyLicenseInfo(textBoxHID.Text, keyLicenseInfo.Days, keyLicenseInfo.Executes,textBoxName.Text,textBoxCompany.Text,textBoxKey.Text, keyLicenseInfo.IsRegistered, keyLicenseInfo.LicenseStatus);
			// If the check fails, nothing is installed, the shared info is unchanged and the form
			// stays open for another try.
			if( Common.Loader.CheckKeyLicense(tmp) )
			{
				// Install comes before the success message, so the message appears only if
				// InstallKeyLicense returns without throwing.
				Common.Loader.InstallKeyLicense( tmp );
				MessageBox.Show(Common.ResourceManager.GetString("RegistartionForm.Register.Succsess"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				// The shared licence info is replaced only after the check has passed and the
				// licence is installed.
				Common.KeyLicenseManager.KeyLicenseInfo = tmp;
				// This must be set before Close(), or OnClosing cancels the close.
				internalClosing = true;
				Close();
			}
			else
				MessageBox.Show(Common.ResourceManager.GetString("RegistartionForm.Message.License.InvalidKey"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Closes without saving anything typed; the shared licence info is not touched.
		/// </summary>
		private void buttonLater_Click(object sender, System.EventArgs e)
		{
			// This must be set before Close(), or OnClosing cancels the close.
			internalClosing = true;
			Close();
		}
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose call, not from a
			// finalizer, where disposing is false.
			if( disposing )
			{
				if(components != null)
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
            this.buttonRegister = new System.Windows.Forms.Button();
            this.buttonLater = new System.Windows.Forms.Button();
            this.picture = new System.Windows.Forms.PictureBox();
            this.textBoxHID = new System.Windows.Forms.TextBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.textBoxCompany = new System.Windows.Forms.TextBox();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.labelHID = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.labelCompany = new System.Windows.Forms.Label();
            this.labelKey = new System.Windows.Forms.Label();
            this.labelRegStatus = new System.Windows.Forms.Label();
            this.groupBoxLine = new System.Windows.Forms.GroupBox();
            this.groupBoxReg = new System.Windows.Forms.GroupBox();
            this.groupBoxTrialExecs = new System.Windows.Forms.GroupBox();
            this.labelTrialExecutionsLeft = new System.Windows.Forms.Label();
            this.labelTrialDaysLeft = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picture)).BeginInit();
            this.groupBoxReg.SuspendLayout();
            this.groupBoxTrialExecs.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonRegister
            // 
            this.buttonRegister.Location = new System.Drawing.Point(333, 229);
            this.buttonRegister.Name = "buttonRegister";
            this.buttonRegister.Size = new System.Drawing.Size(75, 23);
            this.buttonRegister.TabIndex = 0;
            this.buttonRegister.Text = "Register";
            this.buttonRegister.UseVisualStyleBackColor = true;
            this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
            // 
            // buttonLater
            // 
            this.buttonLater.Location = new System.Drawing.Point(429, 229);
            this.buttonLater.Name = "buttonLater";
            this.buttonLater.Size = new System.Drawing.Size(76, 23);
            this.buttonLater.TabIndex = 1;
            this.buttonLater.Text = "Later";
            this.buttonLater.UseVisualStyleBackColor = true;
            this.buttonLater.Click += new System.EventHandler(this.buttonLater_Click);
            // 
            // picture
            // 
            this.picture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picture.Location = new System.Drawing.Point(4, 5);
            this.picture.Name = "picture";
            this.picture.Size = new System.Drawing.Size(158, 251);
            this.picture.TabIndex = 8;
            this.picture.TabStop = false;
            // 
            // textBoxHID
            // 
            this.textBoxHID.Location = new System.Drawing.Point(252, 60);
            this.textBoxHID.MaxLength = 200;
            this.textBoxHID.Name = "textBoxHID";
            this.textBoxHID.ReadOnly = true;
            this.textBoxHID.Size = new System.Drawing.Size(253, 20);
            this.textBoxHID.TabIndex = 9;
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(252, 87);
            this.textBoxName.MaxLength = 200;
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(253, 20);
            this.textBoxName.TabIndex = 10;
            // 
            // textBoxCompany
            // 
            this.textBoxCompany.Location = new System.Drawing.Point(252, 114);
            this.textBoxCompany.MaxLength = 200;
            this.textBoxCompany.Name = "textBoxCompany";
            this.textBoxCompany.Size = new System.Drawing.Size(253, 20);
            this.textBoxCompany.TabIndex = 11;
            // 
            // textBoxKey
            // 
            this.textBoxKey.Location = new System.Drawing.Point(252, 141);
            this.textBoxKey.MaxLength = 80;
            this.textBoxKey.Multiline = true;
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Size = new System.Drawing.Size(253, 34);
            this.textBoxKey.TabIndex = 12;
            // 
            // labelHID
            // 
            this.labelHID.AutoSize = true;
            this.labelHID.Location = new System.Drawing.Point(169, 60);
            this.labelHID.Name = "labelHID";
            this.labelHID.Size = new System.Drawing.Size(70, 13);
            this.labelHID.TabIndex = 13;
            this.labelHID.Text = "Hardware ID:";
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(169, 87);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(38, 13);
            this.labelName.TabIndex = 14;
            this.labelName.Text = "Name:";
            // 
            // labelCompany
            // 
            this.labelCompany.AutoSize = true;
            this.labelCompany.Location = new System.Drawing.Point(169, 114);
            this.labelCompany.Name = "labelCompany";
            this.labelCompany.Size = new System.Drawing.Size(54, 13);
            this.labelCompany.TabIndex = 15;
            this.labelCompany.Text = "Company:";
            // 
            // labelKey
            // 
            this.labelKey.AutoSize = true;
            this.labelKey.Location = new System.Drawing.Point(169, 141);
            this.labelKey.Name = "labelKey";
            this.labelKey.Size = new System.Drawing.Size(78, 13);
            this.labelKey.TabIndex = 16;
            this.labelKey.Text = "Activation Key:";
            // 
            // labelRegStatus
            // 
            this.labelRegStatus.AutoSize = true;
            this.labelRegStatus.Location = new System.Drawing.Point(8, 15);
            this.labelRegStatus.Name = "labelRegStatus";
            this.labelRegStatus.Size = new System.Drawing.Size(66, 13);
            this.labelRegStatus.TabIndex = 18;
            this.labelRegStatus.Text = "Registration:";
            // 
            // groupBoxLine
            // 
            this.groupBoxLine.BackColor = System.Drawing.SystemColors.Control;
            this.groupBoxLine.Location = new System.Drawing.Point(163, 216);
            this.groupBoxLine.Name = "groupBoxLine";
            this.groupBoxLine.Size = new System.Drawing.Size(360, 5);
            this.groupBoxLine.TabIndex = 19;
            this.groupBoxLine.TabStop = false;
            // 
            // groupBoxReg
            // 
            this.groupBoxReg.Controls.Add(this.labelRegStatus);
            this.groupBoxReg.Location = new System.Drawing.Point(172, 9);
            this.groupBoxReg.Name = "groupBoxReg";
            this.groupBoxReg.Size = new System.Drawing.Size(333, 39);
            this.groupBoxReg.TabIndex = 20;
            this.groupBoxReg.TabStop = false;
            // 
            // groupBoxTrialExecs
            // 
            this.groupBoxTrialExecs.Controls.Add(this.labelTrialExecutionsLeft);
            this.groupBoxTrialExecs.Controls.Add(this.labelTrialDaysLeft);
            this.groupBoxTrialExecs.Location = new System.Drawing.Point(172, 180);
            this.groupBoxTrialExecs.Name = "groupBoxTrialExecs";
            this.groupBoxTrialExecs.Size = new System.Drawing.Size(332, 30);
            this.groupBoxTrialExecs.TabIndex = 21;
            this.groupBoxTrialExecs.TabStop = false;
            // 
            // labelTrialExecutionsLeft
            // 
            this.labelTrialExecutionsLeft.AutoSize = true;
            this.labelTrialExecutionsLeft.Location = new System.Drawing.Point(179, 12);
            this.labelTrialExecutionsLeft.Name = "labelTrialExecutionsLeft";
            this.labelTrialExecutionsLeft.Size = new System.Drawing.Size(106, 13);
            this.labelTrialExecutionsLeft.TabIndex = 5;
            this.labelTrialExecutionsLeft.Text = "Trial Executions Left:";
            // 
            // labelTrialDaysLeft
            // 
            this.labelTrialDaysLeft.AutoSize = true;
            this.labelTrialDaysLeft.Location = new System.Drawing.Point(47, 12);
            this.labelTrialDaysLeft.Name = "labelTrialDaysLeft";
            this.labelTrialDaysLeft.Size = new System.Drawing.Size(78, 13);
            this.labelTrialDaysLeft.TabIndex = 4;
            this.labelTrialDaysLeft.Text = "Trial Days Left:";
            // 
            // RegistartionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(515, 260);
            this.ControlBox = false;
            this.Controls.Add(this.groupBoxTrialExecs);
            this.Controls.Add(this.groupBoxReg);
            this.Controls.Add(this.groupBoxLine);
            this.Controls.Add(this.labelKey);
            this.Controls.Add(this.labelCompany);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelHID);
            this.Controls.Add(this.textBoxCompany);
            this.Controls.Add(this.textBoxKey);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.textBoxHID);
            this.Controls.Add(this.picture);
            this.Controls.Add(this.buttonLater);
            this.Controls.Add(this.buttonRegister);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegistartionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DS Lite Registration";
            ((System.ComponentModel.ISupportInitialize)(this.picture)).EndInit();
            this.groupBoxReg.ResumeLayout(false);
            this.groupBoxReg.PerformLayout();
            this.groupBoxTrialExecs.ResumeLayout(false);
            this.groupBoxTrialExecs.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
        #endregion
    }
}

using System;
using System.IO;
using System.Windows.Forms;

namespace GALRALIX.WizardImportStick
{
	/// <summary>
	/// Stick > Update: the stick's licence is updated through the loader's stick (CE) calls. The
	/// stick's hardware id is saved to a file for the vendor, and the key file the vendor sends
	/// back is checked and installed on the stick.
	/// </summary>
	public class UpdateStickForm : Form
	{
		private Label labelInfo_;
		private Button buttonHardwareId_;
		private Button buttonInstallKey_;
		private Button buttonClose_;
		private SaveFileDialog saveFileDialog_;
		private OpenFileDialog openFileDialog_;

		public UpdateStickForm()
		{
			InitializeComponent();

			Text = Common.ResourceManager.GetString("UpdateStickForm.Text");
			labelInfo_.Text = Common.ResourceManager.GetString("UpdateStickForm.labelInfo.Text");
			buttonHardwareId_.Text = Common.ResourceManager.GetString("UpdateStickForm.buttonHardwareId.Text");
			buttonInstallKey_.Text = Common.ResourceManager.GetString("UpdateStickForm.buttonInstallKey.Text");
			buttonClose_.Text = Common.ResourceManager.GetString("UpdateStickForm.buttonClose.Text");
		}

		private void InitializeComponent()
		{
			this.labelInfo_ = new Label();
			this.buttonHardwareId_ = new Button();
			this.buttonInstallKey_ = new Button();
			this.buttonClose_ = new Button();
			this.saveFileDialog_ = new SaveFileDialog();
			this.openFileDialog_ = new OpenFileDialog();
			this.SuspendLayout();
			// 
			// labelInfo_
			// 
			this.labelInfo_.Location = new System.Drawing.Point(12, 12);
			this.labelInfo_.Name = "labelInfo_";
			this.labelInfo_.Size = new System.Drawing.Size(360, 64);
			this.labelInfo_.TabIndex = 0;
			// 
			// buttonHardwareId_
			// 
			this.buttonHardwareId_.Location = new System.Drawing.Point(12, 84);
			this.buttonHardwareId_.Name = "buttonHardwareId_";
			this.buttonHardwareId_.Size = new System.Drawing.Size(176, 28);
			this.buttonHardwareId_.TabIndex = 1;
			this.buttonHardwareId_.Click += new EventHandler(this.buttonHardwareId__Click);
			// 
			// buttonInstallKey_
			// 
			this.buttonInstallKey_.Location = new System.Drawing.Point(196, 84);
			this.buttonInstallKey_.Name = "buttonInstallKey_";
			this.buttonInstallKey_.Size = new System.Drawing.Size(176, 28);
			this.buttonInstallKey_.TabIndex = 2;
			this.buttonInstallKey_.Click += new EventHandler(this.buttonInstallKey__Click);
			// 
			// buttonClose_
			// 
			this.buttonClose_.DialogResult = DialogResult.Cancel;
			this.buttonClose_.Location = new System.Drawing.Point(296, 128);
			this.buttonClose_.Name = "buttonClose_";
			this.buttonClose_.Size = new System.Drawing.Size(76, 24);
			this.buttonClose_.TabIndex = 3;
			// 
			// saveFileDialog_
			// 
			this.saveFileDialog_.DefaultExt = "hid";
			this.saveFileDialog_.Filter = "Hardware ID (*.hid)|*.hid|All files (*.*)|*.*";
			// 
			// openFileDialog_
			// 
			this.openFileDialog_.Filter = "Licence key (*.key)|*.key|All files (*.*)|*.*";
			// 
			// UpdateStickForm
			// 
			this.AcceptButton = this.buttonClose_;
			this.CancelButton = this.buttonClose_;
			this.ClientSize = new System.Drawing.Size(384, 164);
			this.Controls.Add(this.buttonClose_);
			this.Controls.Add(this.buttonInstallKey_);
			this.Controls.Add(this.buttonHardwareId_);
			this.Controls.Add(this.labelInfo_);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateStickForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Writes the attached stick's hardware id to the chosen file.
		/// </summary>
		private void buttonHardwareId__Click(object sender, EventArgs e)
		{
			if (DialogResult.OK != saveFileDialog_.ShowDialog(this))
			{
				return;
			}

			if (Common.Loader.GenerateHardwareID_CE(saveFileDialog_.FileName))
			{
				ShowMessage("UpdateStickForm.HardwareIdSaved.Message", MessageBoxIcon.Information);
			}
			else
			{
				ShowMessage("UpdateStickForm.HardwareIdFailed.Message", MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Installs the chosen key file on the stick when the loader accepts it.
		/// </summary>
		private void buttonInstallKey__Click(object sender, EventArgs e)
		{
			if (DialogResult.OK != openFileDialog_.ShowDialog(this))
			{
				return;
			}

			byte[] key = File.ReadAllBytes(openFileDialog_.FileName);
			if (Common.Loader.CheckKeyLicenseCE(key))
			{
				Common.Loader.InstallKeyLicenseCE(key);
				ShowMessage("UpdateStickForm.KeyInstalled.Message", MessageBoxIcon.Information);
			}
			else
			{
				ShowMessage("UpdateStickForm.KeyInvalid.Message", MessageBoxIcon.Warning);
			}
		}

		private void ShowMessage(string key, MessageBoxIcon icon)
		{
			MessageBox.Show(this, Common.ResourceManager.GetString(key), Text, MessageBoxButtons.OK, icon);
		}
	}
}

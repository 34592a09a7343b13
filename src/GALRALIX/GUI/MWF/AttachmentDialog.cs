using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GALRALIX.GUI.MWF
{
	/// <summary>
	/// Asks for the file to attach and its description; when editing an attachment only the
	/// description can be changed. OK needs an existing file.
	/// </summary>
	public class AttachmentDialog : Form
	{
		private Label labelFile_;
		private TextBox textBoxFile_;
		private Button buttonBrowse_;
		private Label labelDescription_;
		private TextBox textBoxDescription_;
		private Button buttonOk_;
		private Button buttonCancel_;
		private bool isNew_;

		public AttachmentDialog(bool isNew, string fileName, string description)
		{
			isNew_ = isNew;
			InitializeComponent();
			textBoxFile_.Text = fileName;
			textBoxDescription_.Text = description;
			textBoxFile_.ReadOnly = !isNew;
			buttonBrowse_.Enabled = isNew;
			InitCaptions();
			UpdateOk();
		}

		public string FileName
		{
			get { return textBoxFile_.Text; }
		}

		public string Description
		{
			get { return textBoxDescription_.Text; }
		}

		private void InitializeComponent()
		{
			this.labelFile_ = new Label();
			this.textBoxFile_ = new TextBox();
			this.buttonBrowse_ = new Button();
			this.labelDescription_ = new Label();
			this.textBoxDescription_ = new TextBox();
			this.buttonOk_ = new Button();
			this.buttonCancel_ = new Button();
			this.SuspendLayout();
			this.labelFile_.Location = new Point(12, 12);
			this.labelFile_.Size = new Size(380, 16);
			this.labelFile_.Text = "File:";
			this.textBoxFile_.Location = new Point(12, 30);
			this.textBoxFile_.Size = new Size(300, 20);
			this.textBoxFile_.TextChanged += new EventHandler(this.textBoxFile_TextChanged);
			this.buttonBrowse_.Location = new Point(318, 28);
			this.buttonBrowse_.Size = new Size(75, 23);
			this.buttonBrowse_.Text = "Browse...";
			this.buttonBrowse_.Click += new EventHandler(this.buttonBrowse_Click);
			this.labelDescription_.Location = new Point(12, 60);
			this.labelDescription_.Size = new Size(380, 16);
			this.labelDescription_.Text = "Description:";
			this.textBoxDescription_.Location = new Point(12, 78);
			this.textBoxDescription_.Multiline = true;
			this.textBoxDescription_.ScrollBars = ScrollBars.Vertical;
			this.textBoxDescription_.Size = new Size(381, 80);
			this.buttonOk_.DialogResult = DialogResult.OK;
			this.buttonOk_.Location = new Point(237, 168);
			this.buttonOk_.Size = new Size(75, 23);
			this.buttonOk_.Text = "OK";
			this.buttonCancel_.DialogResult = DialogResult.Cancel;
			this.buttonCancel_.Location = new Point(318, 168);
			this.buttonCancel_.Size = new Size(75, 23);
			this.buttonCancel_.Text = "Cancel";
			this.AcceptButton = this.buttonOk_;
			this.CancelButton = this.buttonCancel_;
			this.ClientSize = new Size(405, 203);
			this.Controls.AddRange(new Control[] { labelFile_, textBoxFile_, buttonBrowse_, labelDescription_, textBoxDescription_, buttonOk_, buttonCancel_ });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AttachmentDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Attachment";
			this.ResumeLayout(false);
		}

		private void InitCaptions()
		{
			this.Text = GALRALIX.Common.ResourceManager.GetString(isNew_ ? "AttachmentDialog.Title.Add" : "AttachmentDialog.Title.Edit");
			labelFile_.Text = GALRALIX.Common.ResourceManager.GetString("AttachmentDialog.Label.File");
			labelDescription_.Text = GALRALIX.Common.ResourceManager.GetString("AttachmentDialog.Label.Description");
			buttonBrowse_.Text = GALRALIX.Common.ResourceManager.GetString("AttachmentDialog.Button.Browse");
			buttonOk_.Text = GALRALIX.Common.ResourceManager.GetString("AttachmentDialog.Button.OK");
			buttonCancel_.Text = GALRALIX.Common.ResourceManager.GetString("AttachmentDialog.Button.Cancel");
		}

		private void UpdateOk()
		{
			buttonOk_.Enabled = !isNew_ || File.Exists(textBoxFile_.Text);
		}

		private void textBoxFile_TextChanged(object sender, EventArgs e)
		{
			UpdateOk();
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.CheckFileExists = true;
				dialog.Multiselect = false;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					textBoxFile_.Text = dialog.FileName;
				}
			}
		}
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	/// <summary>
	/// Chooses where the export goes: a folder for a plain export, an archive file (ZIP) for an
	/// archive export. Next stays off until a target is given.
	/// </summary>
	public class TargetPage : InteriorPage
	{
		private const int zipFormatID_ = 1;

		private System.Windows.Forms.GroupBox targetGroupBox_;
		private System.Windows.Forms.TextBox targetTextBox_;
		private System.Windows.Forms.Button targetButton_;
		private System.Windows.Forms.FolderBrowserDialog folderDialog_;
		private System.Windows.Forms.SaveFileDialog archiveDialog_;
		private System.ComponentModel.IContainer components = null;

		public TargetPage()
		{
			InitializeComponent();
			HookToManager();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardExport.TargetPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardExport.TargetPage.Subtitle");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnhookFromManager();
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.targetGroupBox_ = new System.Windows.Forms.GroupBox();
			this.targetButton_ = new System.Windows.Forms.Button();
			this.targetTextBox_ = new System.Windows.Forms.TextBox();
			this.folderDialog_ = new System.Windows.Forms.FolderBrowserDialog();
			this.archiveDialog_ = new System.Windows.Forms.SaveFileDialog();
			this.targetGroupBox_.SuspendLayout();
			this.SuspendLayout();
			// 
			// targetGroupBox_
			// 
			this.targetGroupBox_.Controls.Add(this.targetButton_);
			this.targetGroupBox_.Controls.Add(this.targetTextBox_);
			this.targetGroupBox_.Location = new System.Drawing.Point(24, 136);
			this.targetGroupBox_.Name = "targetGroupBox_";
			this.targetGroupBox_.Size = new System.Drawing.Size(440, 64);
			this.targetGroupBox_.TabIndex = 1;
			this.targetGroupBox_.TabStop = false;
			this.targetGroupBox_.Text = "Target";
			// 
			// targetButton_
			// 
			this.targetButton_.Location = new System.Drawing.Point(400, 22);
			this.targetButton_.Name = "targetButton_";
			this.targetButton_.Size = new System.Drawing.Size(24, 24);
			this.targetButton_.TabIndex = 1;
			this.targetButton_.Text = "...";
			this.targetButton_.Click += new System.EventHandler(this.TargetButtonClick);
			// 
			// targetTextBox_
			// 
			this.targetTextBox_.Location = new System.Drawing.Point(16, 24);
			this.targetTextBox_.Name = "targetTextBox_";
			this.targetTextBox_.Size = new System.Drawing.Size(376, 20);
			this.targetTextBox_.TabIndex = 0;
			this.targetTextBox_.TextChanged += new System.EventHandler(this.TargetTextBoxTextChanged);
			// 
			// archiveDialog_
			// 
			this.archiveDialog_.DefaultExt = "zip";
			this.archiveDialog_.Filter = "ZIP archives (*.zip)|*.zip";
			this.archiveDialog_.OverwritePrompt = true;
			// 
			// TargetPage
			// 
			this.Controls.Add(this.targetGroupBox_);
			this.Name = "TargetPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.targetGroupBox_, 0);
			this.targetGroupBox_.ResumeLayout(false);
			this.targetGroupBox_.PerformLayout();
			this.ResumeLayout(false);
		}

		private void HookToManager()
		{
			Common.WizardExportManager.TargetChanged += new WizardExportManager.TargetChangedEventHandler(this.ManagerTargetChanged);
		}

		private void UnhookFromManager()
		{
			Common.WizardExportManager.TargetChanged -= new WizardExportManager.TargetChangedEventHandler(this.ManagerTargetChanged);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);

			bool archive = Common.WizardExportManager.Type == ExportType.Archive;
			targetGroupBox_.Text = archive ? "Archive file" : "Target folder";
			if (archive)
			{
				Common.WizardExportManager.Format = zipFormatID_;
			}
			targetTextBox_.Text = Common.WizardExportManager.Target;
			Wizard.EnableButton(WizardButtons.Next, Common.WizardExportManager.Target != string.Empty);
			targetTextBox_.Focus();
		}

		/// <summary>
		/// An archive gets the .zip extension when none is typed; a plain export's folder is
		/// created when it does not exist yet.
		/// </summary>
		public override void OnNext(EventArgs args, ref int pageNext)
		{
			base.OnNext(args, ref pageNext);

			string target = Common.WizardExportManager.Target;
			if (Common.WizardExportManager.Type == ExportType.Archive)
			{
				if (Path.GetExtension(target) == string.Empty)
				{
					Common.WizardExportManager.Target = target + ".zip";
				}
			}
			else
			{
				try
				{
					Directory.CreateDirectory(target);
				}
				catch (Exception ex)
				{
					// The export itself reports the failure on its failed page.
					System.Diagnostics.Trace.WriteLine(ex.Message, "TargetPage");
				}
			}
		}

		private void TargetButtonClick(object sender, EventArgs e)
		{
			if (Common.WizardExportManager.Type == ExportType.Archive)
			{
				if (targetTextBox_.Text != string.Empty)
				{
					archiveDialog_.FileName = targetTextBox_.Text;
				}
				if (DialogResult.OK == archiveDialog_.ShowDialog(this))
				{
					Common.WizardExportManager.Target = archiveDialog_.FileName;
				}
			}
			else
			{
				if (targetTextBox_.Text != string.Empty)
				{
					folderDialog_.SelectedPath = targetTextBox_.Text;
				}
				if (DialogResult.OK == folderDialog_.ShowDialog(this))
				{
					Common.WizardExportManager.Target = folderDialog_.SelectedPath;
				}
			}
		}

		private void TargetTextBoxTextChanged(object sender, EventArgs e)
		{
			if (Common.WizardExportManager.Target != targetTextBox_.Text)
			{
				Common.WizardExportManager.Target = targetTextBox_.Text;
			}
		}

		private void ManagerTargetChanged(string Target)
		{
			if (targetTextBox_.Text != Target)
			{
				targetTextBox_.Text = Target;
			}
			Wizard.EnableButton(WizardButtons.Next, Target != string.Empty);
		}
	}
}

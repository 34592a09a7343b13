using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Chooses the report file and which sections go into it. The file gets the extension of the
	/// report type the scheme belongs to (".xls" for XLS, ".xml" for XML, otherwise "." plus the
	/// type folder name), since the report is written under that name.
	/// </summary>
	public class TargetPage : InteriorPage
	{
		private System.Windows.Forms.GroupBox targetGroupBox_;
		private System.Windows.Forms.TextBox targetTextBox_;
		private System.Windows.Forms.Button targetButton_;
		private System.Windows.Forms.CheckBox checkCaseInfo_;
		private System.Windows.Forms.CheckBox checkAttachments_;
		private System.Windows.Forms.CheckBox checkProductInfo_;
		private System.Windows.Forms.SaveFileDialog saveDialog_;
		private System.ComponentModel.IContainer components = null;

		public TargetPage()
		{
			InitializeComponent();
			HookToManager();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardReport.TargetPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardReport.TargetPage.Subtitle");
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
			this.checkCaseInfo_ = new System.Windows.Forms.CheckBox();
			this.checkAttachments_ = new System.Windows.Forms.CheckBox();
			this.checkProductInfo_ = new System.Windows.Forms.CheckBox();
			this.saveDialog_ = new System.Windows.Forms.SaveFileDialog();
			this.targetGroupBox_.SuspendLayout();
			this.SuspendLayout();
			// 
			// targetGroupBox_
			// 
			this.targetGroupBox_.Controls.Add(this.targetButton_);
			this.targetGroupBox_.Controls.Add(this.targetTextBox_);
			this.targetGroupBox_.Location = new System.Drawing.Point(24, 96);
			this.targetGroupBox_.Name = "targetGroupBox_";
			this.targetGroupBox_.Size = new System.Drawing.Size(440, 64);
			this.targetGroupBox_.TabIndex = 1;
			this.targetGroupBox_.TabStop = false;
			this.targetGroupBox_.Text = "Report file";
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
			// checkCaseInfo_
			// 
			this.checkCaseInfo_.Location = new System.Drawing.Point(40, 176);
			this.checkCaseInfo_.Name = "checkCaseInfo_";
			this.checkCaseInfo_.Size = new System.Drawing.Size(400, 24);
			this.checkCaseInfo_.TabIndex = 2;
			this.checkCaseInfo_.Text = "Include case information";
			this.checkCaseInfo_.CheckedChanged += new System.EventHandler(this.CheckCaseInfoCheckedChanged);
			// 
			// checkAttachments_
			// 
			this.checkAttachments_.Location = new System.Drawing.Point(40, 204);
			this.checkAttachments_.Name = "checkAttachments_";
			this.checkAttachments_.Size = new System.Drawing.Size(400, 24);
			this.checkAttachments_.TabIndex = 3;
			this.checkAttachments_.Text = "Include attachments";
			this.checkAttachments_.CheckedChanged += new System.EventHandler(this.CheckAttachmentsCheckedChanged);
			// 
			// checkProductInfo_
			// 
			this.checkProductInfo_.Location = new System.Drawing.Point(40, 232);
			this.checkProductInfo_.Name = "checkProductInfo_";
			this.checkProductInfo_.Size = new System.Drawing.Size(400, 24);
			this.checkProductInfo_.TabIndex = 4;
			this.checkProductInfo_.Text = "Include product information";
			this.checkProductInfo_.CheckedChanged += new System.EventHandler(this.CheckProductInfoCheckedChanged);
			// 
			// saveDialog_
			// 
			this.saveDialog_.OverwritePrompt = true;
			// 
			// TargetPage
			// 
			this.Controls.Add(this.checkProductInfo_);
			this.Controls.Add(this.checkAttachments_);
			this.Controls.Add(this.checkCaseInfo_);
			this.Controls.Add(this.targetGroupBox_);
			this.Name = "TargetPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.targetGroupBox_, 0);
			this.Controls.SetChildIndex(this.checkCaseInfo_, 0);
			this.Controls.SetChildIndex(this.checkAttachments_, 0);
			this.Controls.SetChildIndex(this.checkProductInfo_, 0);
			this.targetGroupBox_.ResumeLayout(false);
			this.targetGroupBox_.PerformLayout();
			this.ResumeLayout(false);
		}

		private void HookToManager()
		{
			Common.WizardReportManager.TargetChanged += new WizardReportManager.TargetChangedEventHandler(this.ManagerTargetChanged);
		}

		private void UnhookFromManager()
		{
			Common.WizardReportManager.TargetChanged -= new WizardReportManager.TargetChangedEventHandler(this.ManagerTargetChanged);
		}

		/// <summary>
		/// The extension of the report file for the selected report type, with its dot.
		/// </summary>
		private string ReportExtension
		{
			get
			{
				string type = Common.WizardReportManager.SelectedType ?? string.Empty;
				switch (type.ToUpper())
				{
					case "XLS": return ".xls";
					case "XML": return ".xml";
					case "TEXT": return ".txt";
					default:    return "." + type.ToLower();
				}
			}
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);

			string ext = ReportExtension;
			saveDialog_.DefaultExt = ext.TrimStart('.');
			saveDialog_.Filter = string.Format("{0} files (*{1})|*{1}", Common.WizardReportManager.SelectedType, ext);

			checkCaseInfo_.Checked = Common.WizardReportManager.IncludeCaseInfo;
			checkAttachments_.Checked = Common.WizardReportManager.IncludeAttachments;
			checkProductInfo_.Checked = Common.WizardReportManager.IncludeProductInfo;
			// The attachments switch has no effect for a scheme that leaves attachments out.
			checkAttachments_.Enabled = Common.WizardReportManager.SelectedScheme == null || !Common.WizardReportManager.SelectedScheme.WithoutAttachments;

			targetTextBox_.Text = Common.WizardReportManager.Target;
			Wizard.EnableButton(WizardButtons.Next, Common.WizardReportManager.Target != string.Empty);
			targetTextBox_.Focus();
		}

		/// <summary>
		/// Gives the file the report type's extension and asks before a file of that name is
		/// replaced; answering No stays on this page.
		/// </summary>
		public override void OnNext(EventArgs args, ref int pageNext)
		{
			base.OnNext(args, ref pageNext);

			string target = Common.WizardReportManager.Target;
			string ext = ReportExtension;
			if (string.Compare(Path.GetExtension(target), ext, StringComparison.OrdinalIgnoreCase) != 0)
			{
				target = target + ext;
				Common.WizardReportManager.Target = target;
			}
			if (File.Exists(target) && DialogResult.No == MessageBox.Show(this,
				string.Format("The file \"{0}\" already exists. Replace it?", target),
				Common.ResourceManager.GetString("WizardReport.Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				pageNext = -2;
			}
		}

		private void TargetButtonClick(object sender, EventArgs e)
		{
			if (targetTextBox_.Text != string.Empty)
			{
				saveDialog_.FileName = targetTextBox_.Text;
			}
			// The question about replacing a file is asked on Next.
			saveDialog_.OverwritePrompt = false;
			if (DialogResult.OK == saveDialog_.ShowDialog(this))
			{
				Common.WizardReportManager.Target = saveDialog_.FileName;
			}
		}

		private void TargetTextBoxTextChanged(object sender, EventArgs e)
		{
			if (Common.WizardReportManager.Target != targetTextBox_.Text)
			{
				Common.WizardReportManager.Target = targetTextBox_.Text;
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

		private void CheckCaseInfoCheckedChanged(object sender, EventArgs e)
		{
			Common.WizardReportManager.IncludeCaseInfo = checkCaseInfo_.Checked;
		}

		private void CheckAttachmentsCheckedChanged(object sender, EventArgs e)
		{
			Common.WizardReportManager.IncludeAttachments = checkAttachments_.Checked;
		}

		private void CheckProductInfoCheckedChanged(object sender, EventArgs e)
		{
			Common.WizardReportManager.IncludeProductInfo = checkProductInfo_.Checked;
		}
	}
}

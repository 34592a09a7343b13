using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Chooses what the report covers: the whole case or only the checked nodes. Selected mode
	/// with nothing checked keeps Next off.
	/// </summary>
	public class ModePage : InteriorPage
	{
		private System.Windows.Forms.ComboBox ModeComboBox;
		private System.Windows.Forms.Label labelReportMode;
		private System.Windows.Forms.Label labelWarning;
		private System.ComponentModel.IContainer components;

		public ModePage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardReport.ModePage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardReport.ModePage.Subtitle");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.ModeComboBox = new System.Windows.Forms.ComboBox();
			this.labelReportMode = new System.Windows.Forms.Label();
			this.labelWarning = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// ModeComboBox
			// 
			this.ModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ModeComboBox.Items.AddRange(new object[] {
				Common.ResourceManager.GetString("WizardReport.ModePage.ModeComboBox.Item1"),
				Common.ResourceManager.GetString("WizardReport.ModePage.ModeComboBox.Item2")});
			this.ModeComboBox.Location = new System.Drawing.Point(80, 160);
			this.ModeComboBox.Name = "ModeComboBox";
			this.ModeComboBox.Size = new System.Drawing.Size(344, 21);
			this.ModeComboBox.TabIndex = 1;
			this.ModeComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ModeComboBoxKeyPress);
			this.ModeComboBox.SelectedIndexChanged += new System.EventHandler(this.ModeComboBoxSelectedIndexChanged);
			// 
			// labelReportMode
			// 
			this.labelReportMode.Location = new System.Drawing.Point(80, 138);
			this.labelReportMode.Name = "labelReportMode";
			this.labelReportMode.Size = new System.Drawing.Size(224, 21);
			this.labelReportMode.TabIndex = 2;
			this.labelReportMode.Text = "Report mode:";
			// 
			// labelWarning
			// 
			this.labelWarning.ForeColor = System.Drawing.Color.Red;
			this.labelWarning.Location = new System.Drawing.Point(80, 192);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new System.Drawing.Size(344, 40);
			this.labelWarning.TabIndex = 3;
			this.labelWarning.Text = Common.ResourceManager.GetString("WizardReport.ModePage.NothingSelected");
			this.labelWarning.Visible = false;
			// 
			// ModePage
			// 
			this.Controls.Add(this.labelWarning);
			this.Controls.Add(this.labelReportMode);
			this.Controls.Add(this.ModeComboBox);
			this.Name = "ModePage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.ModeComboBox, 0);
			this.Controls.SetChildIndex(this.labelReportMode, 0);
			this.Controls.SetChildIndex(this.labelWarning, 0);
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);

			ModeComboBox.SelectedIndex = Common.WizardReportManager.Mode == ReportMode.Selected ? 1 : 0;
			UpdateState();
			ModeComboBox.Focus();
		}

		/// <summary>
		/// Index 0 is the whole case, 1 the checked nodes only.
		/// </summary>
		private void ModeComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			switch (ModeComboBox.SelectedIndex)
			{
				case 0: Common.WizardReportManager.Mode = ReportMode.All; break;
				case 1: Common.WizardReportManager.Mode = ReportMode.Selected; break;
				default: Common.WizardReportManager.Mode = ReportMode.Undefined; break;
			}
			UpdateState();
		}

		private void UpdateState()
		{
			bool nothingSelected = Common.WizardReportManager.Mode == ReportMode.Selected && Common.WizardReportManager.IsEmptyRootNodes();
			labelWarning.Visible = nothingSelected;
			Wizard.EnableButton(WizardButtons.Next, Common.WizardReportManager.Mode != ReportMode.Undefined && !nothingSelected);
		}

		private void ModeComboBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			if ('\r' == e.KeyChar || '\n' == e.KeyChar)
			{
				if (ModeComboBox.SelectedIndex != -1)
				{
					Wizard.NextClick();
				}
			}
		}
	}
}

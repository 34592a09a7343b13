using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	/// <summary>
	/// Chooses what is exported: everything (with the attachments) or only the checked nodes.
	/// Selected mode with nothing checked keeps Next off.
	/// </summary>
	public class ModePage : InteriorPage
	{
		private System.Windows.Forms.ComboBox ModeComboBox;
		private System.Windows.Forms.Label labelExportMode;
		private System.Windows.Forms.Label labelWarning;
		private System.ComponentModel.IContainer components;

		public ModePage()
		{
			InitializeComponent();
			HookToManager();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardExport.ModePage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardExport.ModePage.Subtitle");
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
			this.ModeComboBox = new System.Windows.Forms.ComboBox();
			this.labelExportMode = new System.Windows.Forms.Label();
			this.labelWarning = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// ModeComboBox
			// 
			this.ModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ModeComboBox.Items.AddRange(new object[] {
				Common.ResourceManager.GetString("WizardExport.ModePage.ModeComboBox.Item1"),
				Common.ResourceManager.GetString("WizardExport.ModePage.ModeComboBox.Item2")});
			this.ModeComboBox.Location = new System.Drawing.Point(80, 160);
			this.ModeComboBox.Name = "ModeComboBox";
			this.ModeComboBox.Size = new System.Drawing.Size(344, 21);
			this.ModeComboBox.TabIndex = 1;
			this.ModeComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ModeComboBoxKeyPress);
			this.ModeComboBox.SelectedIndexChanged += new System.EventHandler(this.ModeComboBoxSelectedIndexChanged);
			// 
			// labelExportMode
			// 
			this.labelExportMode.Location = new System.Drawing.Point(80, 138);
			this.labelExportMode.Name = "labelExportMode";
			this.labelExportMode.Size = new System.Drawing.Size(224, 21);
			this.labelExportMode.TabIndex = 2;
			this.labelExportMode.Text = "Export mode:";
			// 
			// labelWarning
			// 
			this.labelWarning.ForeColor = System.Drawing.Color.Red;
			this.labelWarning.Location = new System.Drawing.Point(80, 192);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new System.Drawing.Size(344, 40);
			this.labelWarning.TabIndex = 3;
			this.labelWarning.Text = Common.ResourceManager.GetString("WizardExport.ModePage.NothingSelected");
			this.labelWarning.Visible = false;
			// 
			// ModePage
			// 
			this.Controls.Add(this.labelWarning);
			this.Controls.Add(this.labelExportMode);
			this.Controls.Add(this.ModeComboBox);
			this.Name = "ModePage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.ModeComboBox, 0);
			this.Controls.SetChildIndex(this.labelExportMode, 0);
			this.Controls.SetChildIndex(this.labelWarning, 0);
			this.ResumeLayout(false);
		}

		private void HookToManager()
		{
			Common.WizardExportManager.ModeChanged += new WizardExportManager.ModeChangedEventHandler(this.ManagerModeChanged);
		}

		private void UnhookFromManager()
		{
			Common.WizardExportManager.ModeChanged -= new WizardExportManager.ModeChangedEventHandler(this.ManagerModeChanged);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);

			// Preselects "all" the first time; a mode chosen before is kept.
			if (Common.WizardExportManager.Mode == ExportMode.Undefined)
			{
				ModeComboBox.SelectedIndex = 0;
			}
			else
			{
				ModeComboBox.SelectedIndex = Common.WizardExportManager.Mode == ExportMode.Selected ? 1 : 0;
			}
			UpdateState();
			ModeComboBox.Focus();
		}

		/// <summary>
		/// Index 0 is the whole case, 1 the checked nodes only; no selection is Undefined.
		/// </summary>
		private void ModeComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			switch (ModeComboBox.SelectedIndex)
			{
				case 0: Common.WizardExportManager.Mode = ExportMode.All; break;
				case 1: Common.WizardExportManager.Mode = ExportMode.Selected; break;
				default: Common.WizardExportManager.Mode = ExportMode.Undefined; break;
			}
		}

		private void ManagerModeChanged(ExportMode Mode)
		{
			UpdateState();
		}

		/// <summary>
		/// The export takes its nodes from the report manager's tree, so the same test of the
		/// top-level nodes tells that Selected mode has nothing to export.
		/// </summary>
		private void UpdateState()
		{
			bool nothingSelected = Common.WizardExportManager.Mode == ExportMode.Selected && new WizardReportManager().IsEmptyRootNodes();
			labelWarning.Visible = nothingSelected;
			Wizard.EnableButton(WizardButtons.Next, Common.WizardExportManager.Mode != ExportMode.Undefined && !nothingSelected);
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

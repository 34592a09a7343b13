using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	/// <summary>
	/// Chooses what is exported: everything (with the attachments) or only the checked nodes.
	/// </summary>
	public class ModePage : InteriorPage
	{
		private System.Windows.Forms.ComboBox ModeComboBox;
		private System.Windows.Forms.Label labelExportMode;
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
			// ModePage
			// 
			this.Controls.Add(this.labelExportMode);
			this.Controls.Add(this.ModeComboBox);
			this.Name = "ModePage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.ModeComboBox, 0);
			this.Controls.SetChildIndex(this.labelExportMode, 0);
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
			Wizard.EnableButton(WizardButtons.Next, Common.WizardExportManager.Mode != ExportMode.Undefined);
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
			Wizard.EnableButton(WizardButtons.Next, Mode != ExportMode.Undefined);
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

/*
 * Wizard page where the user picks the export type. Choosing an item in the combo box sets
 * Common.WizardExportManager.Type. The manager's TypeChanged event, subscribed in the constructor
 * and removed in Dispose, turns Next on or off, and pressing Enter in the combo box advances the
 * wizard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	/// <summary>
	/// Description of TypePage.
	/// </summary>
	public class TypePage : InteriorPage
	{
		#region private data
		private System.Windows.Forms.ComboBox TypeComboBox;
		private System.Windows.Forms.Label    labelExportType;
		
        private System.ComponentModel.IContainer components;
		#endregion

        #region constructors & destructors
		public TypePage()
		{
            InitializeComponent();
            HookToManager();
            
            Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);

            Title = Common.ResourceManager.GetString("WizardExport.TypePage.Title");
			Subtitle =  Common.ResourceManager.GetString("WizardExport.TypePage.Subtitle");
		}

		protected override void Dispose( bool disposing )
		{
			// Unsubscribing here keeps the manager from calling back into a disposed page.
			if (disposing) UnhookFromManager();
			if (disposing) if (components != null) components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.TypeComboBox = new System.Windows.Forms.ComboBox();
			this.labelExportType = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// TypeComboBox
			// 
			this.TypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TypeComboBox.Items.AddRange(new object[] {
                                                              "Common export", 
															  "Export to archive"});
			this.TypeComboBox.Location = new System.Drawing.Point(80, 160);
			this.TypeComboBox.Name = "TypeComboBox";
			this.TypeComboBox.Size = new System.Drawing.Size(344, 21);
			this.TypeComboBox.TabIndex = 1;
			this.TypeComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TypeComboBoxKeyPress);
			this.TypeComboBox.SelectedIndexChanged += new System.EventHandler(this.TypeComboBoxSelectedIndexChanged);
			// 
			// labelExportType
			// 
			this.labelExportType.Location = new System.Drawing.Point(80, 138);
			this.labelExportType.Name = "labelExportType";
			this.labelExportType.Size = new System.Drawing.Size(224, 21);
			this.labelExportType.TabIndex = 2;
			this.labelExportType.Text = "Export type:";
			// 
			// TypePage
			// 
			this.Controls.Add(this.labelExportType);
			this.Controls.Add(this.TypeComboBox);
			this.Name = "TypePage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.TypeComboBox, 0);
			this.Controls.SetChildIndex(this.labelExportType, 0);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region private methods
        private void HookToManager()
        {
            Common.WizardExportManager.TypeChanged += new WizardExportManager.TypeChangedEventHandler(this.ManagerTypeChanged);
        }
        
        private void UnhookFromManager()
        {
            Common.WizardExportManager.TypeChanged -= new WizardExportManager.TypeChangedEventHandler(this.ManagerTypeChanged);
        }
		#endregion
		
		#region protected methods
		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
            
		    // Selecting the first item pushes its type through TypeComboBoxSelectedIndexChanged
		    // when the index changes. Next is then enabled from the manager's current Type, not
		    // from the combo box.
		    if (TypeComboBox.Items.Count > 0) TypeComboBox.SelectedIndex = 0;
            Wizard.EnableButton(WizardButtons.Next, Common.WizardExportManager.Type != ExportType.Undefined);
			TypeComboBox.Focus();
		}
        #endregion
        
        #region private methods
        private void TypeComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 maps to Simple and 1 to Archive. Any other value, such as -1 when nothing is
			// selected, maps to Undefined.
			switch (TypeComboBox.SelectedIndex)
			{
                case 0:     Common.WizardExportManager.Type = ExportType.Simple;   break;
                case 1:     Common.WizardExportManager.Type = ExportType.Archive;  break;
				default :   Common.WizardExportManager.Type = ExportType.Undefined;break;
			}
		}

		private void ManagerTypeChanged(ExportType Type)
		{
			Wizard.EnableButton(WizardButtons.Next, Type != ExportType.Undefined);
		}
        
        private void TypeComboBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			if ('\r' == e.KeyChar ||'\n' == e.KeyChar)
			{
				// -1 means no item is selected, so Enter does nothing until a type is chosen.
				if (TypeComboBox.SelectedIndex != -1)
				{
					Wizard.NextClick();
				}
			}
		}
		#endregion
	}
}

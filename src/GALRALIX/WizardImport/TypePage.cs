/*
 * Presents a wizard page where the user picks an import plugin by its vendor. Each time the page
 * is entered, the combo box and the vendor-keyed SortedList are rebuilt from the loader's import
 * plugins, and the first vendor is preselected. A selection change sets the page that Next leads
 * to, and leaving the page with a selection starts an import session on the chosen plugin. Both
 * controls are filled together, so a combo entry's text is also its key in the list.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;

using Model.Data;
using Model.Data.Link2;
using GALRALIX.WizardImport;

namespace GALRALIX.WizardImport
{
	/// <summary>
	/// Summary description for TypePage.
	/// </summary>
	public class TypePage : InteriorPage
	{
		private System.ComponentModel.IContainer components_ = null;

        /// <summary>
        /// Maps each vendor string shown in the combo box to its PluginInfo; OnLeavePage and the
        /// selection handler look plugins up here by the selected item.
        /// </summary>
        private System.Collections.SortedList itemsList_ = new System.Collections.SortedList ();

		#region Windows Form Designer generated code

		private ComboBox typeComboBox_;
        private System.Windows.Forms.Label labelConvertType_;
		
		#endregion
		public TypePage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
            Icon = Common.ResourceManager.GetImage ("icon.bmp", Common.Service);

            // Localization Support
            Title    = Common.ResourceManager.GetString ("WizardImport.TypePage.Title");
            Subtitle = Common.ResourceManager.GetString ("WizardImport.TypePage.Subtitle");
		}
        
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components_ != null) components_.Dispose();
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
            this.typeComboBox_ = new System.Windows.Forms.ComboBox();
            this.labelConvertType_ = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // typeComboBox_
            // 
            this.typeComboBox_.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typeComboBox_.Location = new System.Drawing.Point(80, 160);
            this.typeComboBox_.Name = "typeComboBox_";
            this.typeComboBox_.Size = new System.Drawing.Size(344, 21);
            this.typeComboBox_.TabIndex = 1;
            this.typeComboBox_.SelectedIndexChanged += new System.EventHandler(this.typeComboBox__SelectedIndexChanged);
            this.typeComboBox_.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TypeComboBoxKeyPress);
            // 
            // labelConvertType_
            // 
            this.labelConvertType_.Location = new System.Drawing.Point(80, 138);
            this.labelConvertType_.Name = "labelConvertType_";
            this.labelConvertType_.Size = new System.Drawing.Size(224, 21);
            this.labelConvertType_.TabIndex = 2;
            this.labelConvertType_.Text = Common.ResourceManager.GetString("WizardImport.TypePage.TypeGroupBox.Text");
            // 
            // TypePage
            // 
            this.Controls.Add(this.labelConvertType_);
            this.Controls.Add(this.typeComboBox_);
            this.Name = "TypePage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.typeComboBox_, 0);
            this.Controls.SetChildIndex(this.labelConvertType_, 0);
            this.ResumeLayout(false);

		}
		#endregion
		
		public override void  OnEnterPage(System.EventArgs args, int PrevPage)
		{
			// always enable next button
			Wizard.EnableButton (WizardButtons.NEXT, true);
			
			// Cleared before GetVendors refills it, so coming back to this page from a later one
			// does not list each vendor twice.
			typeComboBox_.Items.Clear ();
			
			// load plug-in vendors
			GetVendors ();
			
			// put focus here
			typeComboBox_.Focus ();
			
			base.OnEnterPage (args, PrevPage);
		}

		public override void OnLeavePage(System.EventArgs args)
		{
			if (typeComboBox_.SelectedIndex != -1)
			{
				// The selected item is a vendor string, which indexes itemsList_ to get the plugin
				// the session is started for.
				Common.WizardBackupImportManager.InitImportSession ((GALRALIX.PluginManager.PluginInfo)itemsList_[typeComboBox_.SelectedItem]);
			}
			
			base.OnLeavePage(args);
		}

		private void GetVendors()
		{
            GALRALIX.PluginManager.PluginInfo[] plugins = Common.Loader.ImportPlugins;
			
            // Clear out sorted list, since this could be called by OnEnterPage()
            // even if we were here and backed up to change import options
            if (itemsList_ != null)
                itemsList_.Clear();

            // sort plugins by vendor name
            System.Array.Sort(plugins, delegate(GALRALIX.PluginManager.PluginInfo p1, GALRALIX.PluginManager.PluginInfo p2)
                                           { return p1.Vendor.CompareTo(p2.Vendor); });
            
            foreach(GALRALIX.PluginManager.PluginInfo pInfo in plugins)
			{
				// Only the first plugin met for a vendor is kept, since the vendor string is both
				// the list key and the combo text; later ones are only traced.
				if (!itemsList_.Contains(pInfo.Vendor))
				{
                    itemsList_.Add(pInfo.Vendor,pInfo);
					typeComboBox_.Items.Add (pInfo.Vendor);
				}
				else
				{
					System.Diagnostics.Trace.WriteLine ("ERROR: Found duplicated plug-in manufacturers");
				}
			}
			
			// Narrows the unconditional enable in OnEnterPage: with no plugins loaded, Next stays
			// disabled.
			Wizard.EnableButton (WizardButtons.NEXT, typeComboBox_.Items.Count > 0);
			
			if (typeComboBox_.Items.Count >= 1)
			{
				// Setting the index raises SelectedIndexChanged, so NextPage is set for the first
				// vendor even if the user never touches the combo box.
				typeComboBox_.SelectedIndex = 0;
			}
		}
		private void TypeComboBoxKeyPress (object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// if user presses enter key, advance to next page
			if (e.KeyChar == '\r' || e.KeyChar == '\n')
				if ( typeComboBox_.SelectedIndex != -1)
					Wizard.NextClick();
		}
		private void typeComboBox__SelectedIndexChanged(object sender, System.EventArgs e) {
			if ((typeComboBox_.SelectedIndex != -1) ) {
                // The plugin whose Name is TowerImport leads to page 3 and any other to page 2;
                // while nothing is selected NextPage is left unchanged.
                if(((GALRALIX.PluginManager.PluginInfo)itemsList_[typeComboBox_.SelectedItem]).Name == "TowerImport") {
                    NextPage = 3;
                } else {
                    NextPage = 2;
                }
            }
        }
	}
}

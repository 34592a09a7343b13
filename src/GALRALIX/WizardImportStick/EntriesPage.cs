/*
 * Shows the entries held by the import-stick wizard manager as a checklist, lets the user pick
 * some, and passes the picked ones back to that manager. Each time the page is entered, the list
 * is rebuilt from Common.WizardImportStickManager.StickBaseInfo, the delete option is reset, and
 * Next is disabled until an item is checked. Leaving with Next stores the checked entries in
 * WorkedStickBaseInfo, while the clear checkbox writes straight to NeedDelete. Next always leads
 * to page 2 and Back to page 1.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using GALRALIX.PluginManager;

namespace GALRALIX.WizardImportStick
{
	public class EntriesPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.ComponentModel.IContainer components = null;
        private CheckedListBoxEx checkedlistboxOptions;
        private CheckBox checkBoxClear;
        private LinkLabel linkSelectAll;
        private LinkLabel linkUnselectAll;
		
        private delegate void AddItemHandler(GALRALIX.PluginManager.StickBaseInfo feature);
        private event AddItemHandler AddItem;
        /// <summary>Page code in ImportStickForm.</summary>
        public static int Id { get { return 7; } }

        public EntriesPage() : base()
		{
			InitializeComponent();
            // Runs after InitializeComponent because it sets texts on the controls created there,
            // replacing their placeholder texts with localized strings.
            UpdateResource();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		
		public override void OnNext(EventArgs args, ref int pageNext)
		{
			base.OnNext (args, ref pageNext);
			ArrayList list = new ArrayList();
			foreach(int iIndex in checkedlistboxOptions.CheckedIndices)
			{
				// Each item carries its StickBaseInfo in Tag, set by EntitiesPage_AddItem when the
				// item was added.
				GALRALIX.PluginManager.StickBaseInfo file = (GALRALIX.PluginManager.StickBaseInfo)checkedlistboxOptions.Items[iIndex].Tag;
				if(checkedlistboxOptions.Items[iIndex].Checked)
					list.Add(file);
                // The assignment sits inside the loop, so with no checked items
                // WorkedStickBaseInfo keeps the null set in OnEnterPage; with items checked at
                // indices 0 and 2 it ends as a two-element array.
                Common.WizardImportStickManager.WorkedStickBaseInfo = (GALRALIX.PluginManager.StickBaseInfo[])list.ToArray(typeof(GALRALIX.PluginManager.StickBaseInfo));
			}
			pageNext = 2;
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage (args, PrevPage);
			// The list is cleared before GetEntries so re-entering the page does not duplicate
			// items, and Next stays disabled until an item is checked.
			checkedlistboxOptions.Clear();
			checkedlistboxOptions.Focus();
			checkBoxClear.Checked = false;
			Wizard.EnableButton(WizardButtons.btnNext, false);
			GetEntries();
            Common.WizardImportStickManager.WorkedStickBaseInfo = null;
		}



		public override void OnBack(EventArgs args, ref int pageBack)
		{
			base.OnBack (args, ref pageBack);
			pageBack = 1;
		}

		private void GetEntries()
		{
            GALRALIX.PluginManager.StickBaseInfo[] feature = Common.WizardImportStickManager.StickBaseInfo;
			foreach(GALRALIX.PluginManager.StickBaseInfo name in feature)
			{
				// Invoke runs EntitiesPage_AddItem synchronously on the thread that owns the
				// page's handle.
				Invoke(new AddItemHandler(EntitiesPage_AddItem), new object[] {name});
			}
			// An empty entry array disables the bulk links and the clear option, since they would
			// act on nothing.
			if (feature.Length > 0) 
			{ 
				linkSelectAll.Enabled = true;
				linkUnselectAll.Enabled = true;
				checkBoxClear.Enabled = true;
			}
			else
			{
				checkBoxClear.Enabled = false;
				linkSelectAll.Enabled = false;
				linkUnselectAll.Enabled = false;				
			}
		
		}

		private void checkBoxClear_CheckedChanged(object sender, System.EventArgs e)
		{
            Common.WizardImportStickManager.NeedDelete = checkBoxClear.Checked;	
		}

		private void CheckedListBoxOptionsItemCheck(object sender, ItemCheckEventArgs e)
		{
			bool bEnable=false;

			// Checking enables Next; unchecking keeps it enabled only if CheckedIndices is still
			// non-empty, and any other new state disables it.
			if(e.NewValue == CheckState.Checked)
				bEnable = true;
			else if(e.NewValue == CheckState.Unchecked)
				bEnable = checkedlistboxOptions.CheckedIndices.Length > 0 ? true : false;

			Wizard.EnableButton(WizardButtons.btnNext, bEnable);
		}

		private void LinkSelectAllLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			int iCount = checkedlistboxOptions.Items.Length;
			for(int i=0;i<iCount;i++)
				checkedlistboxOptions.SetItemChecked(i, true);
			// Next is enabled only when there was at least one item to check.
			if(iCount != 0)
				Wizard.EnableButton(WizardButtons.btnNext, true);
		}

		private void LinkUnselectAllLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			int iCount = checkedlistboxOptions.Items.Length;
			for(int i=0;i<iCount;i++)
				checkedlistboxOptions.SetItemChecked(i, false);
			Wizard.EnableButton(WizardButtons.btnNext, false);
		}
		
		
		private void EntitiesPage_AddItem(GALRALIX.PluginManager.StickBaseInfo stickBase)
		{
			// The label is the file name of Path without directory or extension; for example, a
			// path ending in data.stk shows as data.
			CheckBox item = checkedlistboxOptions.Add(Path.GetFileNameWithoutExtension(stickBase.Path));
			item.Tag = stickBase;			
		}
        
		private void UpdateResource()
		{
            Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            Title = Common.ResourceManager.GetString("WizardImportStick.EntriesPage.Title");
            Subtitle = Common.ResourceManager.GetString("WizardImportStick.EntriesPage.Subtitle");
            checkBoxClear.Text = Common.ResourceManager.GetString("WizardImportStick.EntriesPage.CheckBoxClear");
            linkSelectAll.Text = Common.ResourceManager.GetString("WizardAcquisition.EntitiesPage.linkSelectAll.Text");
            linkUnselectAll.Text = Common.ResourceManager.GetString("WizardAcquisition.EntitiesPage.linkUnselectAll.Text");
		}

		#region Component Designer generated code		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.checkedlistboxOptions = new RennoVia.Controls.CheckedListBoxEx();
            this.checkBoxClear = new System.Windows.Forms.CheckBox();
            this.linkSelectAll = new System.Windows.Forms.LinkLabel();
            this.linkUnselectAll = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // checkedlistboxOptions
            // 
            this.checkedlistboxOptions.AutoScroll = true;
            this.checkedlistboxOptions.BackColor = System.Drawing.SystemColors.Window;
            this.checkedlistboxOptions.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.checkedlistboxOptions.Location = new System.Drawing.Point(16, 104);
            this.checkedlistboxOptions.Name = "checkedlistboxOptions";
            this.checkedlistboxOptions.Size = new System.Drawing.Size(456, 169);
            this.checkedlistboxOptions.TabIndex = 0;
            this.checkedlistboxOptions.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.CheckedListBoxOptionsItemCheck);
            // 
            // checkBoxClear
            // 
            this.checkBoxClear.Location = new System.Drawing.Point(16, 280);
            this.checkBoxClear.Name = "checkBoxClear";
            this.checkBoxClear.Size = new System.Drawing.Size(160, 32);
            this.checkBoxClear.TabIndex = 1;
            this.checkBoxClear.Enabled = false;
            this.checkBoxClear.Text = "EntriesPage.CheckBoxClear";
            this.checkBoxClear.CheckedChanged += new System.EventHandler(this.checkBoxClear_CheckedChanged);
            // 
            // linkSelectAll
            // 
            this.linkSelectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.linkSelectAll.Location = new System.Drawing.Point(288, 288);
            this.linkSelectAll.Name = "linkSelectAll";
            this.linkSelectAll.Size = new System.Drawing.Size(72, 23);
            this.linkSelectAll.TabIndex = 6;
            this.linkSelectAll.TabStop = true;
            this.linkSelectAll.Enabled = false;
            this.linkSelectAll.Text = "linkSelectAll.Text";
            this.linkSelectAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkSelectAllLinkClicked);
            // 
            // linkUnselectAll
            // 
            this.linkUnselectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.linkUnselectAll.Location = new System.Drawing.Point(368, 288);
            this.linkUnselectAll.Name = "linkUnselectAll";
            this.linkUnselectAll.Size = new System.Drawing.Size(80, 23);
            this.linkUnselectAll.TabIndex = 7;
            this.linkUnselectAll.TabStop = true;
            this.linkUnselectAll.Enabled = false;
            this.linkUnselectAll.Text = "linkUnselectAll.Text";
            this.linkUnselectAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkUnselectAllLinkClicked);
            // 
            // EntriesPage
            // 
            this.AddItem += new GALRALIX.WizardImportStick.EntriesPage.AddItemHandler(this.EntitiesPage_AddItem);
            this.Controls.Add(this.linkUnselectAll);
            this.Controls.Add(this.linkSelectAll);
            this.Controls.Add(this.checkBoxClear);
            this.Controls.Add(this.checkedlistboxOptions);
            this.Name = "EntriesPage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.checkedlistboxOptions, 0);
            this.Controls.SetChildIndex(this.checkBoxClear, 0);
            this.Controls.SetChildIndex(this.linkSelectAll, 0);
            this.Controls.SetChildIndex(this.linkUnselectAll, 0);
            this.ResumeLayout(false);

		}
		#endregion

    }
}

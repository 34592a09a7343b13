using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GALRALIX.PluginManager;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardCleanStick
{
	/// <summary>
	/// The bases stored on the attached stick; the checked ones are erased.
	/// </summary>
	public class EntriesPage : InteriorPage
	{
		private Label labelMain;
		private CheckedListBox checkedListBoxBases;
		private LinkLabel linkSelectAll;
		private LinkLabel linkUnselectAll;

		/// <summary>
		/// Bases in the order of the list items.
		/// </summary>
		private List<StickBaseInfo> bases_ = new List<StickBaseInfo>();

		public EntriesPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardCleanStick.EntriesPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardCleanStick.EntriesPage.Subtitle");
			labelMain.Text = Common.ResourceManager.GetString("WizardCleanStick.EntriesPage.labelMain.Text");
			linkSelectAll.Text = Common.ResourceManager.GetString("WizardImportStick.EntriesPage.linkSelectAll.Text");
			linkUnselectAll.Text = Common.ResourceManager.GetString("WizardImportStick.EntriesPage.linkUnselectAll.Text");
		}

		private void InitializeComponent()
		{
			this.labelMain = new Label();
			this.checkedListBoxBases = new CheckedListBox();
			this.linkSelectAll = new LinkLabel();
			this.linkUnselectAll = new LinkLabel();
			this.SuspendLayout();
			// 
			// labelMain
			// 
			this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.labelMain.Location = new System.Drawing.Point(71, 71);
			this.labelMain.Name = "labelMain";
			this.labelMain.Size = new System.Drawing.Size(347, 23);
			this.labelMain.TabIndex = 0;
			this.labelMain.Text = "WizardCleanStick.EntriesPage.labelMain.Text";
			// 
			// checkedListBoxBases
			// 
			this.checkedListBoxBases.CheckOnClick = true;
			this.checkedListBoxBases.Location = new System.Drawing.Point(74, 97);
			this.checkedListBoxBases.Name = "checkedListBoxBases";
			this.checkedListBoxBases.Size = new System.Drawing.Size(344, 154);
			this.checkedListBoxBases.TabIndex = 1;
			this.checkedListBoxBases.ItemCheck += new ItemCheckEventHandler(this.checkedListBoxBases_ItemCheck);
			// 
			// linkSelectAll
			// 
			this.linkSelectAll.Location = new System.Drawing.Point(260, 254);
			this.linkSelectAll.Name = "linkSelectAll";
			this.linkSelectAll.Size = new System.Drawing.Size(72, 23);
			this.linkSelectAll.TabIndex = 2;
			this.linkSelectAll.TabStop = true;
			this.linkSelectAll.Text = "Select All";
			this.linkSelectAll.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkSelectAll_LinkClicked);
			// 
			// linkUnselectAll
			// 
			this.linkUnselectAll.Location = new System.Drawing.Point(338, 254);
			this.linkUnselectAll.Name = "linkUnselectAll";
			this.linkUnselectAll.Size = new System.Drawing.Size(80, 23);
			this.linkUnselectAll.TabIndex = 3;
			this.linkUnselectAll.TabStop = true;
			this.linkUnselectAll.Text = "Unselect All";
			this.linkUnselectAll.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkUnselectAll_LinkClicked);
			// 
			// EntriesPage
			// 
			this.Controls.Add(this.linkUnselectAll);
			this.Controls.Add(this.linkSelectAll);
			this.Controls.Add(this.checkedListBoxBases);
			this.Controls.Add(this.labelMain);
			this.Name = "EntriesPage";
			this.VisibleWizardPage = true;
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			checkedListBoxBases.Items.Clear();
			bases_.Clear();
			foreach (StickBaseInfo info in Common.WizardImportStickManager.StickBaseInfo)
			{
				bases_.Add(info);
				checkedListBoxBases.Items.Add(Path.GetFileNameWithoutExtension(info.Path));
			}
			linkSelectAll.Enabled = bases_.Count > 0;
			linkUnselectAll.Enabled = bases_.Count > 0;
			Common.WizardImportStickManager.WorkedStickBaseInfo = null;
			Wizard.EnableButton(WizardButtons.Next, false);
			checkedListBoxBases.Focus();
		}

		public override void OnNext(EventArgs args, ref int pageNext)
		{
			base.OnNext(args, ref pageNext);
			List<StickBaseInfo> list = new List<StickBaseInfo>();
			foreach (int index in checkedListBoxBases.CheckedIndices)
			{
				list.Add(bases_[index]);
			}
			Common.WizardImportStickManager.WorkedStickBaseInfo = list.ToArray();
			Common.WizardImportStickManager.NeedAcquire = false;
			Common.WizardImportStickManager.NeedDelete = true;
		}

		private void checkedListBoxBases_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck comes before CheckedIndices changes.
			int count = checkedListBoxBases.CheckedIndices.Count + (e.NewValue == CheckState.Checked ? 1 : -1);
			Wizard.EnableButton(WizardButtons.Next, count > 0);
		}

		private void linkSelectAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			for (int i = 0; i < checkedListBoxBases.Items.Count; i++)
				checkedListBoxBases.SetItemChecked(i, true);
		}

		private void linkUnselectAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			for (int i = 0; i < checkedListBoxBases.Items.Count; i++)
				checkedListBoxBases.SetItemChecked(i, false);
		}
	}
}

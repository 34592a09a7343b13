using System;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Continue acquisition: whether to resume every partial acquisition of the device or only
	/// those checked in the workspace.
	/// </summary>
	public class SpecifySelectionPage : InteriorPage
	{
		public enum Selection
		{
			All,
			WorkspaceSelection
		}

		private Label labelMain;
		private RadioButton radioAll;
		private RadioButton radioWorkspace;

		public SpecifySelectionPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.SpecifySelectionPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.SpecifySelectionPage.Subtitle");
			labelMain.Text = Common.ResourceManager.GetString("WizardAcquisition.SpecifySelectionPage.labelMain.Text");
			radioAll.Text = Common.ResourceManager.GetString("WizardAcquisition.SpecifySelectionPage.radioAll.Text");
			radioWorkspace.Text = Common.ResourceManager.GetString("WizardAcquisition.SpecifySelectionPage.radioWorkspace.Text");
		}

		private void InitializeComponent()
		{
			this.labelMain = new Label();
			this.radioAll = new RadioButton();
			this.radioWorkspace = new RadioButton();
			this.SuspendLayout();
			// 
			// labelMain
			// 
			this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.labelMain.Location = new System.Drawing.Point(40, 88);
			this.labelMain.Name = "labelMain";
			this.labelMain.Size = new System.Drawing.Size(408, 24);
			this.labelMain.TabIndex = 0;
			this.labelMain.Text = "WizardAcquisition.SpecifySelectionPage.labelMain.Text";
			// 
			// radioAll
			// 
			this.radioAll.Checked = true;
			this.radioAll.Location = new System.Drawing.Point(56, 128);
			this.radioAll.Name = "radioAll";
			this.radioAll.Size = new System.Drawing.Size(392, 24);
			this.radioAll.TabIndex = 1;
			this.radioAll.TabStop = true;
			this.radioAll.Text = "WizardAcquisition.SpecifySelectionPage.radioAll.Text";
			// 
			// radioWorkspace
			// 
			this.radioWorkspace.Location = new System.Drawing.Point(56, 160);
			this.radioWorkspace.Name = "radioWorkspace";
			this.radioWorkspace.Size = new System.Drawing.Size(392, 24);
			this.radioWorkspace.TabIndex = 2;
			this.radioWorkspace.Text = "WizardAcquisition.SpecifySelectionPage.radioWorkspace.Text";
			// 
			// SpecifySelectionPage
			// 
			this.Controls.Add(this.radioWorkspace);
			this.Controls.Add(this.radioAll);
			this.Controls.Add(this.labelMain);
			this.Name = "SpecifySelectionPage";
			this.VisibleWizardPage = true;
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			radioAll.Checked = (Common.AcquisitionManager.ContinueAcquireSelection == Selection.All);
			radioWorkspace.Checked = !radioAll.Checked;
			Wizard.EnableButton(WizardButtons.Back, true);
			Wizard.EnableButton(WizardButtons.Next, true);
			base.OnEnterPage(args, PrevPage);
		}

		public override void OnLeavePage(EventArgs args)
		{
			Common.AcquisitionManager.ContinueAcquireSelection = radioWorkspace.Checked ? Selection.WorkspaceSelection : Selection.All;
			base.OnLeavePage(args);
		}
	}
}

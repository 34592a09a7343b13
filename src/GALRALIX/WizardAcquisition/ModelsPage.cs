using System;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Acquisition: the device model among those the chosen plug-in supports.
	/// </summary>
	public class ModelsPage : InteriorPage
	{
		private Label labelMain;
		private GALRALIX.Controls.RadioButtonsList radioButtonsListModels;

		/// <summary>
		/// Same order as the list captions.
		/// </summary>
		private string[] models_ = new string[0];

		private bool backPressed_;

		public ModelsPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.ModelsPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.ModelsPage.Subtitle");
			labelMain.Text = Common.ResourceManager.GetString("WizardAcquisition.ModelsPage.labelMain.Text");
		}

		private void InitializeComponent()
		{
			this.labelMain = new Label();
			this.radioButtonsListModels = new GALRALIX.Controls.RadioButtonsList();
			this.SuspendLayout();
			// 
			// labelMain
			// 
			this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelMain.Location = new System.Drawing.Point(10, 80);
			this.labelMain.Name = "labelMain";
			this.labelMain.Size = new System.Drawing.Size(224, 24);
			this.labelMain.TabIndex = 0;
			this.labelMain.Text = "WizardAcquisition.ModelsPage.labelMain.Text";
			this.labelMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// radioButtonsListModels
			// 
			this.radioButtonsListModels.AutoScrollList = true;
			this.radioButtonsListModels.BoldOnCheck = true;
			this.radioButtonsListModels.ColumnCount = 2;
			this.radioButtonsListModels.Location = new System.Drawing.Point(13, 107);
			this.radioButtonsListModels.Name = "radioButtonsListModels";
			this.radioButtonsListModels.RadioButtonBoldFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.radioButtonsListModels.RadioButtonDefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.radioButtonsListModels.RadioButtonDefaultSize = new System.Drawing.Size(200, 20);
			this.radioButtonsListModels.Size = new System.Drawing.Size(463, 193);
			this.radioButtonsListModels.Sorted = false;
			this.radioButtonsListModels.TabIndex = 1;
			// 
			// ModelsPage
			// 
			this.Controls.Add(this.radioButtonsListModels);
			this.Controls.Add(this.labelMain);
			this.Name = "ModelsPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelMain, 0);
			this.Controls.SetChildIndex(this.radioButtonsListModels, 0);
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			backPressed_ = false;
			radioButtonsListModels.Clear();

			models_ = Common.AcquisitionManager.CurrentSession.Plugin.Models;
			foreach (string model in models_)
			{
				radioButtonsListModels.Captions.Add(model);
			}
			radioButtonsListModels.RefreshList();
			if (models_.Length > 0)
			{
				radioButtonsListModels.CheckedIndex = 0;
			}

			Wizard.EnableButton(WizardButtons.Back, true);
			Wizard.EnableButton(WizardButtons.Next, models_.Length > 0);
			radioButtonsListModels.Focus();
			base.OnEnterPage(args, PrevPage);
		}

		public override void OnBack(EventArgs args, ref int pageBack)
		{
			backPressed_ = true;
			base.OnBack(args, ref pageBack);
		}

		public override void OnLeavePage(EventArgs args)
		{
			if (!backPressed_ && radioButtonsListModels.CheckedIndex != -1)
			{
				Common.AcquisitionManager.CurrentSession.Plugin.SelectModel(radioButtonsListModels.CheckedIndex);
			}
			base.OnLeavePage(args);
		}
	}
}

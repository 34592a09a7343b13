using System;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardImportStick
{
	/// <summary>
	/// Where to import from: the attached stick (on to the entries page) or a stick file (on to
	/// the source page).
	/// </summary>
	public class TypePage : InteriorPage
	{
		private Label labelMain;
		private RadioButton radioDevice;
		private RadioButton radioFile;

		/// <summary>Page code in ImportStickForm.</summary>
		public static int Id { get { return 1; } }

		public TypePage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardImportStick.TypePage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardImportStick.TypePage.Subtitle");
			labelMain.Text = Common.ResourceManager.GetString("WizardImportStick.TypePage.labelMain.Text");
			radioDevice.Text = Common.ResourceManager.GetString("WizardImportStick.TypePage.radioDevice.Text");
			radioFile.Text = Common.ResourceManager.GetString("WizardImportStick.TypePage.radioFile.Text");
		}

		private void InitializeComponent()
		{
			this.labelMain = new Label();
			this.radioDevice = new RadioButton();
			this.radioFile = new RadioButton();
			this.SuspendLayout();
			// 
			// labelMain
			// 
			this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.labelMain.Location = new System.Drawing.Point(40, 88);
			this.labelMain.Name = "labelMain";
			this.labelMain.Size = new System.Drawing.Size(408, 24);
			this.labelMain.TabIndex = 0;
			this.labelMain.Text = "WizardImportStick.TypePage.labelMain.Text";
			// 
			// radioDevice
			// 
			this.radioDevice.Checked = true;
			this.radioDevice.Location = new System.Drawing.Point(56, 128);
			this.radioDevice.Name = "radioDevice";
			this.radioDevice.Size = new System.Drawing.Size(392, 24);
			this.radioDevice.TabIndex = 1;
			this.radioDevice.TabStop = true;
			this.radioDevice.Text = "WizardImportStick.TypePage.radioDevice.Text";
			// 
			// radioFile
			// 
			this.radioFile.Location = new System.Drawing.Point(56, 160);
			this.radioFile.Name = "radioFile";
			this.radioFile.Size = new System.Drawing.Size(392, 24);
			this.radioFile.TabIndex = 2;
			this.radioFile.Text = "WizardImportStick.TypePage.radioFile.Text";
			// 
			// TypePage
			// 
			this.Controls.Add(this.radioFile);
			this.Controls.Add(this.radioDevice);
			this.Controls.Add(this.labelMain);
			this.Name = "TypePage";
			this.VisibleWizardPage = true;
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			radioDevice.Checked = (Common.WizardImportStickManager.ImportType == ImportStickType.Device);
			radioFile.Checked = !radioDevice.Checked;
			Wizard.EnableButton(WizardButtons.Back, true);
			Wizard.EnableButton(WizardButtons.Next, true);
			base.OnEnterPage(args, PrevPage);
		}

		public override void OnNext(EventArgs args, ref int pageNext)
		{
			base.OnNext(args, ref pageNext);
			if (radioFile.Checked)
			{
				Common.WizardImportStickManager.ImportType = ImportStickType.File;
				pageNext = SourcePage.Id;
			}
			else
			{
				Common.WizardImportStickManager.ImportType = ImportStickType.Device;
				Common.WizardImportStickManager.NeedAcquire = true;
				pageNext = EntriesPage.Id;
			}
		}

		public override void OnBack(EventArgs args, ref int pageBack)
		{
			base.OnBack(args, ref pageBack);
			pageBack = StartPage.Id;
		}
	}
}

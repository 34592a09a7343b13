using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GALRALIX.PluginManager;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Acquisition: the device manufacturer, one entry per loaded acquisition plug-in. Leaving the
	/// page forward opens the acquisition session on the chosen plug-in.
	/// </summary>
	public class ManufacturerPage : InteriorPage
	{
		private Label labelMain;
		private GALRALIX.Controls.RadioButtonsList radioButtonsListManufacturers;

		/// <summary>
		/// Plug-ins in the order of the list captions.
		/// </summary>
		private List<PluginInfo> plugins_ = new List<PluginInfo>();

		private bool backPressed_;

		public ManufacturerPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.ManufacturerPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.ManufacturerPage.Subtitle");
			labelMain.Text = Common.ResourceManager.GetString("WizardAcquisition.ManufacturerPage.labelMain.Text");
		}

		private void InitializeComponent()
		{
			this.labelMain = new Label();
			this.radioButtonsListManufacturers = new GALRALIX.Controls.RadioButtonsList();
			this.SuspendLayout();
			// 
			// labelMain
			// 
			this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelMain.Location = new System.Drawing.Point(10, 80);
			this.labelMain.Name = "labelMain";
			this.labelMain.Size = new System.Drawing.Size(224, 24);
			this.labelMain.TabIndex = 0;
			this.labelMain.Text = "WizardAcquisition.ManufacturerPage.labelMain.Text";
			this.labelMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// radioButtonsListManufacturers
			// 
			this.radioButtonsListManufacturers.AutoScrollList = true;
			this.radioButtonsListManufacturers.BoldOnCheck = true;
			this.radioButtonsListManufacturers.ColumnCount = 2;
			this.radioButtonsListManufacturers.Location = new System.Drawing.Point(13, 107);
			this.radioButtonsListManufacturers.Name = "radioButtonsListManufacturers";
			this.radioButtonsListManufacturers.RadioButtonBoldFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.radioButtonsListManufacturers.RadioButtonDefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.radioButtonsListManufacturers.RadioButtonDefaultSize = new System.Drawing.Size(200, 20);
			this.radioButtonsListManufacturers.Size = new System.Drawing.Size(463, 193);
			this.radioButtonsListManufacturers.Sorted = false;
			this.radioButtonsListManufacturers.TabIndex = 1;
			// 
			// ManufacturerPage
			// 
			this.Controls.Add(this.radioButtonsListManufacturers);
			this.Controls.Add(this.labelMain);
			this.Name = "ManufacturerPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelMain, 0);
			this.Controls.SetChildIndex(this.radioButtonsListManufacturers, 0);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Lists the plug-ins by vendor; a vendor with several plug-ins gets one entry each, with
		/// the plug-in name beside it.
		/// </summary>
		private void GetManufacturers()
		{
			radioButtonsListManufacturers.Clear();
			plugins_.Clear();

			PluginInfo[] plugins = Common.Loader.AcquisitionPlugins;
			plugins_.AddRange(plugins);
			plugins_.Sort(delegate(PluginInfo p1, PluginInfo p2) { return string.Compare(p1.Vendor, p2.Vendor, StringComparison.CurrentCultureIgnoreCase); });

			Dictionary<string, int> vendors = new Dictionary<string, int>();
			foreach (PluginInfo info in plugins_)
			{
				int count;
				vendors.TryGetValue(info.Vendor, out count);
				vendors[info.Vendor] = count + 1;
			}

			foreach (PluginInfo info in plugins_)
			{
				string caption = (vendors[info.Vendor] > 1) ? info.Vendor + " (" + info.Name + ")" : info.Vendor;
				radioButtonsListManufacturers.Captions.Add(caption);
			}

			radioButtonsListManufacturers.RefreshList();
			if (plugins_.Count > 0)
			{
				radioButtonsListManufacturers.CheckedIndex = 0;
			}
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			backPressed_ = false;
			GetManufacturers();
			Wizard.EnableButton(WizardButtons.Back, true);
			Wizard.EnableButton(WizardButtons.Next, plugins_.Count > 0);
			radioButtonsListManufacturers.Focus();
			base.OnEnterPage(args, PrevPage);
		}

		public override void OnBack(EventArgs args, ref int pageBack)
		{
			backPressed_ = true;
			base.OnBack(args, ref pageBack);
		}

		/// <summary>
		/// A session left from an earlier visit is closed before the new one is opened.
		/// </summary>
		public override void OnLeavePage(EventArgs args)
		{
			int index = radioButtonsListManufacturers.CheckedIndex;
			if (!backPressed_ && index >= 0 && index < plugins_.Count)
			{
				PluginInfo info = plugins_[index];
				Common.AcquisitionManager.DoneSession();
				Common.AcquisitionManager.InitAcquireSession(info);
				Common.AcquisitionManager.CurrentSession.SummaryInfo.Manufacturer = info.Vendor;
			}
			base.OnLeavePage(args);
		}
	}
}

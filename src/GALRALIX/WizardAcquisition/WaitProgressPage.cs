/*
 * A wizard page that pauses the acquisition between steps. On entry it decides, from the state of
 * the pause checkbox, whether to stay on the page or advance at once. On Next it records whether
 * the page was needed, picks the next page from the acquisition type, and signals the parent
 * WizardForm's Resume object. UpdatePage sets the checkbox and the label texts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;
using System.Diagnostics;


namespace GALRALIX.WizardAcquisition
{
	public partial class WaitProgressPage : InteriorPage
	{

		private System.Windows.Forms.Label labelDefault;
		private System.Windows.Forms.Label labelCheckboxDesc;
		private System.Windows.Forms.CheckBox checkPauseBetweenSteps;
		/// <summary>
		/// Starts as true and is recomputed on every Next.
		/// </summary>
		public bool needToShow = true;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays false until the page is first entered with the checkbox enabled or checked. While
		/// it is false, that first entry always stays on the page.
		/// </summary>
		private bool waitInited;

		public WaitProgressPage()
		{
			InitializeComponent();

			// The placeholder texts set by the designer are replaced here with localized resource
			// strings.
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);

			Title = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.Subtitle");

			labelDefault.Text = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.labelDefault.Text");
			labelCheckboxDesc.Text = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.labelCheckboxDesc.Text");
			checkPauseBetweenSteps.Text = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.checkPauseBetweenSteps.Text");

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Wizard overrides

		public override void OnEnterPage(EventArgs e, int PrevPage)
		{
			Trace.WriteLine("<WaitProgressPage::OnEnterPage>");

			Wizard.EnableButton(WizardButtons.NEXT, true);
			Wizard.EnableButton(WizardButtons.BACK, false);
			Wizard.EnableButton(WizardButtons.CANCEL, true);

			// An unchecked and disabled checkbox advances immediately on every entry. Otherwise,
			// the first entry only marks the page as initialized and stays. Later entries advance
			// when the box is unchecked and stay when it is checked.
			if(!(checkPauseBetweenSteps.Checked) && !(checkPauseBetweenSteps.Enabled))
			{
				Wizard.NextClick();
			}
			else if(!waitInited)
			{
				waitInited = true;
			}
			else if(!(checkPauseBetweenSteps.Checked) && waitInited)
			{
				Wizard.NextClick();
			}

			Trace.WriteLine("</WaitProgressPage::OnEnterPage>");
		}

		public override void OnNext(EventArgs args, ref int pageNext)
		{
			Trace.WriteLine("<WaitProgressPage::OnNext>");
			// For example, if the first visit had the checkbox enabled, waitInited became true on
			// entry, so an unchecked box gives false here. It stays true if the page was
			// auto-skipped before it was ever initialized.
			needToShow = checkPauseBetweenSteps.Checked || !waitInited;

			// For any other acquisition type, pageNext keeps the value passed in.
			switch (Common.AcquisitionManager.AcquisitionType)
			{
				case AcquisitionTypes.Acquisition:
				case AcquisitionTypes.QuickAcquisition:
					pageNext = 32793;
					break;
				case AcquisitionTypes.ContinueAcquire: 
					pageNext = 32789;
					break;
			}			
			
			(this.Wizard.Parent as WizardForm).Resume.Set();
			Trace.WriteLine("</WaitProgressPage::OnNext>");

		}

		/// <summary>
		/// Its signature matches UpdatePage, so an instance can wrap that method.
		/// </summary>
		public delegate void dlUpdatePage(bool valueWait, bool enableWait, string textDefault, string textDetails);

		/// <summary>
		/// A null text leaves its label unchanged. Setting both the value and the enabled flag to
		/// false makes later entries advance automatically.
		/// </summary>
		public void UpdatePage(bool valueWait, bool enableWait, string textDefault, string textDetails)
		{
			this.checkPauseBetweenSteps.Checked = valueWait;
			this.checkPauseBetweenSteps.Enabled = enableWait;
			if(textDefault != null)
			{
				this.labelDefault.Text = textDefault;
			}
			if(textDetails != null)
			{
				this.labelCheckboxDesc.Text = textDetails;
			}
		}
		#endregion
	}
}

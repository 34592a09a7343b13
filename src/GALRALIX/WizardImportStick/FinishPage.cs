/*
 * Ends the stick-import wizard by showing localized completion text, or redirects to the
 * acquisition result page when the parent form has collected messages.
 */
using System;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardImportStick
{
	public partial class FinishPage : CompletionPage
	{
		/// <summary>Page code in ImportStickForm.</summary>
		public static int Id { get { return 5; } }

		public FinishPage()
		{
			InitializeComponent();
			// Replaces the designer's placeholder label texts and must follow InitializeComponent,
			// which creates the labels.
			UpdateResource();
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			this.Wizard.EnableButton(WizardButtons.Next, false);
			// With one or more messages the wizard jumps straight to the result page, so this page
			// stays visible only when the list is empty.
			if((this.Wizard.Parent as ImportStickForm).Messages.Count > 0)
				this.Wizard.ChangeWizardPage(ImportStickForm.AcqResultPageId);
		}

		private void UpdateResource()
		{
			this.WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
			this.CongratulationLabel.Text = Common.ResourceManager.GetString("WizardImportStick.FinishPage.CongratulationLabel.Text");
			this.TextLabel.Text = Common.ResourceManager.GetString("WizardImportStick.FinishPage.TextLabel.Text");
		}
	}
}

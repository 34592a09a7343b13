namespace GALRALIX.WizardCleanStick
{
	/// <summary>
	/// Deletes the chosen bases from the stick (the stick import's process page, ending on this
	/// wizard's pages).
	/// </summary>
	public class ProcessPage : GALRALIX.WizardImportStick.ProcessPage
	{
		public ProcessPage()
		{
			Title = Common.ResourceManager.GetString("WizardCleanStick.ProcessPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardCleanStick.ProcessPage.Subtitle");
		}

		protected override int FinishPageCode { get { return CleanStickForm.FinishPagetId; } }
		protected override int FailedPageCode { get { return CleanStickForm.FailedPagetId; } }
	}
}

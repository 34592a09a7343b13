namespace GALRALIX.WizardCleanStick
{
	/// <summary>
	/// Why cleaning failed (the stick import's failed page).
	/// </summary>
	public class FailedPage : GALRALIX.WizardImportStick.FailedPage
	{
		public FailedPage()
		{
			Title = Common.ResourceManager.GetString("WizardCleanStick.FailedPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardCleanStick.FailedPage.Subtitle");
		}
	}
}

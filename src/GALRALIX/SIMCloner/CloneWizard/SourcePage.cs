namespace GALRALIX.SIMCloner.CloneWizard
{
	/// <summary>
	/// The card to copy from.
	/// </summary>
	public class SourcePage : CardPage
	{
		public SourcePage()
			: base("SimClonerWizard.SourcePage")
		{
		}

		protected override string CardPath
		{
			get { return Common.SimCloningManager.SourcePath; }
			set { Common.SimCloningManager.SourcePath = value; }
		}
	}
}

namespace GALRALIX.SIMCloner.CloneWizard
{
	/// <summary>
	/// The card to copy to.
	/// </summary>
	public class TargetPage : CardPage
	{
		public TargetPage()
			: base("SimClonerWizard.TargetPage")
		{
		}

		protected override string CardPath
		{
			get { return Common.SimCloningManager.TargetPath; }
			set { Common.SimCloningManager.TargetPath = value; }
		}
	}
}

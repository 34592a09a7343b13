using System.Windows.Forms;

namespace RennoVia.Controls.WizardControl
{
	/// <summary>
	/// The area of a <see cref="WizardControl"/> that holds its pages.
	/// </summary>
	public class WizardPageControl : Panel
	{
		private readonly WizardPageCollection wizardPages = new WizardPageCollection();

		public WizardPageCollection WizardPages
		{
			get { return this.wizardPages; }
		}
	}
}

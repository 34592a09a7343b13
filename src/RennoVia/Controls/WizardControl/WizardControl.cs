using System.Windows.Forms;

namespace RennoVia.Controls.WizardControl
{
	/// <summary>
	/// The host a <see cref="WizardPage"/> of this namespace refers to: its page area and the index
	/// of the page shown. No job opens this wizard, so it holds only what the page reads and sets.
	/// </summary>
	public class WizardControl : UserControl
	{
		private readonly WizardPageControl wizardPageControl = new WizardPageControl();

		public WizardPageControl WizardPageControl
		{
			get { return this.wizardPageControl; }
		}

		public int SelectedIndex { get; set; }
	}
}

using System;
using System.Windows.Forms;

namespace GALRALIX.WizardWelcome
{
	/// <summary>
	/// Shows the welcome wizard after the program has started.
	/// </summary>
	public class WizardWelcomeManager
	{
		/// <summary>
		/// Shows the welcome wizard over <paramref name="parentForm"/>; OK means the user chose to
		/// start an acquisition.
		/// </summary>
		public DialogResult StartWelcomeWizard(Form parentForm)
		{
			using (WelcomeWizardForm form = new WelcomeWizardForm())
			{
				form.StartPosition = FormStartPosition.CenterParent;
				return form.ShowDialog(parentForm);
			}
		}
	}
}

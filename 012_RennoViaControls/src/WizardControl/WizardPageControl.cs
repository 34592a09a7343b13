using System.Windows.Forms;

namespace RennoVia.Controls.WizardControl
{
	/// <summary>
	/// The area of an index-based <see cref="WizardControl"/> that holds its pages; only the
	/// selected page is visible.
	/// </summary>
	public class WizardPageControl : Panel
	{
		private readonly WizardPageCollection wizardPages = new WizardPageCollection();

		public WizardPageCollection WizardPages
		{
			get { return this.wizardPages; }
		}

		/// <summary>
		/// Shows the page at an index and hides the others.
		/// </summary>
		public void ShowPage(int index)
		{
			for (int i = 0; i < this.wizardPages.Count; i++)
			{
				WizardPage page = this.wizardPages[i];
				if (page.Parent != this)
				{
					page.Dock = DockStyle.Fill;
					this.Controls.Add(page);
				}
				page.Visible = i == index;
			}
		}
	}
}

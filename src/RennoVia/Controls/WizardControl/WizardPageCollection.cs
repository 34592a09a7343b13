using System.Collections;

namespace RennoVia.Controls.WizardControl
{
	/// <summary>
	/// The pages of a <see cref="WizardControl"/>, in showing order.
	/// </summary>
	public class WizardPageCollection : CollectionBase
	{
		public int IndexOf(WizardPage page)
		{
			return this.List.IndexOf(page);
		}
	}
}

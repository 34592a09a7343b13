using System.Collections;

namespace RennoVia.Controls.WizardControl
{
	/// <summary>
	/// The pages of an index-based <see cref="WizardControl"/>, in showing order.
	/// </summary>
	public class WizardPageCollection : CollectionBase
	{
		public WizardPage this[int index]
		{
			get { return (WizardPage)this.List[index]; }
		}

		public int Add(WizardPage page)
		{
			return this.List.Add(page);
		}

		public void Remove(WizardPage page)
		{
			this.List.Remove(page);
		}

		public bool Contains(WizardPage page)
		{
			return this.List.Contains(page);
		}

		public int IndexOf(WizardPage page)
		{
			return this.List.IndexOf(page);
		}
	}
}

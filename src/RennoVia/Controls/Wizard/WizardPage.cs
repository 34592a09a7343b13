using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard
{
	/// <summary>
	/// Base of every wizard page. The page is shown by its <see cref="WizardControl"/>, which calls
	/// the navigation methods below; a page overrides them to fill itself, check input and choose
	/// where Next and Back lead.
	/// </summary>
	public class WizardPage : UserControl, IWizardPage
	{
		private WizardControl wizard;
		private int nextPage = -1;
		private int backPage = -1;
		private bool visibleWizardPage = true;

		public WizardPage()
		{
			this.BackColor = SystemColors.Control;
			this.Size = new Size(WizardControl.PageWidth, WizardControl.PageHeight);
		}

		/// <summary>
		/// The wizard that holds the page; set by <see cref="WizardControl.AddPage"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WizardControl Wizard
		{
			get { return this.wizard; }
			set { this.wizard = value; }
		}

		/// <summary>
		/// Code of the page Next leads to; -1 means the page added after this one.
		/// </summary>
		[DefaultValue(-1)]
		public int NextPage
		{
			get { return this.nextPage; }
			set { this.nextPage = value; }
		}

		/// <summary>
		/// Code of the page Back leads to; -1 means the page added before this one.
		/// </summary>
		[DefaultValue(-1)]
		public int BackPage
		{
			get { return this.backPage; }
			set { this.backPage = value; }
		}

		/// <summary>
		/// Whether the wizard shows the page when it is selected.
		/// </summary>
		[DefaultValue(true)]
		public bool VisibleWizardPage
		{
			get { return this.visibleWizardPage; }
			set { this.visibleWizardPage = value; }
		}

		/// <summary>
		/// Background colour of the page.
		/// </summary>
		public Color Color
		{
			get { return this.BackColor; }
			set { this.BackColor = value; }
		}

		/// <summary>
		/// Called after the page has been shown. <paramref name="PrevPage"/> is the code of the page
		/// that was shown before, or -1.
		/// </summary>
		public virtual void OnEnterPage(EventArgs args, int PrevPage)
		{
		}

		/// <summary>
		/// Called before another page is shown instead of this one.
		/// </summary>
		public virtual void OnLeavePage(EventArgs args)
		{
		}

		/// <summary>
		/// Called when Next is pressed. The wizard passes the code of the page added after this one;
		/// a <see cref="NextPage"/> of 0 or more replaces it. An override may set another code, or -2
		/// to stay on this page.
		/// </summary>
		public virtual void OnNext(EventArgs args, ref int pageNext)
		{
			if (this.nextPage >= 0)
				pageNext = this.nextPage;
		}

		/// <summary>
		/// Called when Back is pressed; works like <see cref="OnNext"/> with <see cref="BackPage"/>.
		/// </summary>
		public virtual void OnBack(EventArgs args, ref int pageBack)
		{
			if (this.backPage >= 0)
				pageBack = this.backPage;
		}

		/// <summary>
		/// Called when Cancel is pressed, before the wizard raises its Cancel event.
		/// </summary>
		public virtual void OnCancel(EventArgs args)
		{
		}
	}
}

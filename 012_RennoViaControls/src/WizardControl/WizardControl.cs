using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.WizardControl
{
	/// <summary>
	/// An index-based wizard for <see cref="WizardPage"/>s of this namespace: pages are shown in
	/// list order; Back, Next and Cancel follow the selected page's button states and ask the page
	/// (OnButtonNext, OnButtonBack) which index comes next.
	/// </summary>
	public class WizardControl : UserControl
	{
		private readonly WizardPageControl wizardPageControl;
		private readonly Label labelCaption;
		private readonly Label labelSubTitle;
		private readonly Button buttonBack;
		private readonly Button buttonNext;
		private readonly Button buttonCancel;
		private int selectedIndex = -1;

		public event EventHandler SelectedIndexChanged;
		public event EventHandler Cancel;
		public event EventHandler Finish;

		public WizardControl()
		{
			this.labelCaption = new Label();
			this.labelCaption.Font = new Font(this.Font, FontStyle.Bold);
			this.labelCaption.Location = new Point(8, 8);
			this.labelCaption.Size = new Size(472, 18);
			this.labelSubTitle = new Label();
			this.labelSubTitle.Location = new Point(24, 28);
			this.labelSubTitle.Size = new Size(456, 28);
			this.wizardPageControl = new WizardPageControl();
			this.wizardPageControl.Location = new Point(0, 60);
			this.wizardPageControl.Size = new Size(488, 286);
			this.buttonBack = NewButton("< Back", 232);
			this.buttonNext = NewButton("Next >", 312);
			this.buttonCancel = NewButton("Cancel", 408);
			this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
			this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			this.Controls.AddRange(new Control[] { this.labelCaption, this.labelSubTitle, this.wizardPageControl, this.buttonBack, this.buttonNext, this.buttonCancel });
			this.Size = new Size(488, 384);
		}

		private static Button NewButton(string text, int x)
		{
			Button button = new Button();
			button.Text = text;
			button.Location = new Point(x, 354);
			button.Size = new Size(75, 23);
			return button;
		}

		[Browsable(false)]
		public WizardPageControl WizardPageControl
		{
			get { return this.wizardPageControl; }
		}

		/// <summary>
		/// Adds a page at the end and makes this wizard its parent.
		/// </summary>
		public void AddPage(WizardPage page)
		{
			page.ParentWizard = this;
			this.wizardPageControl.WizardPages.Add(page);
			page.NextStateChanged += new WizardPage.ChangeButtonStateDelegate(this.page_NextStateChanged);
			page.BackStateChanged += new WizardPage.ChangeButtonStateDelegate(this.page_BackStateChanged);
			page.CancelStateChanged += new WizardPage.ChangeButtonStateDelegate(this.page_CancelStateChanged);
			page.SubTitleChanged += new EventHandler(this.page_CaptionChanged);
			page.CaptionTitleChanged += new EventHandler(this.page_CaptionChanged);
		}

		/// <summary>
		/// Index of the page shown. Setting it shows that page and enters it; an index past the last
		/// page finishes the wizard, a negative one is ignored.
		/// </summary>
		[DefaultValue(-1)]
		public int SelectedIndex
		{
			get { return this.selectedIndex; }
			set
			{
				WizardPageCollection pages = this.wizardPageControl.WizardPages;
				if (value >= pages.Count)
				{
					if (this.Finish != null)
						this.Finish(this, EventArgs.Empty);
					return;
				}
				if (value < 0 || value == this.selectedIndex)
					return;
				if (this.selectedIndex >= 0 && this.selectedIndex < pages.Count)
					pages[this.selectedIndex].OnPageLeave(pages);
				this.selectedIndex = value;
				this.wizardPageControl.ShowPage(value);
				WizardPage page = pages[value];
				this.ShowPageState(page);
				if (this.SelectedIndexChanged != null)
					this.SelectedIndexChanged(this, EventArgs.Empty);
				page.OnPageEnter(pages);
			}
		}

		private WizardPage SelectedWizardPage
		{
			get
			{
				WizardPageCollection pages = this.wizardPageControl.WizardPages;
				return this.selectedIndex >= 0 && this.selectedIndex < pages.Count ? pages[this.selectedIndex] : null;
			}
		}

		private void ShowPageState(WizardPage page)
		{
			this.page_NextStateChanged(page.NextTitle, page.NextEnabled, page.NextVisible);
			this.page_BackStateChanged(page.BackTitle, page.BackEnabled && this.selectedIndex > 0, page.BackVisible);
			this.page_CancelStateChanged(page.CancelTitle, page.CancelEnabled, page.CancelVisible);
			this.labelCaption.Text = page.CaptionTitle;
			this.labelSubTitle.Text = page.SubTitle;
		}

		private static void SetButton(Button button, string title, bool enabled, bool visible)
		{
			button.Text = title;
			button.Enabled = enabled;
			button.Visible = visible;
		}

		private void page_NextStateChanged(string title, bool state, bool visible)
		{
			SetButton(this.buttonNext, title, state, visible);
		}

		private void page_BackStateChanged(string title, bool state, bool visible)
		{
			SetButton(this.buttonBack, title, state, visible);
		}

		private void page_CancelStateChanged(string title, bool state, bool visible)
		{
			SetButton(this.buttonCancel, title, state, visible);
		}

		private void page_CaptionChanged(object sender, EventArgs e)
		{
			if (sender == this.SelectedWizardPage)
				this.ShowPageState((WizardPage)sender);
		}

		private void buttonNext_Click(object sender, EventArgs e)
		{
			WizardPage page = this.SelectedWizardPage;
			if (page == null)
				return;
			CancelEventArgs args = new CancelEventArgs();
			int next = page.OnButtonNext(args);
			if (!args.Cancel)
				this.SelectedIndex = next;
		}

		private void buttonBack_Click(object sender, EventArgs e)
		{
			WizardPage page = this.SelectedWizardPage;
			if (page == null)
				return;
			CancelEventArgs args = new CancelEventArgs();
			int back = page.OnButtonBack(args);
			if (!args.Cancel)
				this.SelectedIndex = back;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			WizardPage page = this.SelectedWizardPage;
			CancelEventArgs args = new CancelEventArgs();
			if (page != null)
				page.OnButtonCancel(args);
			if (!args.Cancel && this.Cancel != null)
				this.Cancel(this, EventArgs.Empty);
		}
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard
{
	/// <summary>
	/// Shows one page at a time above a row of Back, Next, Finish and Cancel buttons. Pages are
	/// added with a code; Next and Back move between them as the pages decide (see
	/// <see cref="WizardPage.OnNext"/>). The control must be a direct child of its form: pages reach
	/// the form through <c>Wizard.Parent</c>.
	/// </summary>
	public class WizardControl : UserControl
	{
		public const int PageWidth = 490;
		public const int PageHeight = 312;
		private const int ButtonBandHeight = 49;

		private readonly List<int> codes = new List<int>();
		private readonly List<WizardPage> pages = new List<WizardPage>();

		private Panel panelPages;
		private Label labelSeparator;
		private Button buttonBack;
		private Button buttonNext;
		private Button buttonFinish;
		private Button buttonCancel;

		private int selectedPage = 0;
		private int welcomePage = -1;
		private int finishPage = -1;
		private WizardPage currentPage;

		private readonly string defaultBackText = "< Back";
		private readonly string defaultNextText = "Next >";
		private readonly string defaultFinishText = "Finish";
		private readonly string defaultCancelText = "Cancel";

		/// <summary>
		/// Raised when Cancel is pressed (after the page's OnCancel). The form decides whether to close.
		/// </summary>
		public event EventHandler Cancel;

		/// <summary>
		/// Raised when Finish is pressed, or Next on the finish page.
		/// </summary>
		public event EventHandler Finish;

		public WizardControl()
		{
			this.panelPages = new Panel();
			this.labelSeparator = new Label();
			this.buttonBack = new Button();
			this.buttonNext = new Button();
			this.buttonFinish = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.panelPages.Name = "panelPages";
			this.panelPages.Location = new Point(0, 0);
			this.panelPages.Size = new Size(PageWidth, PageHeight);
			this.panelPages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			this.labelSeparator.Name = "labelSeparator";
			this.labelSeparator.BorderStyle = BorderStyle.Fixed3D;
			this.labelSeparator.Location = new Point(0, PageHeight);
			this.labelSeparator.Size = new Size(PageWidth, 2);
			this.labelSeparator.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			InitButton(this.buttonBack, "buttonBack", this.defaultBackText, 154, 0);
			InitButton(this.buttonNext, "buttonNext", this.defaultNextText, 234, 1);
			InitButton(this.buttonFinish, "buttonFinish", this.defaultFinishText, 322, 2);
			InitButton(this.buttonCancel, "buttonCancel", this.defaultCancelText, 410, 3);
			this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
			this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
			this.buttonFinish.Click += new EventHandler(this.buttonFinish_Click);
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);

			this.Controls.Add(this.panelPages);
			this.Controls.Add(this.labelSeparator);
			this.Controls.Add(this.buttonBack);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.buttonFinish);
			this.Controls.Add(this.buttonCancel);
			this.Name = "WizardControl";
			this.Size = new Size(PageWidth, PageHeight + ButtonBandHeight);
			this.ResumeLayout(false);
			this.UpdateButtons();
		}

		private void InitButton(Button button, string name, string text, int x, int tabIndex)
		{
			button.Name = name;
			button.Text = text;
			button.FlatStyle = FlatStyle.System;
			button.Size = new Size(75, 23);
			button.Location = new Point(x, PageHeight + 14);
			button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			button.TabIndex = tabIndex;
		}

		#region Properties
		/// <summary>
		/// Code of the page shown now (or to be shown by <see cref="Activate"/>).
		/// </summary>
		[DefaultValue(0)]
		public int SelectedPage
		{
			get { return this.selectedPage; }
			set
			{
				if (this.currentPage != null && this.codes.Contains(value) && value != this.selectedPage)
					this.ChangeWizardPage(value);
				else
					this.selectedPage = value;
			}
		}

		/// <summary>
		/// Code of the first page, where Back is off; -1 for none.
		/// </summary>
		[DefaultValue(-1)]
		public int WelcomePage
		{
			get { return this.welcomePage; }
			set
			{
				this.welcomePage = value;
				this.UpdateButtons();
			}
		}

		/// <summary>
		/// Code of the last page, where Finish is on and Next finishes; -1 for none.
		/// </summary>
		[DefaultValue(-1)]
		public int FinishPage
		{
			get { return this.finishPage; }
			set
			{
				this.finishPage = value;
				this.UpdateButtons();
			}
		}

		/// <summary>
		/// The pages in the order they were added.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<WizardPage> Pages
		{
			get { return this.pages.AsReadOnly(); }
		}
		#endregion

		#region Pages
		/// <summary>
		/// Adds a page under a code. The page stays hidden until it is selected.
		/// </summary>
		public void AddPage(int code, IWizardPage page)
		{
			WizardPage wizardPage = (WizardPage)page;
			int index = this.codes.IndexOf(code);
			if (index >= 0)
			{
				this.panelPages.Controls.Remove(this.pages[index]);
				this.codes.RemoveAt(index);
				this.pages.RemoveAt(index);
			}
			this.codes.Add(code);
			this.pages.Add(wizardPage);
			wizardPage.Wizard = this;
			wizardPage.Visible = false;
			wizardPage.Location = new Point(0, 0);
			wizardPage.Dock = DockStyle.Fill;
			this.panelPages.Controls.Add(wizardPage);
		}

		/// <summary>
		/// Removes every page; the next <see cref="Activate"/> starts again.
		/// </summary>
		public void RemovePages()
		{
			foreach (WizardPage page in this.pages)
			{
				page.Visible = false;
				page.Wizard = null;
			}
			this.panelPages.Controls.Clear();
			this.codes.Clear();
			this.pages.Clear();
			this.currentPage = null;
		}

		/// <summary>
		/// Shows the welcome page (else the selected page, else the first one added) and enters it.
		/// </summary>
		public void Activate()
		{
			if (this.pages.Count == 0)
				return;

			int code;
			if (this.welcomePage >= 0 && this.codes.Contains(this.welcomePage))
				code = this.welcomePage;
			else if (this.codes.Contains(this.selectedPage))
				code = this.selectedPage;
			else
				code = this.codes[0];

			if (this.currentPage != null)
			{
				this.currentPage.Visible = false;
				this.currentPage = null;
			}
			this.ShowPage(code, -1);
		}

		/// <summary>
		/// Leaves the page shown now and enters the page with the given code, without asking the
		/// page's OnNext or OnBack.
		/// </summary>
		public void ChangeWizardPage(int code)
		{
			int index = this.codes.IndexOf(code);
			if (index < 0)
				return;

			int previous = -1;
			if (this.currentPage != null)
			{
				previous = this.selectedPage;
				this.currentPage.OnLeavePage(EventArgs.Empty);
				this.currentPage.Visible = false;
			}
			this.ShowPage(code, previous);
		}

		/// <summary>
		/// Makes the page current, resets the buttons for it and enters it. OnEnterPage comes last,
		/// so a page may move on from inside it.
		/// </summary>
		private void ShowPage(int code, int previous)
		{
			WizardPage page = this.pages[this.codes.IndexOf(code)];
			this.selectedPage = code;
			this.currentPage = page;

			this.buttonBack.Text = this.defaultBackText;
			this.buttonNext.Text = this.defaultNextText;
			this.buttonFinish.Text = this.defaultFinishText;
			this.buttonCancel.Text = this.defaultCancelText;
			this.UpdateButtons();

			page.Visible = page.VisibleWizardPage;
			page.BringToFront();
			if (page.Visible && this.ContainsFocus)
				page.SelectNextControl(page, true, true, true, true);

			page.OnEnterPage(EventArgs.Empty, previous);
		}

		private void UpdateButtons()
		{
			bool hasPage = this.currentPage != null;
			bool isFinish = hasPage && this.selectedPage == this.finishPage;
			this.buttonBack.Enabled = hasPage && this.selectedPage != this.welcomePage;
			this.buttonNext.Enabled = hasPage && !isFinish;
			this.buttonFinish.Enabled = isFinish;
			this.buttonCancel.Enabled = true;
			if (isFinish)
				this.AcceptButtonOf(this.buttonFinish);
			else
				this.AcceptButtonOf(this.buttonNext);
		}

		private void AcceptButtonOf(Button button)
		{
			Form form = this.Parent as Form;
			if (form != null && (form.AcceptButton == null || form.AcceptButton == this.buttonNext || form.AcceptButton == this.buttonFinish))
				form.AcceptButton = button;
		}

		private int FollowingCode(int step)
		{
			int index = this.codes.IndexOf(this.selectedPage) + step;
			if (index < 0 || index >= this.codes.Count)
				return -1;
			return this.codes[index];
		}
		#endregion

		#region Buttons
		/// <summary>
		/// Turns one button on or off.
		/// </summary>
		public void EnableButton(WizardButtons button, bool enable)
		{
			this.GetButton(button).Enabled = enable;
		}

		/// <summary>
		/// Changes the text of one button until the next page is shown.
		/// </summary>
		public void ChangeTextButton(WizardButtons button, string text)
		{
			this.GetButton(button).Text = text;
		}

		private Button GetButton(WizardButtons button)
		{
			switch (button)
			{
				case WizardButtons.Back:
					return this.buttonBack;
				case WizardButtons.Next:
					return this.buttonNext;
				case WizardButtons.Finish:
					return this.buttonFinish;
				default:
					return this.buttonCancel;
			}
		}

		/// <summary>
		/// Moves the focus off the page onto the wizard's own buttons.
		/// </summary>
		public void SelectControl()
		{
			if (this.buttonFinish.Enabled)
				this.buttonFinish.Select();
			else if (this.buttonNext.Enabled)
				this.buttonNext.Select();
			else
				this.buttonCancel.Select();
		}

		/// <summary>
		/// Does what the Next button does: on the finish page it finishes; elsewhere the page's
		/// OnNext chooses the page to go to (-2 or an unknown code stays).
		/// </summary>
		public void NextClick()
		{
			if (this.currentPage == null)
				return;
			if (this.selectedPage == this.finishPage)
			{
				this.OnFinish(EventArgs.Empty);
				return;
			}

			int next = this.FollowingCode(1);
			this.currentPage.OnNext(EventArgs.Empty, ref next);
			if (next >= 0 && this.codes.Contains(next))
				this.ChangeWizardPage(next);
		}

		/// <summary>
		/// Does what the Back button does; the page's OnBack chooses the page (-2 stays).
		/// </summary>
		public void BackClick()
		{
			if (this.currentPage == null)
				return;

			int back = this.FollowingCode(-1);
			this.currentPage.OnBack(EventArgs.Empty, ref back);
			if (back >= 0 && this.codes.Contains(back))
				this.ChangeWizardPage(back);
		}

		/// <summary>
		/// Does what the Cancel button does: the page's OnCancel, then the Cancel event.
		/// </summary>
		public void CancelClick()
		{
			if (this.currentPage != null)
				this.currentPage.OnCancel(EventArgs.Empty);
			this.OnCancel(EventArgs.Empty);
		}

		/// <summary>
		/// Raises <see cref="Finish"/>.
		/// </summary>
		public void OnFinish(EventArgs e)
		{
			if (this.Finish != null)
				this.Finish(this, e);
		}

		/// <summary>
		/// Raises <see cref="Cancel"/>.
		/// </summary>
		protected virtual void OnCancel(EventArgs e)
		{
			if (this.Cancel != null)
				this.Cancel(this, e);
		}

		private void buttonBack_Click(object sender, EventArgs e)
		{
			this.BackClick();
		}

		private void buttonNext_Click(object sender, EventArgs e)
		{
			this.NextClick();
		}

		private void buttonFinish_Click(object sender, EventArgs e)
		{
			this.OnFinish(EventArgs.Empty);
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.CancelClick();
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape && this.buttonCancel.Enabled)
			{
				this.CancelClick();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
		#endregion
	}
}

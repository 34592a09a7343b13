/*
 * A wizard page control that holds its caption texts, a full-page flag and the caption, enabled
 * and visible state of the Next, Back and Cancel buttons. Each setter stores a value only when it
 * differs from the current one and then raises the matching event. A button event sends all three
 * values of that button at once, so a listener can redraw the button from one call. The navigation
 * hooks return target page indexes computed from this page's position in its parent wizard's page
 * collection. Those helpers dereference ParentWizard, so it must be assigned before any of them
 * run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.WizardControl
{
	/// <summary>
	/// Summary description for WizardPage.
	/// </summary>
	public class WizardPage : UserControl
	{
		/// <summary>
		/// Designer container that stays null unless assigned; Dispose releases it only when it is
		/// present.
		/// </summary>
		private System.ComponentModel.Container components = null;	

		#region Private variables
		private bool _fullPage;
		private string _subTitle;
		private string _captionTitle;		
		#endregion

		#region Delegate
		/// <summary>
		/// Shared signature of the three button events: the button's current caption, whether it is
		/// enabled and whether it is shown.
		/// </summary>
		public delegate void ChangeButtonStateDelegate(string title, bool state, bool visible);
		#endregion

		#region Events
		public event ChangeButtonStateDelegate NextStateChanged;
		public event ChangeButtonStateDelegate BackStateChanged;
		public event ChangeButtonStateDelegate CancelStateChanged;
		public event EventHandler FullPageChanged;
		public event EventHandler SubTitleChanged;
		public event EventHandler CaptionTitleChanged;
		#endregion

		#region Constructor and Destructor
		/// <summary>
		/// Starts as a non-full page with empty captions; the button fields are already enabled,
		/// visible and captioned by their own initializers.
		/// </summary>
		public WizardPage()
		{
			_fullPage = false;
			_subTitle = "";
			_captionTitle = "";	
			
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on an explicit Dispose call, not from a finalizer, and
			// only when the container exists.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Sets/gets whether this page is a full page
		/// </summary>
		public bool FullPage
		{
			get{return _fullPage;}
			set
			{
				// Comparing before assigning means a repeated value raises nothing, so setting
				// true twice raises FullPageChanged once.
				if(_fullPage!=value)
				{
					_fullPage = value;
					OnFullPageChanged(EventArgs.Empty);					
				}
			}
		}

		/// <summary>
		/// Sets/gets the SubTitle of this page.
		/// </summary>
		[Browsable (true)]
		[Category("Captions")]
		public string SubTitle
		{
			get{return _subTitle;}
			set
			{
				// String != compares text, so assigning a different string instance with the same
				// contents raises no SubTitleChanged.
				if(_subTitle!=value)
				{
					_subTitle = value;
					OnSubTitleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Sets/gets the CaptionTitle of this page.
		/// </summary>
		[Browsable(true)]
		[Category("Captions")]
		public string CaptionTitle
		{
			get{return _captionTitle;}
			set
			{
				if(_captionTitle!=value)
				{
					_captionTitle = value;
					OnCaptionTitleChanged(EventArgs.Empty);
				}
			}
		}
		#endregion

		#region Protect _WizardNext
		private bool _nextEnabled=true;
		[Browsable(true)]
		[Category("Captions")]
		[DefaultValue(true)]
		public bool NextEnabled
		{
			get
			{
				return this._nextEnabled;
			}
			set
			{
				// Any change to one of Next's three values raises NextStateChanged with all three;
				// with the defaults, setting this to false sends ("Next >", false, true).
				if(this._nextEnabled!=value)
				{
					this._nextEnabled = value;
					this.OnNextStateChanged();
				}
			}
		}

		private bool _nextVisible=true;
		[Browsable(true)]
		[Category("Captions")]
		[DefaultValue(true)]
		public bool NextVisible
		{
			get
			{
				return this._nextVisible;
			}
			set
			{
				if(this._nextVisible!=value)
				{
					this._nextVisible = value;
					this.OnNextStateChanged();
				}
			}
		}


		private string _nextTitle = "Next >";
		[Browsable(true)]
		[Category("Captions")]
		[DefaultValue(true)]
		public string NextTitle
		{
			get
			{
				return this._nextTitle;
			}
			set
			{
				if(this._nextTitle!=value)
				{
					this._nextTitle = value;
					this.OnNextStateChanged();
				}
			}
		}
		#endregion
		#region Protect _WizardBack
		private bool _backEnabled=true;
		[Browsable(true)]
		[Category("Captions")]
		[DefaultValue(true)]
		public bool BackEnabled
		{
			get
			{
				return this._backEnabled;
			}
			set
			{
				if(this._backEnabled!=value)
				{
					this._backEnabled = value;
					// Back follows the same rule: any change to its caption, enabled or visible
					// value resends its full state.
					this.OnBackStateChanged();
				}
			}
		}

		private string _backTitle = "< Back";
		[Browsable(true)]
		[Category("Captions")]
		[DefaultValue(true)]
		public string BackTitle
		{
			get
			{
				return this._backTitle;
			}
			set
			{
				if(this._backTitle!=value)
				{
					this._backTitle = value;
					this.OnBackStateChanged();
				}
			}
		}

		private bool _backVisible=true;
		[Browsable(true)]
		[Category("Captions")]
		[DefaultValue(true)]
		public bool BackVisible
		{
			get
			{
				return this._backVisible;
			}
			set
			{
				if(this._backVisible!=value)
				{
					this._backVisible = value;
					this.OnBackStateChanged();
				}
			}
		}


		#endregion
		#region Protect _WizardCancel
		private bool _cancelEnabled=true;
		[Browsable(true)]
		[Category("Captions")]
		[DefaultValue(true)]
		public bool CancelEnabled
		{
			get
			{
				return this._cancelEnabled;
			}
			set
			{
				if(this._cancelEnabled!=value)
				{
					this._cancelEnabled = value;
					this.OnCancelStateChanged();
				}
			}
		}

		private string _cancelTitle = "Cancel";
		[Browsable(true)]
		[Category("Captions")]
		[DefaultValue(true)]
		public string CancelTitle
		{
			get
			{
				return this._cancelTitle;
			}
			set
			{
				if(this._cancelTitle!=value)
				{
					this._cancelTitle = value;
					this.OnCancelStateChanged();
				}
			}
		}

		private bool _cancelVisible=true;
		[Browsable(true)]
		[Category("Captions")]
		[DefaultValue(true)]
		public bool CancelVisible
		{
			get
			{
				return this._cancelVisible;
			}
			set
			{
				if(this._cancelVisible!=value)
				{
					this._cancelVisible = value;
					this.OnCancelStateChanged();
				}
			}
		}

		/// <summary>
		/// Unlike the other properties, PageIcon raises no event when set, so listeners are not
		/// told of a new icon.
		/// </summary>
		private Image pageIcon;

		[Browsable(true)]
		[Category("Captions")]
		public Image PageIcon
		{
			get { return pageIcon; }
			set { pageIcon = value; }
		}
		#endregion
		public virtual void OnFullPageChanged(EventArgs e)
		{
			// Checks for subscribers first, since invoking an event that has none would
			// dereference null.
			if(this.FullPageChanged!=null)
				this.FullPageChanged(this, e);
		}

		public virtual void OnSubTitleChanged(EventArgs e)
		{
			if(this.SubTitleChanged!=null)
				this.SubTitleChanged(this, e);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// WizardPage
			// 
			this.Name = "WizardPage";
			this.Size = new System.Drawing.Size(488, 286);

		}
		#endregion

		protected virtual void OnNextStateChanged()
		{
			// Sends the backing fields after the setter has stored the new value, so listeners see
			// the updated state.
			if(this.NextStateChanged!=null)
				this.NextStateChanged(this._nextTitle, this._nextEnabled, this._nextVisible);
		}

		protected virtual void OnBackStateChanged()
		{
			if(this.BackStateChanged!=null)
				this.BackStateChanged(this._backTitle, this._backEnabled, this._backVisible);
		}

		protected virtual void OnCancelStateChanged()
		{
			if(this.CancelStateChanged!=null)
				this.CancelStateChanged(this._cancelTitle, this._cancelEnabled, this._cancelVisible);
		}

		/// <summary>
		/// The base enter and leave hooks do nothing and return -1.
		/// </summary>
		public virtual int OnPageEnter(WizardPageCollection wp)
		{
			return -1;	
		}

		public virtual int OnPageLeave(WizardPageCollection wp)
		{
			return -1;
		}

		public virtual void OnCaptionTitleChanged(EventArgs e)
		{
			if(this.CaptionTitleChanged!=null)
				this.CaptionTitleChanged(this, e);
		}

		public virtual int OnButtonNext(System.ComponentModel.CancelEventArgs e)
		{
			// The default Next target is this page's index plus one: on the page at index 2 it
			// returns 3. The CancelEventArgs is not read here.
			return this.GetCurrentNumber()+1;
		}

		public virtual int OnButtonBack(System.ComponentModel.CancelEventArgs e)
		{
			// Returns this page's index minus one, which is -1 on the first page.
			return this.GetCurrentNumber()-1;
		}

		public virtual void OnButtonCancel(System.ComponentModel.CancelEventArgs e)
		{}

		public virtual void ActivatePage()
		{
			// Selects this page in the parent wizard by its position in the page collection.
			this.parentWizard.SelectedIndex = this.GetCurrentNumber();
		}

		protected bool IsFirst()
		{
			return GetCurrentNumber() == 0;
		}
		
		protected bool IsLast()
		{
			// With 5 pages, the last has index 4, so 5 - 1 == 4 holds only for that page.
			return GetPagesCount() - 1 == GetCurrentNumber();
		}
		
		protected int GetCurrentNumber()
		{
			WizardPageControl pc = this.parentWizard.WizardPageControl;			
			// IndexOf returns -1 when this page is not in the collection, which makes OnButtonNext
			// return 0 and IsFirst false.
			return pc.WizardPages.IndexOf(this);			
		}
		
		protected int GetSelectionNumber()
		{
			// The wizard's selected index, which can differ from this page's own index.
			return this.parentWizard.SelectedIndex;
		}
		
		protected void GoToPage(int pageNumber)
		{
			// Sets the selected index directly, with no range check here.
			this.parentWizard.SelectedIndex = pageNumber;
		}
		
		protected int GetPagesCount()
		{
			return this.parentWizard.WizardPageControl.WizardPages.Count;
		}
		
		/// <summary>
		/// Back-reference to the owning wizard; every navigation helper reads through it.
		/// </summary>
		private WizardControl parentWizard;

		public WizardControl ParentWizard
		{
			get { return parentWizard; }
			set { parentWizard = value; }
		}
	}
}

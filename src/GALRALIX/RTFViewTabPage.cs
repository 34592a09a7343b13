/*
 * Shows the selected Cell or Line in a read-only rich text box on a document dock page, with a
 * context menu for copy, bookmark, export and find next or previous. Selection changes go through
 * ReDraw, which shows or hides the page and fills it through Repopulate. Search events set
 * searchResDisplayed and searchPos, which the find items then step in either direction.
 */
using System;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.Search;
using WeifenLuo.WinFormsUI.Docking;
using System.ComponentModel;
using Model.Data;
using Model.Data.Storage;
using System.IO;
using System.Text;

namespace GALRALIX
{
	/// <summary>
	/// Tabl for representing RTF documents
	/// </summary>
	public class RTFViewTabPage : TabViewPage
	{
		private System.Windows.Forms.RichTextBox richTextBox;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem menuItemCopy;
		private System.Windows.Forms.ToolStripMenuItem menuExport;
		private System.Windows.Forms.ToolStripMenuItem menuItemAddBookmarks;
		private System.Windows.Forms.ToolStripMenuItem menuItemFindNext;
		private System.Windows.Forms.ToolStripMenuItem menuItemFindPrev;
		/// <summary>
		/// Start index of the last match, or -1 when there is none. After -1 the next step restarts
		/// at the text's start or end.
		/// </summary>
		private int searchPos;
		/// <summary>
		/// True while search results are shown. It enables the find items, and ReDraw and the
		/// hide-results event clear it.
		/// </summary>
		private bool searchResDisplayed;

		/// <summary>
		/// Creates an revView tabpage
		/// </summary>
		public RTFViewTabPage()
		{
			this.InitializeComponent();
			this.InitResourses();
		}

		private void InitializeComponent()
		{
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip();
			this.menuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemAddBookmarks = new System.Windows.Forms.ToolStripMenuItem();
			this.richTextBox = new System.Windows.Forms.RichTextBox();
			this.menuExport = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFindNext = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFindPrev = new System.Windows.Forms.ToolStripMenuItem();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new ToolStripMenuItem[] {
				this.menuItemCopy,
				this.menuItemAddBookmarks,
				this.menuExport,
				this.menuItemFindNext,
				this.menuItemFindPrev
			});
			this.contextMenu.Opening += new CancelEventHandler(this.ContextMenu_Opening);
			// 
			// menuItemCopy
			// 
			this.menuItemCopy.ShortcutKeys = Keys.C | Keys.Control;
			this.menuItemCopy.Text = Common.ResourceManager.GetString("TabPage.Menu.Copy.Text");
			this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
			// 
			// menuItemAddBookmarks
			// 
			this.menuItemAddBookmarks.ShortcutKeys = Keys.Insert;
			this.menuItemAddBookmarks.Text = Common.ResourceManager.GetString("TabPage.Menu.AddBookmark.Text");
			this.menuItemAddBookmarks.Click += new System.EventHandler(this.menuItemAddBookmarks_Click);
			// 
			// richTextBox
			// 
			this.richTextBox.BorderStyle = BorderStyle.None;
			this.richTextBox.ContextMenuStrip = this.contextMenu;
			this.richTextBox.DetectUrls = false;
			this.richTextBox.Dock = DockStyle.Fill;
			this.richTextBox.Location = new System.Drawing.Point(0, 0);
			this.richTextBox.Name = "richTextBox";
			this.richTextBox.ReadOnly = true;
			this.richTextBox.Size = new System.Drawing.Size(608, 293);
			this.richTextBox.TabIndex = 0;
			this.richTextBox.Text = "";
			// 
			// menuExport
			// 
			this.menuExport.Text = Common.ResourceManager.GetString("TabPage.Menu.Export.Text");
			this.menuExport.Click += new System.EventHandler(this.Export_Click);
			// 
			// menuItemFindNext
			// 
			this.menuItemFindNext.Text = Common.ResourceManager.GetString("TabPage.Menu.FindNext.Text");
			this.menuItemFindNext.Click += new System.EventHandler(this.menuItemFindNext_Click);
			this.menuItemFindNext.ShortcutKeys = Keys.F7;
			// 
			// menuItemFindPrev
			// 
			this.menuItemFindPrev.Text = Common.ResourceManager.GetString("TabPage.Menu.FindPrev.Text");
			this.menuItemFindPrev.Click += new System.EventHandler(this.menuItemFindPrev_Click);
			this.menuItemFindPrev.ShortcutKeys = Keys.F8;
			// 
			// RTFViewTabPage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(608, 293);
			this.Controls.Add(this.richTextBox);
			this.Name = "RTFViewTabPage";
			this.Layout += new LayoutEventHandler(this.RTFViewTabPage_Layout);
			this.DockAreas = DockAreas.Document;
			this.ResumeLayout(false);
		}

		private void InitResourses()
		{
			this.Icon = Common.ResourceManager.GetIcon("DockablePanels.Text_rich.ico");
		}

		/// <summary>
		/// Rich text
		/// </summary>
		public RichTextBox RichTextBox
		{
			get { return this.richTextBox; }
		}

		private void HookToModel()
		{
			Common.Model.DatabaseClosing += new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(this.Model_DatabaseClosing);
		}

		private void UnhookFromModel()
		{
			Common.Model.DatabaseClosing -= new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(this.Model_DatabaseClosing);
		}

		/// <summary>
		/// Disables the page's menu status and hides it when the model's database closes.
		/// </summary>
		private void Model_DatabaseClosing()
		{
			CrossThreadOperation.Invoke( this, () =>
			{
				OnMenuStatusChanged( false );
				Hide();
			} );
		}

		/// <summary>
		/// The global Select All and Copy commands act only on the activated page.
		/// </summary>
		private void Manager_SelectAll()
		{
			if( IsActivated )
			{
				this.richTextBox.SelectAll();
			}
		}

		private void Manager_Copy()
		{
			if( IsActivated )
			{
				this.richTextBox.Copy();
			}
		}

		private void RTFViewTabPage_Layout(object sender, LayoutEventArgs e)
		{
			// Mono's box fails sizing a text put in before its window was made, so a layout before
			// then leaves the box to ReDraw.
			if (this.richTextBox.IsHandleCreated)
			{
				this.Repopulate();
			}
		}

		private void ContextMenu_Opening(object sender, CancelEventArgs e)
		{
			// Copy is enabled only while some text is selected.
			this.menuItemCopy.Enabled = this.richTextBox.SelectedText != string.Empty;
			if(this.searchResDisplayed)
			{
				this.menuItemFindNext.Enabled = true;
				this.menuItemFindPrev.Enabled = true;
			}
			else 
			{
				this.menuItemFindNext.Enabled = false;
				this.menuItemFindPrev.Enabled = false;
			}
			// In read-only mode bookmarks cannot be added; otherwise the item is enabled again.
			if(Common.Model.ReadOnlyMode)
			{
				this.menuItemAddBookmarks.Enabled = false;
			}
			else
			{
				this.menuItemAddBookmarks.Enabled = true;
			}
		}

		private void menuItemCopy_Click(object sender, EventArgs e)
		{
			this.richTextBox.Copy();
		}

		private void menuItemAddBookmarks_Click(object sender, EventArgs e)
		{
			Common.BookmarkManager.Bookmark = null;
			Common.BookmarkManager.OnShowBookmarkDialog(this);
		}

		private void Export_Click(object sender, EventArgs e)
		{
			if( Common.Manager.SelectedValue is Cell )
			{
				Cell Cell = Common.Manager.SelectedValue as Cell;
				// The RTF text is encoded as ASCII, so characters outside ASCII become '?' in the
				// exported stream. Other selected types export nothing.
				using( MemoryStream stream = new MemoryStream( Encoding.ASCII.GetBytes( Cell.ToStringRTF() ) ) )
				{
					Common.Manager.ExportData( stream, Common.Manager.SelectedValue.DataType, "" );
					stream.Close();
				}
			}
		}

		private void menuItemFindNext_Click(object sender, EventArgs e)
		{
			// A forward step starts one past the last match, so a match at 10 resumes at 11. After
			// a miss it wraps to index 0.
			if (this.searchPos != -1)
			{
				this.searchPos = this.FindFromPos(this.searchPos + 1, true);
			}
			else
			{
				this.searchPos = this.FindFromPos(0, true);
			}
		}

		private void menuItemFindPrev_Click(object sender, EventArgs e)
		{
			// A backward step searches in reverse from 0 up to one before the last match. After a
			// miss it restarts from the last character.
			if (this.searchPos != -1)
			{
				this.searchPos = this.FindFromPos(this.searchPos - 1, false);
			}
			else
			{
				this.searchPos = this.FindFromPos(this.richTextBox.Text.Length - 1, false);
			}
		}

		/// <summary>
		/// A new search result restarts at the first match from index 0.
		/// </summary>
		private void SearchManager_FoundInRTF()
		{
			CrossThreadOperation.Invoke( this, () =>
			{
				this.searchResDisplayed = true;
				this.searchPos = this.FindFromPos( 0, true );
			} );
		}

		private void SearchManager_HideSearchResults()
		{
			CrossThreadOperation.Invoke( this, () =>
			{
				this.searchResDisplayed = false;
				this.searchPos = -1;
			} );
		}

		/// <summary>
		/// Builds Find options from the shared search settings and returns the match start or -1. A
		/// forward search runs from pos to the end, and a backward search runs over 0 to pos in
		/// reverse. Any match found is then selected.
		/// </summary>
		private int FindFromPos(int pos, bool forward)
		{
			RichTextBoxFinds finds = RichTextBoxFinds.None;
			if (Common.View.SearchSettings.MatchCase)
			{
				finds |= RichTextBoxFinds.MatchCase;
			}
			if (Common.View.SearchSettings.WholeWord)
			{
				finds |= RichTextBoxFinds.WholeWord;
			}
			if (!forward)
			{
				finds |= RichTextBoxFinds.Reverse;
			}
			int found;
			if (forward)
			{
				found = this.richTextBox.Find(Common.View.SearchSettings.SearchTextExpression, pos, finds);
			}
			else
			{
				found = this.richTextBox.Find(Common.View.SearchSettings.SearchTextExpression, 0, pos, finds);
			}
			// Mono's Find does not select the match, so it is selected here.
			if (found != -1)
			{
				this.richTextBox.Select(found, Common.View.SearchSettings.SearchTextExpression.Length);
			}
			return found;
		}

		/// <summary>
		/// Populates the content from the corresponding unit
		/// </summary>
		public override void Repopulate()
		{
			// A Cell is loaded as formatted RTF and a Line as plain text. Any other type, or no
			// selection, leaves the box unchanged.
			if (Common.Manager.SelectedValue != null &&  Common.Manager.SelectedValue.DataType.Equals( Model.Data.DataType.Cell ) )
			{
				Cell Cell = Common.Manager.SelectedValue as Cell;
				this.richTextBox.Rtf = Cell.ToStringRTF();
			}
			if (Common.Manager.SelectedValue != null && Common.Manager.SelectedValue.DataType.Equals( DataType.Line ))
			{
				this.richTextBox.Text = Common.Manager.SelectedValue.ToString();
			}
		}

		/// <summary>
		/// Redraws
		/// </summary>
		public override void ReDraw()
		{
			// Each redraw clears the flag, so the find items stay disabled until the next search
			// result.
			this.searchResDisplayed = false;
			if( Common.Manager.SelectedValue != null )
			{
				if( Common.Manager.SelectedValue.DataType.Equals( DataType.Line ) ||
					Common.Manager.SelectedValue.DataType.Equals( DataType.Cell ) )
				{
					// The page is shown only for a Line or Cell whose text is not empty; otherwise
					// it is hidden. When IsCustomHidden is set, the page stays hidden but is still
					// refilled.
					if( Common.Manager.SelectedValue.ToString() != string.Empty )
					{
						OnMenuStatusChanged( true );
						if( !IsCustomHidden )
						{
							this.Show();
						}
						// The box is filled once the page is shown and the box's window made.
						this.Repopulate();
						return;
					}
				}
			}
			OnMenuStatusChanged( false );
			this.Hide();
		}

		/// <summary>
		/// Hooks the method to the Manager
		/// </summary>
		protected override void HookToManager()
		{
			// The DatabaseClosing hook is not added here. Common_ModelSwitched attaches it after a
			// model switch.
			Common.ModelPool.ModelSwitched += new ModelPool.ModelSwitchedEventHandler( Common_ModelSwitched );
			Common.Manager.SelectAll += new GuiEventHandler(this.Manager_SelectAll);
			Common.Manager.Copy += new GuiEventHandler(this.Manager_Copy);
			Common.SearchManager.FoundInRTF += new GALRALIX.Search.SearchManager.SearchEventHandler(this.SearchManager_FoundInRTF);
			Common.SearchManager.HideSearchResultsChanged += new GALRALIX.Search.SearchManager.HideSearchResultsChangedEventHandler(this.SearchManager_HideSearchResults);
			base.HookToManager();
		}

		/// <summary>
		/// Removing before adding keeps a single DatabaseClosing subscription on the current
		/// Common.Model across repeated switches.
		/// </summary>
		private void Common_ModelSwitched( IStorageModel model )
		{
			this.UnhookFromModel();
			this.HookToModel();
		}

		/// <summary>
		/// Unhooks the method from the Manager
		/// </summary>
		protected override void UnhookFromManager()
		{
			this.UnhookFromModel();
			Common.ModelPool.ModelSwitched -= new ModelPool.ModelSwitchedEventHandler( Common_ModelSwitched );
			Common.Manager.SelectAll -= new GuiEventHandler(this.Manager_SelectAll);
			Common.Manager.Copy -= new GuiEventHandler(this.Manager_Copy);
			Common.SearchManager.FoundInRTF -= new GALRALIX.Search.SearchManager.SearchEventHandler(this.SearchManager_FoundInRTF);
			Common.SearchManager.HideSearchResultsChanged -= new GALRALIX.Search.SearchManager.HideSearchResultsChangedEventHandler(this.SearchManager_HideSearchResults);
			base.UnhookFromManager();
		}

		/// <summary>
		/// Hands the changing of the index selected in the view
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void Manager_SelectedValueChanged(object sender, EventArgs e)
		{
			this.ReDraw();
		}
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Model.Data;
using WeifenLuo.WinFormsUI.Docking;

namespace GALRALIX
{
	/// <summary>
	/// The bookmarks pane: one row per bookmark of the open case (title, item, excerpt,
	/// description, when it was added). Choosing a row goes to the bookmarked item and selection;
	/// Edit opens the bookmark dialog on it, Delete removes it. Bookmarks found by a search are
	/// highlighted through BookmarkCellContentViewer, which reads the hit list from the grid's
	/// Tag.
	/// </summary>
	public class BookmarkTabPage : DockContent
	{
		private System.ComponentModel.IContainer components;
		private Elegant.Grid.BoundGridControl bookmarkGrid;
		private Elegant.Grid.Column columnTitle;
		private Elegant.Grid.Column columnNode;
		private Elegant.Grid.Column columnText;
		private Elegant.Grid.Column columnDescription;
		private Elegant.Grid.Column columnAdded;
		private Elegant.Grid.TextCellStyle titleCellStyle;
		private Elegant.Grid.TextCellStyle textCellStyle;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem menuItemGoTo;
		private ToolStripMenuItem menuItemEdit;
		private ToolStripMenuItem menuItemDelete;
		private DataTable bookmarksDataTable = new DataTable();
		private List<Bookmark> bookmarks = new List<Bookmark>();

		public BookmarkTabPage()
		{
			Elegant.Grid.GridLicenser.LicenseKey = "YOUR-ELEGANT-GRID-LICENSE-KEY";
			InitializeComponent();
			Init();
		}

		public object Value
		{
			get { return this.Tag; }
			set { this.Tag = value; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.bookmarkGrid = new Elegant.Grid.BoundGridControl();
			this.columnTitle = new Elegant.Grid.Column();
			this.columnNode = new Elegant.Grid.Column();
			this.columnText = new Elegant.Grid.Column();
			this.columnDescription = new Elegant.Grid.Column();
			this.columnAdded = new Elegant.Grid.Column();
			this.titleCellStyle = new Elegant.Grid.TextCellStyle();
			this.textCellStyle = new Elegant.Grid.TextCellStyle();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemGoTo = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenu.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bookmarkGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.menuItemGoTo,
				this.menuItemEdit,
				this.menuItemDelete});
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
			this.menuItemGoTo.Name = "menuItemGoTo";
			this.menuItemGoTo.Text = "Go To";
			this.menuItemGoTo.Click += new System.EventHandler(this.menuItemGoTo_Click);
			this.menuItemEdit.Name = "menuItemEdit";
			this.menuItemEdit.Text = "Edit...";
			this.menuItemEdit.Click += new System.EventHandler(this.menuItemEdit_Click);
			this.menuItemDelete.Name = "menuItemDelete";
			this.menuItemDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
			this.menuItemDelete.Text = "Delete";
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			// 
			// bookmarkGrid
			// 
			this.bookmarkGrid.Columns.AddRange(new Elegant.Grid.Column[] {
				this.columnTitle,
				this.columnNode,
				this.columnText,
				this.columnDescription,
				this.columnAdded});
			this.bookmarkGrid.ColumnsAutoSizeMode = Elegant.Grid.ColumnAutoSizeMode.FillControl;
			this.bookmarkGrid.ContextMenuStrip = this.contextMenu;
			this.bookmarkGrid.DataMember = null;
			this.bookmarkGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.bookmarkGrid.FullRowFocus = true;
			this.bookmarkGrid.Location = new System.Drawing.Point(0, 0);
			this.bookmarkGrid.Name = "bookmarkGrid";
			this.bookmarkGrid.ShowFocusRectangle = false;
			this.bookmarkGrid.ShowSelectionAlways = true;
			this.bookmarkGrid.Size = new System.Drawing.Size(811, 298);
			this.bookmarkGrid.TabIndex = 0;
			this.bookmarkGrid.SelectionChanged += new System.EventHandler(this.bookmarkGrid_SelectionChanged);
			this.bookmarkGrid.DoubleClick += new System.EventHandler(this.bookmarkGrid_DoubleClick);
			this.bookmarkGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.bookmarkGrid_KeyDown);
			this.titleCellStyle.AllowEdit = false;
			this.titleCellStyle.CustomContentViewerType = typeof(BookmarkCellContentViewer);
			this.textCellStyle.AllowEdit = false;
			this.columnTitle.CellStyles.AddRange(new Elegant.Grid.CellStyle[] { this.titleCellStyle });
			this.columnTitle.DataPropertyName = "Title";
			this.columnTitle.HeaderText = "Bookmark";
			this.columnTitle.Width = 150;
			this.columnNode.CellStyles.AddRange(new Elegant.Grid.CellStyle[] { this.textCellStyle });
			this.columnNode.DataPropertyName = "Node";
			this.columnNode.HeaderText = "Item";
			this.columnNode.Width = 150;
			this.columnText.CellStyles.AddRange(new Elegant.Grid.CellStyle[] { this.textCellStyle });
			this.columnText.DataPropertyName = "Text";
			this.columnText.HeaderText = "Text";
			this.columnText.Width = 250;
			this.columnDescription.CellStyles.AddRange(new Elegant.Grid.CellStyle[] { this.textCellStyle });
			this.columnDescription.DataPropertyName = "Description";
			this.columnDescription.HeaderText = "Description";
			this.columnDescription.Width = 150;
			this.columnAdded.CellStyles.AddRange(new Elegant.Grid.CellStyle[] { this.textCellStyle });
			this.columnAdded.DataPropertyName = "Added";
			this.columnAdded.HeaderText = "Added";
			this.columnAdded.Width = 110;
			// 
			// BookmarkTabPage
			// 
			this.ClientSize = new System.Drawing.Size(811, 298);
			this.Controls.Add(this.bookmarkGrid);
			this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)
				| WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop)
				| WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
			this.HideOnClose = true;
			this.Name = "BookmarkTabPage";
			this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottom;
			this.contextMenu.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.bookmarkGrid)).EndInit();
			this.ResumeLayout(false);
		}

		private void Init()
		{
			bookmarksDataTable.Columns.Add("Title", typeof(string));
			bookmarksDataTable.Columns.Add("Node", typeof(string));
			bookmarksDataTable.Columns.Add("Text", typeof(string));
			bookmarksDataTable.Columns.Add("Description", typeof(string));
			bookmarksDataTable.Columns.Add("Added", typeof(string));

			this.Icon = Common.ResourceManager.GetIcon("ToolbarXP.Bookmark.ico");
			InitCaptions();
			Common.ModelPool.ModelSwitched += new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
			Common.BookmarkManager.BookmarkListChanged += new BookmarkManager.BookmarkListChangedEventHandler(BookmarkManager_BookmarkListChanged);
			Common.SearchManager.FoundInBookmarks += new Search.SearchManager.FoundInBookmarksEventHandler(SearchManager_FoundInBookmarks);
			Common.SearchManager.HideSearchResultsChanged += new Search.SearchManager.HideSearchResultsChangedEventHandler(SearchManager_HideSearchResults);
			Clear();
		}

		private void InitCaptions()
		{
			columnTitle.HeaderText = Common.ResourceManager.GetString("TabPage.Bookmarks.ColumnTitle");
			columnNode.HeaderText = Common.ResourceManager.GetString("TabPage.Bookmarks.ColumnNode");
			columnText.HeaderText = Common.ResourceManager.GetString("TabPage.Bookmarks.ColumnText");
			columnDescription.HeaderText = Common.ResourceManager.GetString("TabPage.Bookmarks.ColumnDescription");
			columnAdded.HeaderText = Common.ResourceManager.GetString("TabPage.Bookmarks.ColumnAdded");
			menuItemGoTo.Text = Common.ResourceManager.GetString("TabPage.Bookmarks.MenuItem.GoTo");
			menuItemEdit.Text = Common.ResourceManager.GetString("TabPage.Bookmarks.MenuItem.Edit");
			menuItemDelete.Text = Common.ResourceManager.GetString("TabPage.Bookmarks.MenuItem.Delete");
		}

		#region Model

		private void Common_ModelSwitched(Model.Data.Storage.IStorageModel model)
		{
			if (model == null)
			{
				return;
			}
			model.DatabaseOpened += new Model.Data.Storage.IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
			model.DatabaseCreated += new Model.Data.Storage.IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
			model.DatabaseClosing += new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
		}

		private void HookToComponent()
		{
			Common.Model.Components.Bookmarks.BookmarkAdded += new Model.Data.Components.BookmarksComponent.BookmarkEventHandler(Bookmarks_Changed);
			Common.Model.Components.Bookmarks.BookmarkUpdated += new Model.Data.Components.BookmarksComponent.BookmarkEventHandler(Bookmarks_Changed);
			Common.Model.Components.Bookmarks.BookmarkDeleted += new Model.Data.Components.BookmarksComponent.BookmarkEventHandler(Bookmarks_Changed);
		}

		private void UnhookFromComponent()
		{
			Common.Model.Components.Bookmarks.BookmarkAdded -= new Model.Data.Components.BookmarksComponent.BookmarkEventHandler(Bookmarks_Changed);
			Common.Model.Components.Bookmarks.BookmarkUpdated -= new Model.Data.Components.BookmarksComponent.BookmarkEventHandler(Bookmarks_Changed);
			Common.Model.Components.Bookmarks.BookmarkDeleted -= new Model.Data.Components.BookmarksComponent.BookmarkEventHandler(Bookmarks_Changed);
		}

		private void Model_DatabaseOpened(string fileName)
		{
			CrossThreadOperation.Invoke(this, delegate ()
			{
				HookToComponent();
				Repopulate();
			});
		}

		private void Model_DatabaseCreated(string fileName)
		{
			CrossThreadOperation.Invoke(this, delegate ()
			{
				HookToComponent();
				Repopulate();
			});
		}

		private void Model_DatabaseClosing()
		{
			CrossThreadOperation.Invoke(this, delegate ()
			{
				UnhookFromComponent();
				Clear();
			});
		}

		private void Bookmarks_Changed(Bookmark bookmark)
		{
			Repopulate();
		}

		private void BookmarkManager_BookmarkListChanged()
		{
			Repopulate();
		}

		#endregion

		#region Search

		private void SearchManager_FoundInBookmarks(List<Bookmark> found)
		{
			CrossThreadOperation.Invoke(this, delegate ()
			{
				bookmarkGrid.Tag = found;
				bookmarkGrid.Refresh();
			});
		}

		private void SearchManager_HideSearchResults()
		{
			CrossThreadOperation.Invoke(this, delegate ()
			{
				bookmarkGrid.Tag = null;
				bookmarkGrid.Refresh();
			});
		}

		#endregion

		#region Rows

		/// <summary>
		/// Rebuilds the rows from the open case's bookmarks; rows and the bookmark list keep the
		/// same order.
		/// </summary>
		public void Repopulate()
		{
			CrossThreadOperation.Invoke(this, delegate ()
			{
				Clear();
				if (Common.Model == null)
				{
					return;
				}
				foreach (Bookmark bookmark in Common.Model.Components.Bookmarks)
				{
					DataRow row = bookmarksDataTable.NewRow();
					row["Title"] = bookmark.ToString();
					row["Node"] = bookmark.Node != null ? bookmark.Node.GetPath().FullBaseName : string.Empty;
					BookmarkData data = new BookmarkData();
					Common.BookmarkManager.GetDataFromBookmark(bookmark, ref data);
					row["Text"] = data.Text;
					row["Description"] = data.DetailDescription;
					row["Added"] = string.IsNullOrEmpty(data.AddedTimestamp) ? bookmark.CreationTime.ToString() : data.AddedTimestamp;
					bookmarksDataTable.Rows.Add(row);
					bookmarks.Add(bookmark);
				}
				bookmarkGrid.SetDataBinding(bookmarksDataTable, "");
			});
		}

		private void Clear()
		{
			bookmarksDataTable.Rows.Clear();
			bookmarks.Clear();
			bookmarkGrid.SetDataBinding(bookmarksDataTable, "");
		}

		/// <summary>
		/// The bookmarks of the selected rows, in row order.
		/// </summary>
		private List<Bookmark> SelectedBookmarks
		{
			get
			{
				List<Bookmark> res = new List<Bookmark>();
				foreach (object item in bookmarkGrid.SelectedDataSourceItems)
				{
					Bookmark bookmark = GetBookmark(item as DataRowView);
					if (bookmark != null)
					{
						res.Add(bookmark);
					}
				}
				return res;
			}
		}

		private Bookmark GetBookmark(DataRowView rowView)
		{
			if (rowView == null)
			{
				return null;
			}
			int index = bookmarksDataTable.Rows.IndexOf(rowView.Row);
			return (index >= 0 && index < bookmarks.Count) ? bookmarks[index] : null;
		}

		#endregion

		#region Commands

		private void GoTo(Bookmark bookmark)
		{
			if (bookmark == null)
			{
				return;
			}
			Common.BookmarkManager.SelectedBookmark = bookmark;
			Common.Manager.SelectedBookmark = bookmark;
		}

		private void Edit(Bookmark bookmark)
		{
			if (bookmark == null || Common.Model == null || Common.Model.ReadOnlyMode)
			{
				return;
			}
			Common.BookmarkManager.Bookmark = bookmark;
			Common.BookmarkManager.OnShowBookmarkDialog(Manager.GUIFactory.MainForm, bookmark.Node, null);
			Common.BookmarkManager.Bookmark = null;
			Repopulate();
		}

		private void Delete(List<Bookmark> selected)
		{
			if (selected.Count == 0 || Common.Model == null || Common.Model.ReadOnlyMode)
			{
				return;
			}
			DialogResult result = MessageBox.Show(this,
				Common.ResourceManager.GetString("TabPage.Bookmarks.Delete.MessageBox.Text"),
				Common.ResourceManager.GetString("TabPage.Bookmarks.Delete.MessageBox.Caption"),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (result != DialogResult.Yes)
			{
				return;
			}
			foreach (Bookmark bookmark in selected)
			{
				Common.Model.Components.Bookmarks.Delete(bookmark);
			}
			Common.Model.IsDirty = true;
			Common.BookmarkManager.OnBookmarkListChanged();
		}

		private void bookmarkGrid_SelectionChanged(object sender, EventArgs e)
		{
			List<Bookmark> selected = SelectedBookmarks;
			if (selected.Count > 0)
			{
				GoTo(selected[0]);
			}
		}

		private void bookmarkGrid_DoubleClick(object sender, EventArgs e)
		{
			List<Bookmark> selected = SelectedBookmarks;
			if (selected.Count > 0)
			{
				Edit(selected[0]);
			}
		}

		private void bookmarkGrid_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.Tab)
			{
				Common.Manager.OnDockPanelTabChanged(3);
			}
			else if (e.KeyCode == Keys.Return)
			{
				List<Bookmark> selected = SelectedBookmarks;
				if (selected.Count > 0)
				{
					Edit(selected[0]);
				}
			}
		}

		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			bool any = SelectedBookmarks.Count > 0;
			bool writable = Common.Model != null && !Common.Model.ReadOnlyMode;
			menuItemGoTo.Enabled = any;
			menuItemEdit.Enabled = any && writable;
			menuItemDelete.Enabled = any && writable;
		}

		private void menuItemGoTo_Click(object sender, EventArgs e)
		{
			List<Bookmark> selected = SelectedBookmarks;
			if (selected.Count > 0)
			{
				GoTo(selected[0]);
			}
		}

		private void menuItemEdit_Click(object sender, EventArgs e)
		{
			List<Bookmark> selected = SelectedBookmarks;
			if (selected.Count > 0)
			{
				Edit(selected[0]);
			}
		}

		private void menuItemDelete_Click(object sender, EventArgs e)
		{
			Delete(SelectedBookmarks);
		}

		#endregion
	}
}

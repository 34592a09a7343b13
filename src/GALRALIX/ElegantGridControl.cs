using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Elegant.Grid;

using Model.Data;
using GALRALIX.Search;

using System.Drawing.Printing;
using Model.Data.Utils;

using Cell = Model.Data.Cell;
using Column = Elegant.Grid.Column;
using Row = Model.Data.Row;
using CheckState = Model.Data.CheckState;

namespace GALRALIX
{
	/// <summary>
	/// The user control that displays the BoundGridControl
	/// (the grid shows the rows of a table node)
	/// </summary>
	public class ElegantGridControl : UserControl, IDisposable
    {
		#region Private declarations

		/// <summary>
		/// Column 0 holds the check state as bool, and columns 1 onward hold Cell objects. Column
		/// names are the grid column indexes as text.
		/// </summary>
		private System.Data.DataTable gridDataTable_ = new System.Data.DataTable();
		// remember the node because it might not be selected anymore at the
		// time the cells might want to access it.
		private TreeItem currentNode_ = null;
		// Framework bound grid
		protected Elegant.Grid.BoundGridControl boundGrid;
		// tool tip for data cells
		private System.Windows.Forms.ToolTip toolTip_ = null;

		// Dialogs
		private ColumnEditorDialog columnEditorDialog_ = null;

		/// <summary>
		/// -1 means no hit has been stepped to yet.
		/// </summary>
		private int curFindValueNum_ = -1;
		// previously hovered cell. To handle mouse moves faster 
		// (only when you go from row to row)
		private Elegant.Grid.Cell cellowe_ = null;
		// Settings
		private bool fitGrid_ = false;
		private bool isUsualMenu_ = false;
		/// <summary>
		/// This flag gates SaveColumnsSettings: settings are written only while it is set.
		/// </summary>
		private bool isDirty_ = false;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public ElegantGridControl()
        {
			// instantiate all GUI elements
			this.InitializeComponent();

            // do other initializations on data that we need
            this.Init();

			// set search manager event references
			HookToSearchManager();
			HookToManager();
		}

		#region IDisposable Members

		/// <summary>
		/// This detaches the handlers from the search manager, which would otherwise keep calling
		/// this control, and then releases the control; Dispose(bool) detaches the manager handlers.
		/// </summary>
		public void Dispose()
		{
			// unhook the control from all events
			UnhookFromSearchManager();
			base.Dispose();
		}

		#endregion

		/// <summary>
		/// Do some init algorithms here
		/// </summary>
		private void Init()
		{
			// Microsoft XP Theme
			boundGrid.LoadSkin(Elegant.Grid.BuiltInSkinType.MicrosoftTheme);

			((Elegant.Auxilary.CollectionWithEvents)boundGrid.Columns).CollectionChanged +=
				new System.ComponentModel.CollectionChangeEventHandler(
					boundGrid_Columns_CollectionChanged);
			// bind events
			boundGrid.SortRuleChanged += 
				new SortRuleEventHandler(
				 boundGrid_SortRuleChanged);

			toolTip_ = new System.Windows.Forms.ToolTip();
			toolTip_.AutoPopDelay = 5000;
			toolTip_.InitialDelay = 1000;
			toolTip_.ReshowDelay = 5000;
			// Setting AutomaticDelay after the other three overrides them. With 5000 the tip
			// appears after 5000 ms, stays 50000 ms and reshows after 1000 ms.
			toolTip_.AutomaticDelay = 5000;
			toolTip_.ShowAlways = false;

			// set the menu icons
			menuItemAddBookmark.Image = Common.ResourceManager.GetImage("MainMenu.Bookmark_add.ico");
			menuItemColumns.Image = Common.ResourceManager.GetImage("MainMenu.Columns.ico");
			menuItemCopyFocused.Image = Common.ResourceManager.GetImage("ToolbarXP.Copy.ico");
			menuItemFindPrev.Image = Common.ResourceManager.GetImage("MainMenu.Button_prev.ico");
            menuItemFindNext.Image = Common.ResourceManager.GetImage("MainMenu.Button_next.ico");
            menuItemExport.Image = Common.ResourceManager.GetImage("MainMenu.Export.ico");
            menuItemExportSelected.Image = Common.ResourceManager.GetImage("MainMenu.Export.ico");
        }

        #region Member Properties

		/// <summary>
		/// Gets the cell that has focus
		/// </summary>
		/// <remarks>Shortcut property</remarks>
		public Elegant.Grid.Cell FocusedCell
		{
			get { return boundGrid.FocusedCell; }
		}

		/// <summary>
		/// Returns the node currently displayed in the grid. It might not
		/// be the selected node because sometimes you just select a cell
		/// and a node that belongs to another thread.
		/// </summary>
		public TreeItem CurrentNode
		{
			get { return currentNode_; }
		}

		#endregion

		#region Hook unhook methods

		/// <summary>
		/// Removing a handler that is not attached has no effect, so this may run before
		/// HookToManager.
		/// </summary>
		private void UnhookFromManager()
		{	
			Common.Manager.NodeCheckChanged -= 
					new CheckChangedDelegate(Manager_NodeCheckChanged);
			Common.Manager.SelectedValueChanged -= 
				new EventHandler(Manager_SelectedValueChanged);
			Common.Manager.SettingsChanged -= 
					new EventHandler(Manager_SettingsChanged);
		}

		private void HookToManager()
		{
			// bind the checkchanged node event handler
			Common.Manager.NodeCheckChanged += new CheckChangedDelegate(
				Manager_NodeCheckChanged);
			// bind the selected value event handler
			Common.Manager.SelectedValueChanged += 
				new EventHandler(Manager_SelectedValueChanged);
			// bind the realod settings changed event handler
			Common.Manager.SettingsChanged += 
				new EventHandler(Manager_SettingsChanged);
		}

		#endregion

		#region Handle managers' events

		/// <summary>
		/// When node is checked the check column of the grid might need an update
		/// So if the selected node is a table we have to update
		/// the first column
		/// </summary>
		private void Manager_NodeCheckChanged()
		{
			// Only a table node's check change touches the check column.
			if (Common.Manager.SelectedNode != null)
				switch(Common.Manager.SelectedNode.Meaning)
				{
					case Meaning.Table:
					{
						CheckColumnUpdate();
						break;
					}
				}
		}

        protected void Manager_SelectedValueChanged(Object sender, EventArgs e)
        {
            Select(Common.Manager.SelectedValue);
        }
		
		/// <summary>
		/// Triggered when the manager reports that the settings changed.
		/// The control is redrawn.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Manager_SettingsChanged(object sender, EventArgs e)
		{
			this.Invalidate();
		}


		#endregion

		#region Handle search events and manage window
		private void HookToSearchManager()
		{
			Common.SearchManager.FoundInGrid += new SearchManager.FoundInGridEventHandler(SearchManager_FoundInGrid);
			Common.SearchManager.HideSearchResultsChanged += new SearchManager.HideSearchResultsChangedEventHandler(SearchManager_HideSearchResults);
		}

		private void UnhookFromSearchManager()
		{
			Common.SearchManager.FoundInGrid -= new SearchManager.FoundInGridEventHandler(SearchManager_FoundInGrid);
            Common.SearchManager.HideSearchResultsChanged -= new SearchManager.HideSearchResultsChangedEventHandler(SearchManager_HideSearchResults);
        }

		// if search was found write here!
		private void SearchManager_FoundInGrid(List<Cell> values)
		{
            var v=values;
			// The hit list is kept in boundGrid.Tag, which enables Find Next/Prev and marks
			// focused hits. The first hit is selected. An empty list throws on v[0] after the tag
			// is set, and the exception is swallowed.
			CrossThreadOperation.Invoke(this, () => {
				try
				{		
					boundGrid.Tag = v;
					curFindValueNum_ = -1;
					Refresh();
					// Select passes over a first hit that has the focus already, so the focus handler shows it here.
					if (boundGrid.FocusedCell != null && ((object)v[0]).Equals(boundGrid.FocusedCell.DataValue))
						boundGrid_FocusedCellChanged(boundGrid, null);
					else
						Select(v[0]);
				}
				catch (Exception) {}
			});
        }

		private void SearchManager_HideSearchResults()
		{
			CrossThreadOperation.Invoke(this, () => {
				// Without a hit list, stepping through hits is disabled.
				boundGrid.Tag = null;
				Refresh();
			});
		}
		#endregion

		#region Context menu methods

		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			int i = 0;
			for (; i < boundGrid.ContextMenuStrip.Items.Count; i++)
			{
				boundGrid.ContextMenuStrip.Items[i].Enabled = true;
				boundGrid.ContextMenuStrip.Items[i].Visible = true;
			}
			// there might be this special menu when we are clicking the column split control
			// leave the usual matters as usual by hidding the columns option.
			if (isUsualMenu_)
				menuItemColumns.Visible = false;
			else
			{
				// When the menu opens without a preceding grid mouse-down, every item after the
				// first, Columns..., is hidden.
				for (int k = 1; k < boundGrid.ContextMenuStrip.Items.Count; k++)
				{
					boundGrid.ContextMenuStrip.Items[k].Visible = false;
				}
			}
			// if the grid is empty, disable all menus
			if (gridDataTable_.Rows.Count == 0 || gridDataTable_.Columns.Count == 0)
			{
				// Separators keep their state, every other item is disabled, and the remaining
				// checks are skipped.
				for (i = 0; i < boundGrid.ContextMenuStrip.Items.Count; i++)
					if (!boundGrid.ContextMenuStrip.Items[i].GetType().Equals(typeof(ToolStripSeparator)))
						boundGrid.ContextMenuStrip.Items[i].Enabled = false;
				return;
			}
			bool b = true;
			if (boundGrid.FocusedCell is GroupRowCell)
				b = false;

            // The same rule governs copying the focused cell, and read-only mode also disables
            // bookmarking.
            menuItemAddBookmark.Enabled = CheckEnableBookmark();
            
            if (Common.Model.ReadOnlyMode) 
				menuItemAddBookmark.Enabled = false;
			
			menuItemCopyFocused.Enabled = CheckEnableBookmark();
			menuItemCopyAllSelected.Enabled = b;
         
            // Stepping through hits is possible only while a hit list is stored in the tag.
            if (boundGrid.Tag != null)
			{
				menuItemFindNext.Enabled = true;
				menuItemFindPrev.Enabled = true;
			}
			else
			{
    			menuItemFindNext.Enabled = false;
				menuItemFindPrev.Enabled = false;
			}
		}

		/// <summary>
		/// Select grid columns
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemColumns_Click(object sender, System.EventArgs e)
		{
			ArrayList columns = new ArrayList();
			foreach (Column c in boundGrid.Columns)
				// assure that checkbox columns are not edited
				if (c.CellType != typeof(CheckBoxCell))
					columns.Add(c);
			
			// Check box columns are left out, so the dialog can neither hide nor move the check
			// state column.
			columnEditorDialog_ = new ColumnEditorDialog((Column[])(columns.ToArray(typeof(Column))));
			columnEditorDialog_.ColumnsChanged += new ColumnEditorDialog.ColumnsChangedEventHandler(columnEditorDialog_ColumnsChanged);
			columnEditorDialog_.ShowDialog(this);
		}

		/// <summary>
		/// Copy the focused cell to the clipboard
		/// </summary>
		private void menuItemCopyFocused_Click(object sender, System.EventArgs e)
		{
			// Group, check box and stream reference cells are not copied.
			if (boundGrid.FocusedCell != null &&
				!(boundGrid.FocusedCell is GroupRowCell) &&
				!(boundGrid.FocusedCell is CheckBoxCell) &&
				DataType.StreamReference != (boundGrid.FocusedCell.DataValue as Cell).DataType)
			{
				try
				{
                    // fix the newline with white characters before export (so it will be the same as Ctrl-C content after paste) 
                    Clipboard.SetDataObject(((boundGrid.FocusedCell.DataValue as Cell).ToString())
                        .Replace("\n"," "), true);
				}
				catch (Exception ex)
				{
					Trace.WriteLine(this, ex.Message);
				}
			}
		}

		private void menuItemCopyAllSelected_Click(object sender, System.EventArgs e)
		{
            StringBuilder copyText = new StringBuilder(0);
                
			// for all rows which are selected
			foreach (System.Data.DataRowView rowView in this.boundGrid.SelectedDataSourceItems)
			{
				System.Data.DataRow dataRow = rowView.Row;
                // do not copy the initial boolean field
				for (int x = 1; x < gridDataTable_.Columns.Count; x++)
                {
                    // have a string representation of all cells copied on the clipboard.
                    Cell c = dataRow[x] as Cell;
                    // A null cell adds nothing, not even the separating space.
                    if (c==null) 
                        continue;
					// stream, rtf and signature data is not copied as text
					if (c.DataType != DataType.StreamReference
						&& c.DataType != DataType.RtfType
						&& c.DataType != DataType.StartStreamSignature
						&& c.DataType != DataType.StartRtfSignature)
						copyText.Append(' ')
							.Append(c.ToString()
							.Replace("\n", " ")
							);
					else
						copyText.Append(" Data>>");

				}
				copyText.AppendLine();
			}

			try
            {
                // set the text to be copied on the clipboard.
                Clipboard.SetDataObject(copyText.ToString(), true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(this, ex.Message);
            }
		}

		/// <summary>
		/// Bookmark a specific field from the table
		/// </summary>
		private void menuItemAddBookmark_Click(object sender, System.EventArgs e)
		{
			Cell cell = (boundGrid.FocusedCell.DataValue as Cell);
			// to add bookmark create a new bookmark then set it up in the manager
			// so the add bookmark form will get the information to be shown
			Common.BookmarkManager.Bookmark = null;
			Common.BookmarkManager.OnShowBookmarkDialog(GALRALIX.GUI.MWF.GUIFactory.Instance.MainForm,
				CurrentNode, cell);
		}


		/// <summary>
		/// Fit the grid automatically on resize
		/// </summary>
		private void menuItemFitGrid_Click(object sender, System.EventArgs e)
		{
			// show the menu options state
			if (menuItemFitGrid.Checked)
			{
				// Fill mode is applied only in Repopulate, so the grid is rebuilt after the flag
				// changes.
				fitGrid_ = false;
				Repopulate();
				menuItemFitGrid.Checked = false;
			}
			else
			{
				fitGrid_ = true;
				Repopulate();
				menuItemFitGrid.Checked = true;
			}
		}

		/// <summary>
		/// Allow grouping columns (when you drag the column windows appears
		/// with a lot of columns and you can drop one to group)
		/// </summary>
		private void menuItemAllowColumnGroup_Click(object sender, System.EventArgs e)
		{
			// show the menu options state
			if (menuItemAllowColumnGroup.Checked)
			{
				// Hiding the group-by box rebuilds the grid, which drops any grouping. Showing it
				// needs no rebuild.
				boundGrid.GroupByBoxVisible = false;
				menuItemAllowColumnGroup.Checked = false;
				Repopulate();
			}
			else
			{
				boundGrid.GroupByBoxVisible = true;
				menuItemAllowColumnGroup.Checked = true;
			}
		}

		/// <summary>
		/// Select the next found index (the whole search is assembled in one list.
		/// You can select the next detected result. 
		/// </summary>
		private void menuItemFindNext_Click(object sender, System.EventArgs e)
		{
			if (boundGrid.Tag != null)
			{
				List<Cell> foundNum = boundGrid.Tag as List<Cell>;
				// curFindValueNum_ starts at -1, so the first Next selects hit 0, and past the
				// last hit it wraps to 0. Example: with 3 hits, Next from index 2 gives 0.
				if (curFindValueNum_ < foundNum.Count-1)
				{
					curFindValueNum_++;
				}
				else
				{
					curFindValueNum_ = 0;
				}
				Select(foundNum[curFindValueNum_]);
			}
		}

		/// <summary>
		/// Select the previous found index (the whole search is assembled in one list.
		/// You can traverse all found result. 
		/// </summary>
		private void menuItemFindPrev_Click(object sender, System.EventArgs e)
		{
			if (boundGrid.Tag != null)
			{
				List<Cell> foundNum = boundGrid.Tag as List<Cell>;
				// At hit 0, or before any hit, Prev wraps to the last hit. Example: with 3 hits,
				// Prev from 0 gives 2.
				if (curFindValueNum_ > 0)
				{
					curFindValueNum_--;
				}
				else
				{
					curFindValueNum_ = foundNum.Count-1;
				}
				Select(foundNum[curFindValueNum_]);
			}
		}

        /// <summary>
        /// Export the grid only for the selected rows
        /// </summary>
        private void menuItemExportSelected_Click(object sender, System.EventArgs e)
        {
            ExportLibrary.ReportTableNode gridTable = CreateGridFromBoundGrid(true);
            Common.Manager.ExportGrid(gridTable, "");
        }

        /// <summary>
        /// Export the grid. All the current grid will be exported.
        /// </summary>
        private void menuItemExport_Click(object sender, System.EventArgs e)
		{
			// from the current view see what we could export
			ExportLibrary.ReportTableNode gridTable = CreateGridFromBoundGrid(false);

			Common.Manager.ExportGrid(gridTable, "");
		}


		/// <summary>
		/// Update columns collection on the fly - this method is triggered when the grid
		/// columns ediTOr has finished a new col configuration
		/// </summary>
		/// <param name="columns">The new columns to be set</param>
		private void columnEditorDialog_ColumnsChanged(Column[] columns)
		{
			// Recreate the gird columns based on the column dialog settings
			boundGrid.BeginUpdate();
			// RemoveAt shifts later columns down, so i is decremented to test the next one at the
			// same index. Only check box columns survive, and the columns from the dialog are
			// appended after them.
			for (int i = 0; i < boundGrid.Columns.Count; i++)
			{
				if (boundGrid.Columns[i].CellType!=typeof(CheckBoxCell))
				{
					boundGrid.Columns.RemoveAt(i);
					i--;
				}
			}
			foreach (Column c in columns)
				boundGrid.Columns.Add(c);
			boundGrid.EndUpdate();
		}

		private void boundGrid_ModifyCellDisplayValue(object sender, CellDataEventArgs e)
		{
			if (e.Cell != null && e.Cell.GetType() == typeof(CheckBoxCell)) 
			{	
				try
				{	
					// get data row that we checked
					DataRow dataRow = 
						(boundGrid.GetDataSourceItemByRowIndex(e.Cell.Row.Index) as System.Data.DataRowView).Row;
					// The grid row index follows the displayed order, which sorting or grouping
					// can change, so the data row is located by its position in gridDataTable_
					// instead. That position equals the row's position in the table because
					// Repopulate adds rows in table order.
					int rowNum=0;
					// compute parsed index
					foreach (DataRow dr in gridDataTable_.Rows)
					{
						if (dataRow == dr)
							break;
						rowNum++;
					}
					// check on which node to perform the update
					int i=0;
					Table table = CurrentNode as Table;
					foreach (Row rowT in table)
					{
						// found the row
						if (rowNum == i)
						{
							// The value is mapped inversely: false sets the model row to Checked,
							// true to Unchecked.
							rowT.CheckState = (((bool)e.Cell.DataValue)==false ? CheckState.Checked : CheckState.Unchecked);
							// make sure to have the update.
							Common.Manager.ModelRowCheckChanged(CurrentNode);
							break;
						}
						i++;
					}
				}
				catch (Exception eee)
				{
					Trace.WriteLine(eee.Message);
				}
			}
		}

		private void boundGrid_FocusedCellChanged(object sender, CellEventArgs e)
		{
			Column c = boundGrid.FocusedCellColumn;
			if (c != null)
			{
				// if the cell is not Hex Selectable its a group cell or a checkbox cell
				if (c.CellType != typeof(CheckBoxCell) &&
					c.CellType != typeof(GroupRowCell) )
				{
					// unhook not to be catched in a loop
					UnhookFromManager();
					if (boundGrid.FocusedDataSourceItem != null)
					{
						Cell currentCell = c.GetDataValue(boundGrid.FocusedDataSourceItem) as Cell;
						if (currentCell != null && DataType.StreamReference != currentCell.DataType)
						{	
							// change the selected value
							Common.Manager.SelectedValue = currentCell;
							this.Focus();
							Common.Manager.SelectedProperty = null;
							// When the newly focused cell is a search hit, binary hits are shown
							// in the hex view and RTF hits raise the RTF display.
							if (boundGrid.Tag != null && (boundGrid.Tag as List<Cell>).Contains(currentCell))
							{
								if (ModelUtils.IsBinaryType(currentCell.DataType))
								{
									Common.SearchManager.DisplaySearchResInBinary(currentCell);
									Common.HexTextViewManager.TextView.RefreshView();
								}
								else if (currentCell.DataType == DataType.RtfType || currentCell.DataType == DataType.StartRtfSignature)
								{
									Common.SearchManager.OnFoundInRTF();
								}
							}
						}
					}				
					HookToManager();
				}
				// Column and row are reported 1-based, and the column count includes the check box
				// column. Example: the first data column of the first row sits at grid index 1,
				// row 0, and is reported as 2 and 1.
				if (c != null)
					Common.Manager.OnGridCellFocusChanged(boundGrid.Columns.IndexOf(c) + 1,
						boundGrid.FocusedRowIndex + 1);
			}
		}

		private void boundGrid_MouseDown(object sender, MouseEventArgs e)
		{
			// isUsualMenu_ stays true from this mouse-down until mouse-up, which tells the context
			// menu it was opened from the grid.
			isUsualMenu_ = true;
			if (e.Button == MouseButtons.Right)
			{
				// The cell under the pointer gets focus so the menu acts on it. An existing
				// selection is kept only if that cell belongs to it.
				Elegant.Grid.Cell c = boundGrid.GetRenderableFromPoint(new Point(e.X, e.Y)) as Elegant.Grid.Cell;
				if (c != null)
				{
					c.Focus();
					if (!c.Selected)
						boundGrid.ResetSelectionToFocus();
					Refresh();
				}
				else
					return;
			}
		}

		private void boundGrid_MouseUp(object sender, MouseEventArgs e)
		{
			isUsualMenu_=false;
		}

		private void boundGrid_MouseMove(object sender, MouseEventArgs e)
		{			
			Elegant.Grid.Cell cell = boundGrid.GetRenderableFromPoint(new Point(e.X, e.Y)) as Elegant.Grid.Cell;
			// The tool tip changes only when the hovered cell changes. cellowe_ records only
			// String cells, so other cells are checked again on every move.
			if (cellowe_ != cell)
			{
				if (cell == null)
					toolTip_.SetToolTip(this, string.Empty);
				if (cell is TextCell && !(cell.Row is GroupRow))
				{
					Cell newCell = (cell.DataValue as Cell);
					if (newCell != null && DataType.String == newCell.DataType)
					{
						toolTip_.SetToolTip(this, cell.DisplayValue.ToString());
						cellowe_ = cell;
					}
				}
			}
		}

		private void boundGrid_ColumnVisibleChanged(object sender, ColumnEventArgs e)
		{
		}

		private void boundGrid_ColumnWidthChanged(object sender, ColumnEventArgs e)
		{
		}
		
		private void boundGrid_Columns_CollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
		}

		private void boundGrid_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// avoid losing cell focus and selection some how
			if ((e.KeyCode == Keys.Up && boundGrid.FocusedRowIndex == 0) || 
				(e.KeyCode == Keys.Down && boundGrid.FocusedRowIndex == this.gridDataTable_.Rows.Count-1))
			{
				// do nothing
				return;
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Colors cells background in grid. This is needed for a pretty grid.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void boundGrid_ModifyCellStyle(object sender, ModifyCellStyleEventArgs e)
		{
			if (e.Cell.Row != null)
			{
				// set white to even rows and whitesmoke to the others
				if ((e.Cell.Row.Index % 2) == 0)
				{
					e.Style.BackgroundColor = Color.White;
					return;
				}
			}
			e.Style.BackgroundColor = Color.WhiteSmoke;
		}

		/// <summary>
		/// Fired when user sorted the grid and sortlist has changed
		/// </summary>
		private void boundGrid_SortRuleChanged(object sender, SortRuleEventArgs e)
		{
			// columns have changed so need to save to model
			isDirty_ = true;
			// write settings
			SaveColumnsSettings();
		}
		#endregion

		/// <summary>
		/// For bookmarks never mind what is the focused cell, because it could have been set to other
		/// by a selection invalidade, but we could have right clicked the menu on a valid cell
		/// </summary>
		/// <returns></returns>
		public bool CheckEnableBookmark()
		{
			bool ok = true;
			if (boundGrid.FocusedCell is GroupRowCell)
				return false;
			if (boundGrid.FocusedCell != null && boundGrid.FocusedCell.DataValue != null)
			{
				if (boundGrid.FocusedCell is CheckBoxCell ||
					boundGrid.FocusedCell.Row is GroupRow)
					return false;
				if (boundGrid.FocusedCell.DataValue is Cell)
				{
					Cell newCell = boundGrid.FocusedCell.DataValue as Cell;
					if (DataType.StreamReference == newCell.DataType ||
                        DataType.StartStreamSignature == newCell.DataType)
						ok = false;
				}
			}
			return ok;
		}

		/// <summary>
		/// Repopulate the gird, that is grid gets rebuilt.
		/// </summary>
		public void Repopulate()
		{
            // find the current checked/selected node in Explorer
            TreeItem node = Common.Manager.SelectedNode;
            // call the main populator
            Repopulate(node);
		}

		public delegate void RepopulateHandler(TreeItem node);

		/// <summary>
		/// Populate the grid with a given node. If the node is null or has no columns the grid stays empty
		/// </summary>
        /// <param name="node"></param>
		public void Repopulate(TreeItem node)
		{
            CrossThreadOperation.Invoke(
                Manager.GUIFactory.MainForm,
                () => {
                    // Dropping the tag discards the search hits of the previous content, which
                    // also disables Find Next and Find Prev.
                    this.boundGrid.Tag = null;
                    this.boundGrid.BeginUpdate();
                    this.Clear();
                    // Clear runs before currentNode_ is replaced, so the column settings it saves
                    // go to the node being left, not to the new one.
                    this.currentNode_ = node;
                    this.boundGrid.ColumnsAutoSizeMode = ColumnAutoSizeMode.None;
                    this.gridDataTable_ = new DataTable();

                    // A null node leaves an empty grid with no columns and no rows.
                    if ((object)node == null) {
                        this.boundGrid.EndUpdate();
                        return;
                    }

                    Table table = node as Table;
                    if (table == null) {
                        this.boundGrid.EndUpdate();
                        return;
                    }
                    Model.Data.Header header = table.Header;
                    // no columns, nothing to show
                    if (header.SubItemsCount == 0) {
                        this.boundGrid.EndUpdate();
                        return;
                    }

                    // the first column shows the row check state
                    AddCheckBoxColumn("");
                    foreach (Model.Data.Column headerColumn in header) {
                        DataType dataType = headerColumn.Cell.DataType;
                        if (headerColumn.ColumnType == Model.Data.ColumnType.Link ||
                            dataType == DataType.StartStreamSignature ||
                            dataType == DataType.RtfType ||
                            dataType == DataType.StartRtfSignature)
                            AddLinkColumn(headerColumn.Cell);
                        else if (dataType == DataType.StreamReference)
                            AddImageColumn(headerColumn.Cell);
                        else
                            AddTextColumn(headerColumn.Cell);
                    }

                    this.gridDataTable_.BeginLoadData();
                    foreach (Row rowT in table) {
                        DataRow dataRow = this.gridDataTable_.NewRow();
                        dataRow[0] = rowT.CheckState;
                        int x = 1;
                        foreach (Cell cell in rowT) {
                            dataRow[x] = cell;
                            // A column only grows here, to its widest String or Text cell plus 5
                            // pixels. ToSize truncates, so a measured 57.9 gives 57 and a width of
                            // 62.
                            if (cell.DataType == DataType.String || cell.DataType == DataType.Text) {
                                // widen the column so the text fits
                                using (Graphics g = this.CreateGraphics()) {
                                    TextCellStyle style = GetTextStyle();
                                    Size textSize = g.MeasureString(cell.ToString(), style.TextFont).ToSize();
                                    if (this.boundGrid.Columns[x].Width < textSize.Width + 5)
                                        this.boundGrid.Columns[x].Width = textSize.Width + 5;
                                }
                            } else if (cell.DataType == DataType.StreamReference) {
                                // widen the column so the image fits
                                try {
                                    // An image that fails to load is logged and leaves the column
                                    // width unchanged.
                                    int imageWidth = 0;
                                    using (Image image = cell.ToImage()) {
                                        imageWidth = image.Width;
                                    }
                                    if (this.boundGrid.Columns[x].Width < imageWidth)
                                        this.boundGrid.Columns[x].Width = imageWidth;
                                } catch (ArgumentException ex) {
                                    Trace.WriteLine(string.Format(
                                        "Wrong image detection in ElegantGridControl. Message: {0} Stack: {1}",
                                        ex.Message,
                                        ex.StackTrace));
                                }
                            }
                            x++;
                        }
                        this.gridDataTable_.Rows.Add(dataRow);
                    }

                    if (fitGrid_)
                        this.boundGrid.ColumnsAutoSizeMode = ColumnAutoSizeMode.Fill;

                    // Saved settings are applied after the widths are measured, so stored widths,
                    // visibility, order and sorting override the measured ones.
                    ReadColumnsSettings();
                    this.boundGrid.EndUpdate();
                    this.gridDataTable_.EndLoadData();
                    this.boundGrid.SetDataBinding(this.gridDataTable_, "");
                    // This is cleared last so nothing done while rebuilding is saved as a user
                    // change.
                    isDirty_ = false;
                }
            );
        }

        /// <summary>
        /// Reset grid so all entries are cleared.
        /// </summary>
        public void Clear()
        {
			CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm, () =>
                {
					// Marking dirty lets SaveColumnsSettings write the current node's settings
					// before its columns and sort rules are cleared. The flag is reset afterwards
					// so the clearing itself is not saved.
					this.isDirty_ = true;
					this.SaveColumnsSettings();
					// The grid leaves the node, so a later fill saves nothing over its settings.
					this.currentNode_ = null;

					this.boundGrid.Columns.Clear();
					this.boundGrid.SortRules.Clear();
					this.boundGrid.SortGroupCount = 0;
					if (this.DataBindings != null) {
						this.DataBindings.Clear();
						this.boundGrid.SetDataBinding(new DataTable(), string.Empty);
						this.DataBindings.Clear();
                    }
					isDirty_ = false;
                }
            );
        }

		/// <summary>
		/// Save columns settings. No direct call to grid since the function can be called from other thread.
        /// When user changes sort or selects/unselects columns, the settings are saved in the view
		/// </summary>
		public void SaveColumnsSettings()
		{
			// This writes only while isDirty_ is set and the current node is a table. The flag is
			// reset afterwards, so each change is saved once.
			CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm, () =>
			{
				// do not save settings if we are in the middle of repopulation
				if (isDirty_)
				{
					// do not parse the node if its not existend anymore
					if (this.currentNode_ != null &&
						this.currentNode_.Meaning == Meaning.Table)
					{	
						// The list of column configurations
						ArrayList columnSettings = new ArrayList();
						// The saved list follows grid column order without the check box column,
						// and ReadColumnsSettings uses each entry's position to restore that
						// order. A column without a sort rule is saved as not sorted and not
						// ascending.
						foreach (Column gridColumn in boundGrid.Columns)
						{
							if (typeof(CheckBoxCell) != gridColumn.CellType)
							{
								IEnumerator enumer = this.boundGrid.SortRules.GetEnumerator();
								SortRule sortRule = null;
								while (enumer.MoveNext())
								{
									SortRule rule = enumer.Current as SortRule;
									if (string.Equals(gridColumn.DataPropertyName, rule.Column.DataPropertyName))
									{
										sortRule = rule;
										break;
									}
								}
								bool isSorted = sortRule != null;
								bool ascending = false;
								if (isSorted)
									ascending = sortRule.Direction == SortDirection.Ascending;
								Model.Data.GridColumnSettings gcs = new Model.Data.GridColumnSettings(
									gridColumn.DataPropertyName,
									gridColumn.Width,
									gridColumn.Visible,
									isSorted,
									ascending);
								columnSettings.Add(gcs);
							}
						}
						// save to node
						Common.View.AddNodeSettings(this.currentNode_, columnSettings);
					}
					isDirty_ = false;
				}
			});
		}

		/// <summary>
		/// Read the settings for columns from the view
		/// </summary>
		public void ReadColumnsSettings()
		{
			CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm, () =>
			{
				// Without stored settings, the widths measured from content stay.
				ArrayList columnSettings = Common.View.GridColumnsSettings(this.currentNode_);
				if (columnSettings == null)
					return;
				this.boundGrid.BeginUpdate();
				this.boundGrid.SortRules.Clear();
				foreach (Model.Data.GridColumnSettings settings in columnSettings) {
					// UniqueName is the DataPropertyName saved by SaveColumnsSettings, so a
					// setting finds its column by data index whatever the column's current
					// position.
					Column column = this.boundGrid.Columns.FindByDataPropertyName(settings.UniqueName);
					column.Width = settings.Width;
					column.Visible = settings.Visible;
					if (settings.IsSortedColumn) {
						this.boundGrid.SortRules.Add(new SortRule(column,
							settings.Ascending ? SortDirection.Ascending : SortDirection.Descending));
					}
					// Saved settings leave out the check box column, so a setting at list index k
					// belongs at grid index k + 1. Example: the third saved column (k = 2) is
					// moved to grid index 3 if it sits elsewhere.
					if (this.boundGrid.Columns.IndexOf(column) - 1 != columnSettings.IndexOf(settings)) {
						this.boundGrid.Columns.Remove(column);
						this.boundGrid.Columns.Insert(columnSettings.IndexOf(settings) + 1, column);
					}
				}
				this.boundGrid.EndUpdate();
			});
		}


		/// <summary>
		/// Select a cell in the grid
		/// This is called from selected value changed
		/// </summary>
		/// <param name="val"></param>
		public void Select(AbstractItemModel val)
		{
			// Binary values are never selected here. The first matching cell that is not already
			// focused gets focus and selection. A match that is already focused is passed over and
			// the scan goes on.
			if (val!=null && !ModelUtils.IsBinaryType(val.DataType))
			{
				foreach (DataRow dataRowFromGrid in gridDataTable_.Rows)
				{
					// cnt indexes the grid column, and the data row is read through the column's
					// DataPropertyName, which names its data column.
					for (int cnt = 0; cnt < boundGrid.Columns.Count; cnt++)
					{
						Column ownerColumn = boundGrid.Columns[cnt];
						if (ownerColumn.CellType != typeof(CheckBoxCell))
						{
							// get the cell rendered
							Cell cellFromGrid = dataRowFromGrid[ownerColumn.DataPropertyName] as Cell;
							// A null cell ends the whole scan, not just the row.
							if (cellFromGrid == null)
								return;
							if (((object)val).Equals(cellFromGrid))
							{
								if (boundGrid.FocusedCellColumn != ownerColumn ||
									boundGrid.FocusedDataSourceItem != dataRowFromGrid)
								{
									boundGrid.FocusedDataSourceItem = dataRowFromGrid;
									boundGrid.FocusedCellColumn = ownerColumn;	
									boundGrid.ResetSelectionToFocus();
									boundGrid.Refresh();
									return;
								}
							}
						}
					}
				}
			}
		}
		#region Export helper

		/// <summary>
		/// Append all rows to grid
		/// </summary>
		/// <param name="grid"> </param>
		/// <param name="columnIndexes"> </param>
		private void AppendAllRows(
			ExportLibrary.ReportTableNode grid,
			List<int> columnIndexes)
		{
			for (int i = 0; i < gridDataTable_.Rows.Count; i++)
			{
				// Rows are taken by grid row index, so the export follows the grid's displayed
				// order. An item that is not a DataRowView is skipped.
				object dataSourceItem = boundGrid.GetDataSourceItemByRowIndex(i);
				if (dataSourceItem != null && dataSourceItem is DataRowView)
				{
					DataRow dataRow = (dataSourceItem as DataRowView).Row;
					ExportLibrary.ReportRow reportRow = new ExportLibrary.ReportRow();
					grid.Rows.Add(reportRow);
					foreach (int ColumnIndex in columnIndexes)
					{
						Cell cell = dataRow.ItemArray[ColumnIndex] as Cell;
						reportRow.Values.Add(cell == null ? new ExportLibrary.ReportCell(string.Empty) : new ExportLibrary.ReportCell(cell.ToString(), cell));
					}
				}
			}
		}

		/// <summary>
		/// Append all selected rows
		/// </summary>
		/// <param name="grid"> </param>
		/// <param name="columnIndexes"> </param>
		private void AppendSelectedRows(
			ExportLibrary.ReportTableNode grid,
			List<int> columnIndexes)
		{
			// Only the rows selected in the grid are exported, in the order the grid returns them.
			foreach (object rowView in this.boundGrid.SelectedDataSourceItems)
			{
				if (rowView != null && rowView is DataRowView)
				{
					DataRow dataRow = (rowView as DataRowView).Row;
					ExportLibrary.ReportRow reportRow = new ExportLibrary.ReportRow();
					grid.Rows.Add(reportRow);
					foreach (int ColumnIndex in columnIndexes)
					{
						Cell cell = dataRow.ItemArray[ColumnIndex] as Cell;
						reportRow.Values.Add(cell == null ? new ExportLibrary.ReportCell(string.Empty) : new ExportLibrary.ReportCell(cell.ToString(), cell));
					}
				}
			}
		}

		/// <summary>
		/// Create a grid
		/// </summary>
		/// <param name="selectedRowsOnly"> </param>
		/// <returns></returns>
		private ExportLibrary.ReportTableNode CreateGridFromBoundGrid(bool selectedRowsOnly)
		{
			ExportLibrary.ReportTableNode grid = new ExportLibrary.ReportTableNode();
			List<int> columnOffsets = new List<int>();
			for (int i = 0; i < boundGrid.Columns.Count; i++)
			{
				Column column = boundGrid.Columns[i];
				if (column.CellType != typeof(CheckBoxCell))
				{
					// trick: the dataPropertyName is set to be the index of the expected column
					// in the data table. So when exporting we should use that column not all
					int columnIndex = -1;
					// Only columns whose DataPropertyName is a number are exported. That number
					// indexes gridDataTable_, so the right data column is used even if the grid
					// order has changed.
					if (Int32.TryParse(column.DataPropertyName, out columnIndex))
					{
						grid.Columns.Add(new ExportLibrary.ReportColumn(column.HeaderText));
						columnOffsets.Add(columnIndex);
					}
				}
			}
			if (selectedRowsOnly)
			{
				AppendSelectedRows(grid, columnOffsets);
			}
			else
			{
				AppendAllRows(grid, columnOffsets);
			}
			return grid;
		}
		#endregion

		#region Grid default settings and grid columns/rows modification

		/// <summary>
		/// When a node is checked the check column of the grid
		/// has to follow the check state of the rows
		/// of the current node
		/// </summary>
		private void CheckColumnUpdate()
		{
			Table table = CurrentNode as Table;
			if (table != null)
			{
				int i = 0;
				foreach (Row rowT in table)
				{
					// This relies on gridDataTable_ holding one row per table row in the same
					// order, as Repopulate builds it. Only column 0, the check state, is
					// rewritten.
					gridDataTable_.Rows[i][0] = rowT.CheckState;
					i++;
				}
			}
		}

		// Init events (encapsulta also with other methods)
		private CheckBoxCellStyle GetCheckBoxStyle()
		{
			return new CheckBoxCellStyle() { AllowEdit = true };
		}

		private CellStyle GetImageStyle()
		{
			return new CellStyle()
			{
				AllowEdit = false,
				CustomContentViewerType = typeof(CellImageContentViewer)
			};
		}

		private TextCellStyle GetLinkStyle()
		{
			return new TextCellStyle()
			{
				AllowEdit = false,
				CustomContentViewerType = typeof(CellLinkContentViewer),
				TextColor = Color.Blue,
				HoveredTextColor = Color.CornflowerBlue,
				TextFont = new Font(this.Font, FontStyle.Underline)
			};
		}

		/// <summary>
		/// This is some default text style
		/// </summary>
		/// <returns></returns>
		private TextCellStyle GetTextStyle()
		{
			return new TextCellStyle()
			{
				AllowEdit = false,
				SelectedTextColor = Color.White,
				InactiveSelectedTextColor = Color.Black,
				TextTrimming = StringTrimming.EllipsisCharacter,
				CustomContentViewerType = typeof(CellTextContentViewer)
			};
		}

		private int GetColumnWidth(string title)
		{
			// The width is the measured title plus 5 pixels. Convert.ToInt32 rounds, so 42.6
			// becomes 43 and the width 48.
			Graphics g = this.CreateGraphics();
			TextCellStyle style = this.GetTextStyle();
			int stringWidth = Convert.ToInt32
					(g.MeasureString(title, style.TextFont).Width) + 5;
			g.Dispose();
			return stringWidth;
		}

		// These are column types standard options before we might add them
		// to grid with a column style.
		private void AddCheckBoxColumn(string title)
		{
			Column checkBoxColumn = new Column();
			checkBoxColumn.CellType = typeof(CheckBoxCell);
			checkBoxColumn.CellStyles.Add(GetCheckBoxStyle());
			checkBoxColumn.HeaderText = " ";
			checkBoxColumn.AllowResizing = false;
			checkBoxColumn.AllowSorting = false;
			// In Fill mode the small weight keeps the check box column narrow.
			checkBoxColumn.FillWeight = 2;
			checkBoxColumn.MinimumWidth = 20;
			checkBoxColumn.Width = 20;
			// The DataPropertyName is the column's position at creation, so grid column n and
			// gridDataTable_ column n share the name "n". The check box column is always "0" and
			// the first data column "1". Export parses this name back to a data table index.
			checkBoxColumn.DataPropertyName = boundGrid.Columns.Count.ToString();
			boundGrid.Columns.Add(checkBoxColumn);

			DataColumn dtCol = new DataColumn(checkBoxColumn.DataPropertyName, typeof(bool));
			gridDataTable_.Columns.Add(dtCol);
		}

		private void AddTextColumn(Cell cell)
		{
			Column textColumn = new Column();
			textColumn.CellType = typeof(TextCell);
			textColumn.CellStyles.Add(GetTextStyle());
			textColumn.HeaderText = cell.ToString();
			textColumn.Width = GetColumnWidth(cell.ToString());
			textColumn.MinimumWidth = 30;
			textColumn.DataPropertyName = boundGrid.Columns.Count.ToString();
			boundGrid.Columns.Add(textColumn);
			// add to the necesary mapping for the datatable
			DataColumn dtCol = new DataColumn(textColumn.DataPropertyName, typeof(Cell));
			gridDataTable_.Columns.Add(dtCol);
		}

		private void AddImageColumn(Cell cell)
		{
			Column imageColumn = new Column();
			imageColumn.CellType = typeof(ImageCell);
			imageColumn.CellStyles.Add(GetImageStyle());
			imageColumn.HeaderText = cell.ToString();
			imageColumn.MinimumWidth = 30;
			imageColumn.Width = GetColumnWidth(cell.ToString());
			imageColumn.DataPropertyName = boundGrid.Columns.Count.ToString();
			boundGrid.Columns.Add(imageColumn);
			// add to the necesary mapping for the datatable
			DataColumn dtCol = new DataColumn(imageColumn.DataPropertyName, typeof(Cell));
			gridDataTable_.Columns.Add(dtCol);
		}

		private void AddLinkColumn(Cell cell)
		{
			Column linkColumn = new Column();
			linkColumn.CellType = typeof(TextCell);
			linkColumn.CellStyles.Add(GetLinkStyle());
			linkColumn.HeaderText = cell.ToString();
            linkColumn.Width = GetColumnWidth(cell.ToString());
			linkColumn.MinimumWidth = 30;
			linkColumn.DataPropertyName = boundGrid.Columns.Count.ToString();
			boundGrid.Columns.Add(linkColumn);
			// add to the necesary mapping for the datatable
			DataColumn dtCol = new DataColumn(
				linkColumn.DataPropertyName,
				typeof(Cell));
			gridDataTable_.Columns.Add(dtCol);
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnhookFromSearchManager();
				UnhookFromManager();
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem menuItemColumns;
		private System.Windows.Forms.ToolStripMenuItem menuItemCopyFocused;
		private System.Windows.Forms.ToolStripMenuItem menuItemCopyAllSelected;
		private System.Windows.Forms.ToolStripMenuItem menuItemAddBookmark;
		private System.Windows.Forms.ToolStripMenuItem menuItemFitGrid;
		private System.Windows.Forms.ToolStripMenuItem menuItemAllowColumnGroup;
		private System.Windows.Forms.ToolStripMenuItem menuItemFindNext;
		private System.Windows.Forms.ToolStripMenuItem menuItemFindPrev;
		private System.Windows.Forms.ToolStripMenuItem menuItemExport;
		private System.Windows.Forms.ToolStripMenuItem menuItemExportSelected;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.boundGrid = new Elegant.Grid.BoundGridControl();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemColumns = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFitGrid = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemAllowColumnGroup = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemCopyFocused = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemCopyAllSelected = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemExport = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemExportSelected = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemAddBookmark = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemFindNext = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFindPrev = new System.Windows.Forms.ToolStripMenuItem();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.boundGrid)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// boundGrid
			// 
			this.boundGrid.BackColor = System.Drawing.Color.WhiteSmoke;
			this.boundGrid.ContextMenuStrip = this.contextMenuStrip1;
			this.boundGrid.DataMember = null;
			this.boundGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.boundGrid.GroupByBoxInfoTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.boundGrid.HorizontalScrollBarEnabled = false;
			this.boundGrid.HorizontalScrollBarVisible = false;
			this.boundGrid.Location = new System.Drawing.Point(0, 0);
			this.boundGrid.Name = "boundGrid";
			this.boundGrid.Size = new System.Drawing.Size(788, 474);
			this.boundGrid.TabIndex = 0;
			this.boundGrid.VerticalScrollBarEnabled = false;
			this.boundGrid.VerticalScrollBarVisible = false;
			this.boundGrid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.boundGrid_MouseMove);
			this.boundGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.boundGrid_MouseDown);
			this.boundGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.boundGrid_KeyDown);
			this.boundGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.boundGrid_MouseUp);
			this.boundGrid.ColumnWidthChanged += new Elegant.Grid.ColumnEventHandler(this.boundGrid_ColumnWidthChanged);
			this.boundGrid.FocusedCellChanged += new Elegant.Grid.CellEventHandler(this.boundGrid_FocusedCellChanged);
			this.boundGrid.ColumnVisibleChanged += new Elegant.Grid.ColumnEventHandler(this.boundGrid_ColumnVisibleChanged);
			this.boundGrid.ModifyCellStyle += new Elegant.Grid.ModifyCellStyleEventHandler(this.boundGrid_ModifyCellStyle);
			this.boundGrid.ModifyCellDisplayValue += new Elegant.Grid.CellDataEventHandler(this.boundGrid_ModifyCellDisplayValue);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemColumns,
            this.menuItemFitGrid,
            this.menuItemAllowColumnGroup,
            this.toolStripSeparator1,
            this.menuItemCopyFocused,
            this.menuItemCopyAllSelected,
            this.toolStripSeparator2,
            this.menuItemExport,
            this.menuItemExportSelected,
            this.toolStripSeparator3,
            this.menuItemAddBookmark,
            this.toolStripSeparator4,
            this.menuItemFindNext,
            this.menuItemFindPrev});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(215, 248);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// menuItemColumns
			// 
			this.menuItemColumns.Name = "menuItemColumns";
			this.menuItemColumns.Size = new System.Drawing.Size(214, 22);
			this.menuItemColumns.Text = "Columns...";
			this.menuItemColumns.Click += new System.EventHandler(this.menuItemColumns_Click);
			// 
			// menuItemFitGrid
			// 
			this.menuItemFitGrid.Name = "menuItemFitGrid";
			this.menuItemFitGrid.Size = new System.Drawing.Size(214, 22);
			this.menuItemFitGrid.Text = "Fit Grid";
			this.menuItemFitGrid.Click += new System.EventHandler(this.menuItemFitGrid_Click);
			// 
			// menuItemAllowColumnGroup
			// 
			this.menuItemAllowColumnGroup.Name = "menuItemAllowColumnGroup";
			this.menuItemAllowColumnGroup.Size = new System.Drawing.Size(214, 22);
			this.menuItemAllowColumnGroup.Text = "Allow Group Sorting";
			this.menuItemAllowColumnGroup.Click += new System.EventHandler(this.menuItemAllowColumnGroup_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(211, 6);
			// 
			// menuItemCopyFocused
			// 
			this.menuItemCopyFocused.Name = "menuItemCopyFocused";
			this.menuItemCopyFocused.Size = new System.Drawing.Size(214, 22);
			this.menuItemCopyFocused.Text = "Copy Focused Cell";
			this.menuItemCopyFocused.Click += new System.EventHandler(this.menuItemCopyFocused_Click);
			// 
			// menuItemCopyAllSelected
			// 
			this.menuItemCopyAllSelected.Name = "menuItemCopyAllSelected";
			this.menuItemCopyAllSelected.Size = new System.Drawing.Size(214, 22);
			this.menuItemCopyAllSelected.Text = "Copy Selected Rows";
			this.menuItemCopyAllSelected.Click += new System.EventHandler(this.menuItemCopyAllSelected_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(211, 6);
			// 
			// menuItemExport
			// 
			this.menuItemExport.Name = "menuItemExport";
			this.menuItemExport.Size = new System.Drawing.Size(214, 22);
			this.menuItemExport.Text = "Export to CSV";
			this.menuItemExport.Click += new System.EventHandler(this.menuItemExport_Click);
			// 
			// menuItemExportSelected
			// 
			this.menuItemExportSelected.Name = "menuItemExportSelected";
			this.menuItemExportSelected.Size = new System.Drawing.Size(214, 22);
			this.menuItemExportSelected.Text = "Export Selected Rows to CSV";
			this.menuItemExportSelected.Click += new System.EventHandler(this.menuItemExportSelected_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(211, 6);
			// 
			// menuItemAddBookmark
			// 
			this.menuItemAddBookmark.Name = "menuItemAddBookmark";
			this.menuItemAddBookmark.Size = new System.Drawing.Size(214, 22);
			this.menuItemAddBookmark.Text = "Add Bookmark...";
			this.menuItemAddBookmark.Click += new System.EventHandler(this.menuItemAddBookmark_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(211, 6);
			// 
			// menuItemFindNext
			// 
			this.menuItemFindNext.Name = "menuItemFindNext";
			this.menuItemFindNext.Size = new System.Drawing.Size(214, 22);
			this.menuItemFindNext.Text = "SearchNext";
			this.menuItemFindNext.Click += new System.EventHandler(this.menuItemFindNext_Click);
			// 
			// menuItemFindPrev
			// 
			this.menuItemFindPrev.Name = "menuItemFindPrev";
			this.menuItemFindPrev.Size = new System.Drawing.Size(214, 22);
			this.menuItemFindPrev.Text = "SearchPrev";
			this.menuItemFindPrev.Click += new System.EventHandler(this.menuItemFindPrev_Click);
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Title = "Save grid data as ...";
			// 
			// ElegantGridControl
			// 
			this.Controls.Add(this.boundGrid);
			this.Name = "ElegantGridControl";
			this.Size = new System.Drawing.Size(788, 474);
			((System.ComponentModel.ISupportInitialize)(this.boundGrid)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
    }

}

/*
 * Shows the name/value pairs of whatever the shared manager reports as selected (a node, bookmark
 * or attachment) or is told to show (a table or property set) in a two-column, read-only grid
 * inside a dockable window. The constructor subscribes to manager, model-pool and search events. A
 * model switch re-attaches the database handlers, and opening, creating or closing a database
 * attaches or detaches the bookmark handlers. Every change ends in one of the two Repopulate
 * overloads. Each overload clears the grid and binds a fresh DataTable of cell objects, skipping
 * internal properties. Grid selection and Common.Manager.SelectedProperty are kept in step in both
 * directions, with an equality guard so they do not keep re-triggering each other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using Model.Data;
using Model.Data.Storage;
using GALRALIX.Search;
using Elegant.Grid;
using System.ComponentModel;

namespace GALRALIX
{
    public partial class DockContentProperties : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        public delegate void PopulateHandler(Table property);

        public DockContentProperties()
        {
            // Assigned before InitializeComponent creates the grid control and its columns.
            GridLicenser.LicenseKey = "<ELEGANT_GRID_LICENSE_KEY>";
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            HookToManager();

            // Database events are attached only here, when the model pool switches models, not
            // directly in the constructor.
            Common.ModelPool.ModelSwitched += Common_ModelSwitched;

            //
            // Hook to our events
            //
            this.KeyDown += new KeyEventHandler(DockContentProperties_KeyDown);
            // The grid gets the same key handler as the form, so Ctrl+Tab works while the grid has
            // focus.
            this.propertyGrid.KeyDown += new KeyEventHandler(DockContentProperties_KeyDown);
            Common.SearchManager.FoundInProperties += SearchManager_FoundInProperties;
            Common.SearchManager.HideSearchResultsChanged += SearchManager_HideSearchResults;
            InitResourses();
        }

        private void Common_ModelSwitched(IStorageModel model)
        {
            // Removing before adding keeps each handler attached at most once to the current
            // Common.Model, since removing a delegate that is not attached does nothing.
            UnhookFromModel();
            HookToModel();
        }

        private void InitResourses()
        {
            // Menu images are looked up by resource name at run time rather than set by the
            // designer.
            menuItemCopy.Image = Common.ResourceManager.GetImage("ToolbarXP.Copy.ico");
            menuItemAddBookmark.Image = Common.ResourceManager.GetImage("MainMenu.Bookmark_add.ico");
        }

        #region Utils

        /// <summary>
        /// Hooks to manager.
        /// </summary>
        private void HookToManager()
        {
            Common.Manager.SelectedNodeChanged += Manager_SelectedNodeChanged;
            Common.Manager.SelectedBookmarkChanged += Manager_SelectedBookmarkChanged;
            Common.Manager.SelectedAttachmentChanged += Manager_SelectedAttachmentChanged;
            Common.Manager.SelectedProperyChanged += Manager_SelectedProperyChanged; ;
            Common.Manager.ShowProperties += Manager_ShowProperties;
            Common.Manager.ShowPropertiesEx += Manager_ShowPropertiesEx;
            Common.Manager.SettingsChanged += Manager_SettingsChanged;
        }

        /// <summary>
        /// Hooks to the form events.
        /// </summary>
        private void HookToEvents()
        {
            Resize += DockContentProperties_Resize;
        }

        private void HookToModel()
        {
            Common.Model.DatabaseOpened += Model_DatabaseOpened;
            Common.Model.DatabaseSaved += Model_DatabaseSaved;
            Common.Model.DatabaseCreated += Model_DatabaseCreated;
            Common.Model.DatabaseClosing += Model_DatabaseClosing;
        }

        private void UnhookFromModel()
        {
            Common.Model.DatabaseOpened -= Model_DatabaseOpened;
            Common.Model.DatabaseSaved -= Model_DatabaseSaved;
            Common.Model.DatabaseCreated -= Model_DatabaseCreated;
            Common.Model.DatabaseClosing -= Model_DatabaseClosing;
        }


        /// <summary>
        /// Hooks to the bookmark events of the model.
        /// </summary>
        private void HookToView()
        {
            // Attached when a database is opened or created and detached when it is closing, so
            // bookmark edits refresh the grid only while a database is open.
            Common.Model.Components.Bookmarks.BookmarkAdded += View_BookmarkAdded;
            Common.Model.Components.Bookmarks.BookmarkUpdated += View_BookmarkUpdated;
            Common.Model.Components.Bookmarks.BookmarkDeleted += View_BookmarkDeleted;
        }

        private void UnhookFromView()
        {
            Common.Model.Components.Bookmarks.BookmarkAdded -= View_BookmarkAdded;
            Common.Model.Components.Bookmarks.BookmarkUpdated -= View_BookmarkUpdated;
            Common.Model.Components.Bookmarks.BookmarkDeleted -= View_BookmarkDeleted;
        }

        #endregion

        #region Model event handlers

        /// <summary>
        /// Handles the DatabaseOpened event of the Model control.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        private void Model_DatabaseOpened(string fileName)
        {
            // Unlike Model_DatabaseCreated, opening does not clear the grid first; only the
            // bookmark handlers are attached.
            HookToView();
        }

        /// <summary>
        /// Handles the DatabaseSaved event of the Model control.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        private void Model_DatabaseSaved(string fileName)
        {
        }

        /// <summary>
        /// Handles the DatabaseCreated event of the Model control.
        /// </summary>
        /// <param name="filename">The filename.</param>
        private void Model_DatabaseCreated(string filename)
        {
            // Clears any rows left from the previous database before listening to the new one's
            // bookmarks.
            Clear();
            HookToView();
        }

        /// <summary>
        /// Handles the DatabaseClosing event of the Model control.
        /// </summary>
        private void Model_DatabaseClosing()
        {
            // Clearing also resets Common.Manager.SelectedProperty, so no property of the closing
            // database stays selected.
            Clear();
            UnhookFromView();
        }

        #endregion

        #region Form event handlers

        private void DockContentProperties_Resize(object sender, EventArgs args)
        {
        }

        #endregion

        #region Common event handlers

        private void Manager_SelectedNodeChanged(object sender, EventArgs args)
        {
            // bookmarkEnabled is read by propertyPopup_Opening to enable "Add bookmark". It
            // becomes true only when a node is selected and the model is not read-only. Selecting
            // an attachment sets it to false, and selecting a bookmark leaves it unchanged.
            bookmarkEnabled = (Common.Manager.SelectedNode != null);
            if (Common.Model.ReadOnlyMode)
            {
                bookmarkEnabled = false;
            }
            if (Common.Manager.SelectedNode != null)
            {
                Repopulate(Common.Manager.SelectedNode.Properties);
            }
            else
            {
                // The typed null local selects the Properties overload of Repopulate, which clears
                // the grid and returns without binding rows.
                Properties props = null;
                Repopulate(props);
            }
        }

        private void Manager_SelectedProperyChanged(object sender, EventArgs e)
        {
            if (Common.Manager.SelectedProperty != null)
            {
                // The data source is the DataTable bound by Repopulate, and column 1 holds the
                // value cell object itself, so rows are matched by object.Equals against the
                // selected property. The first match wins, and nothing changes if no row matches
                // or the grid has no DataTable bound.
                DataTable grid = this.propertyGrid.DataSource as DataTable;
                DataRow dr = null;
                if (grid != null)
                {
                    bool found = false;
                    foreach (DataRow d in grid.Rows)
                    {
                        if (object.Equals(d.ItemArray[1] as PropertyCell, Common.Manager.SelectedProperty))
                        {
                            dr = d;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        // The old selection is cleared and the grid redrawn before the matched row
                        // is selected, leaving only that row selected.
                        this.propertyGrid.ClearSelection();
                        this.propertyGrid.Refresh();
                        this.propertyGrid.SetDataSourceItemSelection(dr, true);
                    }
                }
            }
        }

        private void Manager_SelectedBookmarkChanged(object sender, EventArgs args)
        {
            if (Common.Manager.SelectedBookmark != null)
            {
                Repopulate(Common.Manager.SelectedBookmark.Properties);
            }
            else
            {
                Properties props = null;
                Repopulate(props);
            }
        }

        private void Manager_SelectedAttachmentChanged(object sender, EventArgs args)
        {
            if (Common.Manager.SelectedAttachment != null)
            {
                bookmarkEnabled = false;
                Repopulate(Common.Manager.SelectedAttachment.Properties);
            }
            else
            {
                Properties props = null;
                Repopulate(props);
            }
        }

        private void Manager_ShowProperties(Model.Data.Table property)
        {
            // Show is called first so the window appears even if it was hidden by closing, since
            // HideOnClose is set.
            Show();
            Repopulate(property);
        }

        private void Manager_ShowPropertiesEx(Properties property)
        {
            Show();
            Repopulate(property);
        }

        private void Manager_SettingsChanged(object sender, EventArgs e)
        {
            // Only a repaint is needed for new settings; the bound rows are not rebuilt.
            CrossThreadOperation.Invoke(this, () =>
            {
                propertyGrid.Invalidate();
            });
        }

        #endregion

        #region View event handlers

        /// <summary>
        /// Repopulates the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        private void View_BookmarkAdded(Bookmark node)
        {
            Repopulate(node.Properties);
        }

        /// <summary>
        /// Repopulates the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        private void View_BookmarkUpdated(Bookmark node)
        {
            Repopulate(node.Properties);
        }

        /// <summary>
        /// Clears the properties view.
        /// </summary>
        /// <param name="node">The node.</param>
        private void View_BookmarkDeleted(Bookmark node)
        {
            Properties props = null;
            Repopulate(props);
        }
        #endregion

        #region GUI event handlers

        private void MenuItemCopy_Click(object sender, EventArgs e)
        {
            int focusedRow = propertyGrid.FocusedRowIndex;
            string result = string.Empty;
            // Each selected row becomes one text line made of every column's value, each preceded
            // by a space. For example, a row with name Size and value 10 copies as " Size 10"
            // followed by a newline.
            foreach (DataRowView dataRowView in (object[])propertyGrid.SelectedDataSourceItems)
            {
                DataRow row = dataRowView.Row;
                foreach (Elegant.Grid.Column column in propertyGrid.Columns)
                {
                    result += " " + column.GetDataValue(row).ToString();
                }
                result += Environment.NewLine;
            }
            try
            {
                // Passing true keeps the text on the clipboard after the application exits. Any
                // clipboard failure is reported in a message box instead of being thrown.
                Clipboard.SetDataObject(result, true);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(Manager.GUIFactory.MainForm, ex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void menuItemAddBookmark_Click(object sender, EventArgs e)
        {
            // BookmarkManager.Bookmark is reset to null before the dialog is requested, with this
            // window passed as the caller.
            Common.BookmarkManager.Bookmark = null;
            Common.BookmarkManager.OnShowBookmarkDialog(this);
        }

        private void propertyGrid_Selected(object sender, EventArgs e)
        {
            // Wired to both SelectionChanged and Click, and uses only the first selected row. Its
            // column 1 value cast to PropertyCell becomes Common.Manager.SelectedProperty; the
            // cast gives null when that column holds another Cell type.
            if (propertyGrid.SelectedDataSourceItems.Length > 0)
            {
                System.Data.DataRowView drv = (propertyGrid.SelectedDataSourceItems)[0] as System.Data.DataRowView;
                // The inequality check stops a loop: Manager_SelectedProperyChanged selects a row,
                // which raises SelectionChanged again and would otherwise reassign the same
                // property.
                if (Common.Manager.SelectedProperty != (drv[1] as Model.Data.PropertyCell))
                {
                    Common.Manager.SelectedProperty = (drv[1] as Model.Data.PropertyCell);
                }
            }
        }

        private void propertyGrid_MouseDown(object sender, MouseEventArgs e)
        {
            // isNotHeader is true from mouse-down until mouse-up, and propertyPopup_Opening reads
            // it to decide whether the menu items are shown at all.
            isNotHeader = true;
            if (e.Button == MouseButtons.Right)
            {
                // A right-click outside a cell leaves the selection alone. A right-click on a row
                // that is part of a multi-row selection keeps that selection, so Copy still covers
                // every selected row. Any other right-clicked cell becomes the focus and the only
                // selection.
                Elegant.Grid.Cell cell = this.propertyGrid.GetRenderableFromPoint(new System.Drawing.Point(e.X, e.Y)) as Elegant.Grid.Cell;
                if (cell == null)
                {
                    return;
                }
                if (cell.Selected && this.propertyGrid.SelectedDataSourceItems.Length > 1)
                {
                    return;
                }
                cell.Focus();
                this.propertyGrid.ResetSelectionToFocus();
                this.propertyGrid.Refresh();
            }
        }

        private void propertyGrid_MouseUp(object sender, MouseEventArgs e)
        {
            isNotHeader = false;
        }

        private void propertyPopup_Opening(object sender, CancelEventArgs e)
        {
            // No column and row indicator
            if (isNotHeader)
            {
                // Both items are enabled only when at least one row is selected. "Add bookmark" is
                // then further limited by bookmarkEnabled.
                bool select = false;
                if (this.propertyGrid.SelectedDataSourceItems.Length > 0)
                {
                    select = true;
                }
                SetPopupEnabled(select);

                menuItemAddBookmark.Enabled = bookmarkEnabled;

            }
            else
            {
                // When the flag is false, every item is hidden. SetPopupEnabled makes the items
                // visible again the next time the menu opens with the flag set.
                foreach (ToolStripMenuItem popupMenuItem in propertyPopup.Items)
                {
                    popupMenuItem.Visible = false;
                }
            }
        }

        #endregion

        #region Search

        private void SearchManager_FoundInProperties(List<Model.Data.Cell> values)
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                // The matching cells are kept in the grid's Tag and the window is redrawn.
                // SearchManager_HideSearchResults sets the Tag back to null.
                propertyGrid.Tag = values;
                this.Refresh();
            });
        }

        private void SearchManager_HideSearchResults()
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                propertyGrid.Tag = null;
                this.Refresh();
            });
        }

        #endregion

        private void DockContentProperties_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Tab)
            {
                // Ctrl+Tab asks the manager to change the dock panel tab, always passing 2.
                int number = 2;
                Common.Manager.OnDockPanelTabChanged(number);
            }
        }

        #region Utils

        /// <summary>
        /// Populates the DataGrid using provided properties data.
        /// </summary>
        /// <param name="properties">Properties to display.</param>
        private void Repopulate(Properties properties)
        {
            // The whole rebuild runs through CrossThreadOperation against the main form. The early
            // return for null still passes through finally, so EndUpdate always pairs with
            // BeginUpdate. An exception is only traced, leaving the grid empty or partly built.
            CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm, () =>
            {
                try
                {
                    propertyGrid.BeginUpdate();
                    Clear();
                    if (properties == null)
                    {
                        return;
                    }
                    var grid = new System.Data.DataTable();
                    grid.Columns.Add("Name", typeof(Model.Data.Cell));
                    grid.Columns.Add("Value", typeof(Model.Data.Cell));
                    System.Data.DataRow row;
                    // Each key/value pair becomes one row holding the PropertyCell objects
                    // themselves, not their text. The selection handlers depend on column 1
                    // holding the value cell. A pair is skipped when its value is an internal
                    // property.
                    foreach (KeyValuePair<PropertyCell, PropertyCell> e in properties)
                    {
                        if (Common.AcquisitionManager.IsInternalProperty(e.Value))
                        {
                            continue;
                        }
                        row = grid.NewRow();
                        row["Name"] = e.Key;
                        row["Value"] = e.Value;
                        grid.Rows.Add(row);
                    }
                    propertyGrid.SetDataBinding(grid, "");
                }
                catch (Exception e1)
                {
                    System.Diagnostics.Trace.WriteLine(this, e1.Message);
                }
                finally
                {
                    propertyGrid.EndUpdate();
                }
            });
        }

        private void Repopulate(Model.Data.Table grid)
        {
            CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm, () =>
            {
                try
                {
                    propertyGrid.BeginUpdate();
                    Clear();
                    if (grid == null)
                    {
                        return;
                    }
                    var propGrid = new System.Data.DataTable();
                    propGrid.Columns.Add("Name", typeof(Model.Data.Cell));
                    propGrid.Columns.Add("Value", typeof(Model.Data.Cell));
                    // Only the first two cells of each table row are used, as name and value, and
                    // any further cells are ignored. The index i counts internal cells too, so an
                    // internal cell leaves its column empty instead of shifting the next cell
                    // over. For example, a row [Size, internal] keeps only the name, and a row
                    // whose first two cells are both internal is dropped by the check that
                    // follows.
                    foreach (Model.Data.Row r in grid)
                    {
                        int i = 0;
                        System.Data.DataRow row = propGrid.NewRow();
                        foreach (Model.Data.Cell c in r)
                        {
                            if(!Common.AcquisitionManager.IsInternalProperty(c))
                            {
                                switch (i)
                                {
                                    case 0: row["Name"] = c; break;
                                    case 1: row["Value"] = c; break;
                                }
                            }
                            i++;
                        }
                        if (!row.IsNull("Name") || !row.IsNull("Value"))
                        {
                            propGrid.Rows.Add(row);
                        }
                    }
                    propertyGrid.SetDataBinding(propGrid, "");
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(this, ex.Message);
                }
                finally
                {
                    propertyGrid.EndUpdate();
                }
            });
        }

        private void SetPopupEnabled(bool enabled)
        {
            // Visible is set to true here as well as Enabled, undoing the hiding that
            // propertyPopup_Opening does when isNotHeader is false.
            foreach (ToolStripMenuItem popupMenuItem in propertyPopup.Items)
            {
                popupMenuItem.Enabled = enabled;
                popupMenuItem.Visible = true;
            }
        }

        private void Clear()
        {
            CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm, () =>
            {
                // This clears the form's own Tag, not the grid's Tag that holds search results. An
                // empty DataTable is then bound so the grid shows no rows, and the selected
                // property is reset to null.
                Tag = null;
                propertyGrid.DataBindings.Clear();
                var grid = new System.Data.DataTable();
                propertyGrid.SetDataBinding(grid, "");
                propertyGrid.DataBindings.Clear();
                Common.Manager.SelectedProperty = null;
            });
        }

        #endregion
    }
}

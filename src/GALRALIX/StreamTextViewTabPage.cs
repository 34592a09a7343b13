/*
 * Hosts a StreamTextView as a dockable document page that shows binary values, and ties it to the
 * application's shared managers. The constructor builds and localises the context menu and
 * subscribes to search events. HookToManager and UnhookFromManager attach and detach the manager
 * events, and each model switch moves the database-closing handler onto the current model.
 * Selection and settings changes go through ReDraw, which shows the page only for binary data and
 * then calls Repopulate to refresh the view. Search events from other threads set
 * searchResDisplayed on the UI thread, and that flag gates the Find Next and Find Previous
 * commands.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SessionWrapper = SessionsWrapper;
using Model.Data;
using Model.Data.Storage;
using Model.Data.Utils;

namespace GALRALIX
{
    /// <summary>
    /// Provides convenient interface for editors and view managers.
    /// </summary>
    public class StreamTextViewTabPage : TabViewPage
    {
        #region [///---  DESIGN CONTROLS  ---///]
        /// <summary>
        /// Reference to text view control.
        /// </summary>
        private RennoVia.Controls.StreamTextView streamTextView = new RennoVia.Controls.StreamTextView();
        /// <summary>
        /// These three items are appended to the view's own context menu, after the items it
        /// already holds.
        /// </summary>
        private System.Windows.Forms.MenuItem menuItemAddBookmark;
        private System.Windows.Forms.MenuItem menuItemSearchNext;
        private System.Windows.Forms.MenuItem menuItemSearchPrev;
        /// <summary>
        /// Indicates presence of the search results.
        /// </summary>
        private bool searchResDisplayed;

        public StreamTextViewTabPage()
        {
            InitializeComponent();
            // InitResources relabels the items that InitializeComponent creates, so it must run
            // after it.
            InitResources();
            Init();
        }

        /// <summary>
        /// Appends bookmark, find next (F7) and find previous (F8) items to the view's context menu
        /// and hooks its Popup event, so item states are recomputed each time the menu opens.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuItemAddBookmark = new System.Windows.Forms.MenuItem();
            this.menuItemAddBookmark.Index = -1;
            this.menuItemAddBookmark.Text = "Add Bookmark...";
            this.menuItemAddBookmark.Click += new System.EventHandler(this.menuItemAddBookmark_Click);
            streamTextView.ContextMenu.MenuItems.Add(this.menuItemAddBookmark);

            this.menuItemSearchNext = new System.Windows.Forms.MenuItem();
            menuItemSearchNext.Text = Common.ResourceManager.GetString("TabPage.Menu.FindNext.Text");
            menuItemSearchNext.Click += new System.EventHandler(this.menuItemSearchNext_Click);
            menuItemSearchNext.Shortcut = System.Windows.Forms.Shortcut.F7;
            streamTextView.ContextMenu.MenuItems.Add(this.menuItemSearchNext);

            this.menuItemSearchPrev = new System.Windows.Forms.MenuItem();
            menuItemSearchPrev.Text = Common.ResourceManager.GetString("TabPage.Menu.FindPrev.Text");
            menuItemSearchPrev.Click += new System.EventHandler(this.menuItemSearchPrev_Click);
            menuItemSearchPrev.Shortcut = System.Windows.Forms.Shortcut.F8;
            streamTextView.ContextMenu.MenuItems.Add(this.menuItemSearchPrev);

            streamTextView.ContextMenu.Popup += new System.EventHandler(ContextMenu_Popup);

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            this.Name = "StreamTextViewTabPage";
        }

        /// <summary>
        /// Replaces the menu texts with localised strings; items 0 and 2 are the view's own copy
        /// and select-all entries, addressed by position.
        /// </summary>
        private void InitResources()
        {
            menuItemSearchPrev.Text = Common.ResourceManager.GetString("TabPage.Menu.FindPrev.Text");
            menuItemSearchNext.Text = Common.ResourceManager.GetString("TabPage.Menu.FindNext.Text");
            menuItemAddBookmark.Text = Common.ResourceManager.GetString("TabPage.Menu.AddBookmark.Text");
            streamTextView.ContextMenu.MenuItems[0].Text = Common.ResourceManager.GetString("TabPage.Menu.CopyText.Text");
            streamTextView.ContextMenu.MenuItems[2].Text = Common.ResourceManager.GetString("TabPage.Menu.SelectAll.Text");
            Icon = Common.ResourceManager.GetIcon("DockablePanels.Text.ico");
        }

        /// <summary>
        /// Fills the page with the view, loads the encodings named in settings, and subscribes to
        /// search results and to the view's encoding changes.
        /// </summary>
        private void Init()
        {
            streamTextView.Size = new Size(292, 273);
            streamTextView.Dock = DockStyle.Fill;
            Controls.Add(streamTextView);

            StreamTextView.Encodings = Common.Manager.ConvertEncodings(Common.Settings.EncodingsNames);
            
            Common.SearchManager.FoundInBinaryText 
                += new GALRALIX.Search.SearchManager.FoundInBinaryTextEventHandler(SearchManager_FoundInBinaryText);
            Common.SearchManager.FoundInBinaryHex 
                += new GALRALIX.Search.SearchManager.FoundInBinaryHexEventHandler(SearchManager_FoundInBinaryHex);
            Common.SearchManager.HideSearchResultsChanged 
                += new GALRALIX.Search.SearchManager.HideSearchResultsChangedEventHandler(SearchManager_HideSearchResultsChanged);

            streamTextView.EncodingChanged += new RennoVia.Controls.StreamTextView.EncodingChangedDelegate(streamTextView_EncodingChanged);
        }
        #endregion



        #region [///---  PROPERTIES  ---///]
        public RennoVia.Controls.StreamTextView StreamTextView
        {
            get { return streamTextView; }
        }
        #endregion



        #region [///---  EVENT HANDLING  ---///]
        /// <summary>
        /// Subscribes to the current Common.Model only; Common_ModelSwitched calls it again for
        /// each new model.
        /// </summary>
        private void HookToModel()
        {
            Common.Model.DatabaseClosing += new IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
        }
        private void UnhookFromModel()
        {
            Common.Model.DatabaseClosing -= new IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
        }
        /// <summary>
        /// The work is marshalled to the main form's thread; menus are disabled and the page hidden
        /// once the database is closing.
        /// </summary>
        private void Model_DatabaseClosing()
        {
            CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm,
                delegate()
                {
                    OnMenuStatusChanged(false);
                    // A reader is swapped only when one is set; the replacement wraps Stream.Null,
                    // so the view reads zero bytes instead of the closing database.
                    if (streamTextView.Reader != null) streamTextView.Reader = new SessionWrapper.ConstEncoding(Stream.Null);
                    Hide();
                }
            );
        }

        /// <summary>
        /// Opens the bookmark dialog only when some data is selected, and clears the manager's
        /// current bookmark before the dialog is shown.
        /// </summary>
        private void menuItemAddBookmark_Click(object sender, System.EventArgs args)
        {
            if (!Common.Manager.SelectedData.IsEmpty)
            {
                Common.BookmarkManager.Bookmark = null;
                Common.BookmarkManager.OnShowBookmarkDialog(this);
            }
        }

        /// <summary>
        /// Both search commands set the direction and then call SearchNext, which searches that
        /// way; they do nothing until results have been shown.
        /// </summary>
        private void menuItemSearchNext_Click(object sender, System.EventArgs e)
        {
            if (searchResDisplayed)
            {
                streamTextView.Direction = RennoVia.Controls.SearchDirection.Forward;
                streamTextView.SearchNext();
            }
        }

        private void menuItemSearchPrev_Click(object sender, System.EventArgs e)
        {
            if (searchResDisplayed)
            {
                streamTextView.Direction = RennoVia.Controls.SearchDirection.Backward;
                streamTextView.SearchNext();
            }
        }
        
        /// <summary>
        /// Item states are recomputed in order. Every item is first enabled or disabled by whether
        /// the reader has any bytes. With no selection (FirstSelectedByte is -1), the bookmark item
        /// and view items 1 and 6 are then disabled. The search items follow searchResDisplayed.
        /// Read-only mode disables the bookmark item last, so it overrides the earlier steps.
        /// </summary>
        private void ContextMenu_Popup(object sender, System.EventArgs e)
        {
            bool trigger = true;
            if (streamTextView.Reader.Length == 0) trigger = false;
            foreach (MenuItem item in streamTextView.ContextMenu.MenuItems)
                item.Enabled = trigger;
            if (streamTextView.FirstSelectedByte == -1)
            {
                menuItemAddBookmark.Enabled = false;
                streamTextView.ContextMenu.MenuItems[1].Enabled = false;
                streamTextView.ContextMenu.MenuItems[6].Enabled = false;
            }
            if (searchResDisplayed)
            {
                menuItemSearchNext.Enabled = true;
                menuItemSearchPrev.Enabled = true;
            }
            else
            {
                menuItemSearchNext.Enabled = false;
                menuItemSearchPrev.Enabled = false;
            }
            if (Common.Model.ReadOnlyMode) menuItemAddBookmark.Enabled = false;
        }

        /// <summary>
        /// Occurs when the single pattern is found in binary text.
        /// </summary>
        /// <param name="locations">Array of locations.</param>
        private void SearchManager_FoundInBinaryText(Location[] locations)
        {
            // The lock serialises concurrent search callbacks, and Invoke runs the update on the
            // page's UI thread; setting the flag here is what enables F7 and F8.
            lock (this)
            {
                CrossThreadOperation.Invoke(this,
                    delegate()
                    {
                        searchResDisplayed = true;
                        streamTextView.ShowSearchResults();
                        streamTextView.ApplyBooleanSearchResults(locations);
                    }
                );
            }
        }

        /// <summary>
        /// Occurs when the single pattern is found in binary hex.
        /// </summary>
        /// <param name="locations">Array of locations.</param>
        /// <param name="length">Length of the found data.</param>
        private void SearchManager_FoundInBinaryHex(HexLocation[] locations, int length)
        {
            // Same path as the text handler, but hex hits share one match length for all
            // locations.
            lock (this)
            {
                CrossThreadOperation.Invoke(this,
                    delegate()
                    {
                        searchResDisplayed = true;
                        streamTextView.ShowSearchResults();
                        streamTextView.ApplyHexSearchResults(locations, length);
                    }
                );
            }
        }

        private void SearchManager_HideSearchResultsChanged()
        {
            // Clears the flag, which disables the search items, and removes the highlights from
            // the view.
            lock (this)
            {
                CrossThreadOperation.Invoke(this,
                    delegate()
                    {
                        searchResDisplayed = false;
                        streamTextView.ResetSearchResults();
                    }
                );
            }
        }

        /// <summary>
        /// The manager event reaches each subscribed page, so only the activated page acts; errors
        /// are shown in a message box instead of propagating.
        /// </summary>
        private void Manager_GoTo()
        {
            try
            {
                if (IsActivated)
                {
                    streamTextView.GoTo();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Toggles a full selection through the manager rather than the view. For Length 100 the
        /// selection is 0..99; if bytes 0 through 99 are already selected, it becomes
        /// Selection.Empty instead. An empty view changes nothing.
        /// </summary>
        private void Manager_SelectAll()
        {
            try
            {
                if (IsActivated)
                {
                    if (streamTextView.Length > 0)
                    {
                        Selection selection = new Selection(0, streamTextView.Length - 1);
                        if (streamTextView.FirstSelectedByte == selection.Start && streamTextView.LastSelectedByte == selection.End)
                        {
                            selection = Selection.Empty;
                        }
                        Common.Manager.SelectedData = selection;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Manager_Copy()
        {
            try
            {
                if (IsActivated)
                {
                    streamTextView.CopyToClipboard();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Passes the encoding picked in the view on to the manager's shared current encoding.
        /// </summary>
        private void streamTextView_EncodingChanged(object sender, string encoding)
        {
            Common.Manager.CurrentEncoding = encoding;
        }
        #endregion



        #region [///---  PUBLIC METHODS  ---///]
        /// <summary>
        /// Marshalled to the UI thread; applies the current search highlight colour from options
        /// and redraws the view.
        /// </summary>
        public override void Repopulate()
        {
            CrossThreadOperation.Invoke(this, delegate()
            {
                streamTextView.HighlightBackColor = Common.Options.SearchColor;
                StreamTextView.RefreshView();
            }
            );
        }
        #endregion 



        #region [///---  PROTECTED VIRTUAL METHODS  ---///]
        /// <summary>
        /// Shows the page only when the selected value exists and has a binary data type. In that
        /// case it flags a current file, enables the menus, shows the page unless IsCustomHidden is
        /// set, and repopulates. Any other value hides the page and disables the menus.
        /// </summary>
        public override void ReDraw()
        {
            CrossThreadOperation.Invoke(this,
                delegate()
                {
                    if ((Common.Manager.SelectedValue != null) &&
                        (ModelUtils.IsBinaryType(Common.Manager.SelectedValue.DataType)))
                    {
                        Common.Manager.CurrentFile = true;
                        OnMenuStatusChanged(true);
                        if (!IsCustomHidden) Show();
                        Repopulate();
                    }
                    else
                    {
                        OnMenuStatusChanged(false);
                        Hide();
                    }
                }
            );
        }
        #endregion 
        
        #region [///---  VIRTUALS  ---///]
        /// <summary>
        /// Subscribes to the manager events before the base class's own hooks; UnhookFromManager
        /// removes the same handlers, plus the model hook.
        /// </summary>
        protected override void HookToManager()
        {
            Common.ModelPool.ModelSwitched += new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
            Common.Manager.GoTo += new GuiEventHandler(Manager_GoTo);
            Common.Manager.SelectAll += new GuiEventHandler(Manager_SelectAll);
            Common.Manager.Copy += new GuiEventHandler(Manager_Copy);
            Common.Manager.SettingsChanged += new EventHandler(Manager_SettingsChanged);
            base.HookToManager();
        }

        /// <summary>
        /// Both calls act on Common.Model as it is now. Removing first means a handler already on
        /// that model is not added twice, and removing one that is absent does nothing.
        /// </summary>
        void Common_ModelSwitched(IStorageModel model)
        {
            UnhookFromModel();
            HookToModel();
        }

        protected override void UnhookFromManager()
        {
            UnhookFromModel();
            Common.ModelPool.ModelSwitched -= new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
            Common.Manager.GoTo -= new GuiEventHandler(Manager_GoTo);
            Common.Manager.SelectAll -= new GuiEventHandler(Manager_SelectAll);
            Common.Manager.Copy -= new GuiEventHandler(Manager_Copy);
            Common.Manager.SettingsChanged -= new EventHandler(Manager_SettingsChanged);
            base.UnhookFromManager();
        }

        /// <summary>
        /// Clears the search flag, so F7 and F8 stay disabled for the new value until new results
        /// arrive, then redraws.
        /// </summary>
        protected override void Manager_SelectedValueChanged(object sender, EventArgs e)
        {
            searchResDisplayed = false;
            ReDraw();
        }

        /// <summary>
        /// Rebuilds the view's encoding list from the current settings, then redraws the page as
        /// for a selection change.
        /// </summary>
        private void Manager_SettingsChanged(object sender, EventArgs e)
        {
            streamTextView.Encodings = Common.Manager.ConvertEncodings(Common.Settings.EncodingsNames);
            ReDraw();
        }
        #endregion
    }
}

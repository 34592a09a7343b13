/*
 * Builds the main window of the case application and keeps it in step with the shared services
 * reached through Common. It creates the menu bar, toolbar, status bar and docked panes, then
 * loads their layout. The constructor subscribes to the model pool, manager, sorter, settings and
 * hex/text view services. Build then creates the controls and panes, wires their events and loads
 * the saved, default or hand-built layout as its last step. Handlers driven by those services
 * change the enabled, checked and visible state of commands, most of them through
 * CrossThreadOperation.Invoke so controls are touched on their own thread. Which menus, items and
 * buttons exist is decided once by Common.Service in BuildMenu and BuildToolBar. Dispose detaches
 * from the shared services, and Close shuts the case and stores layout and configuration.
 */
using Model.Data;
using Model.Data.Storage;
using WeifenLuo.WinFormsUI.Docking;

namespace GALRALIX
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Text;

    using GALRALIX.GUI.MWF;
    using GlacialComponents.Controls.GlacialTreeList;

    using GALRALIX.Help;
    using static GALRALIX.Converter.Common;

    using Model.Data.Utils;
    using RennoVia.Controls;
    using Model.Services;

    /// <summary>
    /// Postmortem building
    /// </summary>
    public class PDAConstructor : GuiConstructor, IDisposable
    {
        #region Delegates

        /// <summary>
        /// Signature matches the one-argument SetStatusBarMessage overload, so that method can be
        /// wrapped in this delegate.
        /// </summary>
        public delegate void SetStatusBarMessageHandler(
            string message);

        /// <summary>
        /// Signature matches the two-argument SetStatusBarMessage overload, which takes the message
        /// and a colour.
        /// </summary>
        public delegate void SetStatusBarMessageColorHandler(
            string message,
            Color color);

        /// <summary>
        /// Signature matches Manager_SelectedNodeSetToNull, whose bool argument directly sets the
        /// copy button's enabled state.
        /// </summary>
        public delegate void Manager_SelectedNodeSetToNullHandler(
            bool value);

        /// <summary>
        /// Signature matches Manager_DockPanelTabChanged. There the int is a tab index from 1 to 6
        /// that selects the pane to activate.
        /// </summary>
        public delegate void Manager_DockPanelTabChangedHandler(
            int index);

        /// <summary>
        /// Signature matches Manager_GridCellFocusChanged. Column comes first, then row, and only
        /// the column is read there.
        /// </summary>
        public delegate void Manager_GridCellFocusChangedHandler(
            int col,
            int row);

        /// <summary>
        /// Signature matches Model_IsDirtyChanged, where true enables Save and false disables it.
        /// </summary>
        public delegate void Model_IsDirtyChangedHandler(
            bool value);



        /// <summary>
        /// Takes the text a splash screen should display.
        /// </summary>
        internal delegate void SetSplashTextEventHandler(string text);

        #endregion

        #region Variables

        /// <summary>
        /// The five tool panes are created only in Build, so they are null until Build runs.
        /// GetContentFromPersistString, CustomLayout, the dock-state handlers and
        /// Manager_DockPanelTabChanged all read them and depend on Build having assigned them.
        /// </summary>
        private MainTreeTabPage workspaceTabPage;
        private SorterTabPage sorterTabPage;
        private BookmarkTabPage bookmarkTabPage;
        private AttachmentTabPage attachmentTabPage;
        private SearchTabPage searchTabPage;

        /// <summary>
        /// Properties pane, also created in Build. It is docked under the workspace pane by
        /// CustomLayout and toggled from the Windows submenu.
        /// </summary>
        private DockContentProperties dockContentProperties;

        /// <summary>
        /// Set in Build by casting the base StatusBar property with "as". The status-bar toggle and
        /// ShowAllBar use it, so neither works before Build.
        /// </summary>
        private StatusBar statusBarControl;

        /// <summary>
        /// Set in Build from the base ViewContainer property. The splitter is added to it, and it
        /// is sized to fill.
        /// </summary>
        private ViewContainer viewControl;

		/// <summary>
		/// Built in the constructor with a reference back to this object. Nothing else in this
		/// class reads it.
		/// </summary>
		private StatusBar1 statusBar1;

        /// <summary>
        /// Created with the object, so the constructor can set its theme before Build adds it to
        /// ParentControl. Build also hands it to Common.Manager.
        /// </summary>
        private DockPanel dockPanel = new DockPanel();

        /// <summary>
        /// Panel 1 is set to Spring in Build, so it takes the width panel 2 leaves.
        /// </summary>
        private StatusBarPanel statusBarPanel1 = new StatusBarPanel();
        /// <summary>
        /// Panel 2 holds status messages. SetStatusBarMessage writes its text, and the coloured
        /// overload switches it to owner-draw.
        /// </summary>
        private StatusBarPanel statusBarPanel2 = new StatusBarPanel();

        /// <summary>
        /// Added to viewControl in Build, 3 pixels wide.
        /// </summary>
        private System.Windows.Forms.Splitter splitter = new System.Windows.Forms.Splitter();

        /// <summary>
        /// BuildMenu fills it, gives it the image list that menu items take their pictures from,
        /// and Build adds it to ParentControl as the form's main menu.
        /// </summary>
        private System.Windows.Forms.MenuStrip mainMenu = new System.Windows.Forms.MenuStrip();

        /// <summary>
        /// The top-level menus. Which of them reach the menu bar depends on Common.Service in
        /// BuildMenu.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemView = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemCase = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemTools = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
        /// <summary>
        /// BuildMenu fills this item and then clears it again, and it is not placed in the menu
        /// bar. Its items end up in the Tools menu.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemAcquisition = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripMenuItem menuItemNew = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemSave = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemSaveas = new System.Windows.Forms.ToolStripMenuItem();
        /// <summary>
        /// Burn case appears only in the File menu branch for services other than Analyvist and
        /// Device7.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemBurnCase = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemClose = new System.Windows.Forms.ToolStripMenuItem();

        /// <summary>
        /// Separators that split the File menu into its file, export and recent-files groups.
        /// </summary>
        private System.Windows.Forms.ToolStripSeparator menuItem11 = new System.Windows.Forms.ToolStripSeparator();
        private System.Windows.Forms.ToolStripSeparator menuItem12 = new System.Windows.Forms.ToolStripSeparator();
        private System.Windows.Forms.ToolStripSeparator menuItem13 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripMenuItem menuItemReport = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemExportToXML = new System.Windows.Forms.ToolStripMenuItem();
        /// <summary>
        /// Export to Link2, listed only in the same File branch as Burn case.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemExportToLink2 = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemOpenWith = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemExportAll = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemImport = new System.Windows.Forms.ToolStripMenuItem();
        /// <summary>
        /// Stick menu. It is a top-level menu only for Zalvetor and Device7, and only
        /// DisableAllActions disables it.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemMainStick = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemImportStick = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemCleanStick = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemUpdateStick = new System.Windows.Forms.ToolStripMenuItem();

        /// <summary>
        /// Its submenu is rebuilt from Common.Settings.RecentFilesList by RecentFilesInvoke each
        /// time settings change.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemRecentFiles = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemExit = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripMenuItem menuItemCopy = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripSeparator menuItem7 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripMenuItem menuItemSelectAll = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripSeparator menuItem2 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripMenuItem menuItemFindMain = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemFindAgain = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripMenuItem menuItemGoTo = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripMenuItem menuItemToollbar = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemStatusbar = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripSeparator menuItem4 = new System.Windows.Forms.ToolStripSeparator();
        private System.Windows.Forms.ToolStripSeparator menuItem5 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripMenuItem menuItemWindows = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemWorkspace = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemBookmarks = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemAttachment = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemSearchResults = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemSearch = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemSorter = new System.Windows.Forms.ToolStripMenuItem();
        /// <summary>
        /// Enabled only while the emulator directory and executable exist, as checked by
        /// CheckPalmEmulator.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemPalmEmulator = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemSimCloner = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemDockContentProperties = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripMenuItem menuItemTextView = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemGridView = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemHexView = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemFileView = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemRTFView = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemMapView = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemMapTreeView = new System.Windows.Forms.ToolStripMenuItem();

        /// <summary>
        /// Viewers submenu. The viewer items are added and removed at runtime by
        /// ChangeMenuAppearance as each viewer reports its menu status.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemViews = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemDefaultLayout = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemWelcomePage = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripMenuItem menuItemBookmarksDialog = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemAddAttachment = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripMenuItem menuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemHowTo = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemRegistry = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemConverter = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemComparer = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemExport = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemContextHelp = new System.Windows.Forms.ToolStripMenuItem();

        /// <summary>
        /// Acquisition commands. Each of the three starts disabled, and the Check methods enable
        /// them once a case is open and writable.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemAcquisitionData = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemQuickAcquisitionData = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemContinueAcquire = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripSeparator menuItem15 = new System.Windows.Forms.ToolStripSeparator();

        /// <summary>
        /// Runs hash validation through the operations manager and a modal waiting form.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemValidateHashCode = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripSeparator menuItem16 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripMenuItem menuItemFillSorter = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemAdvanceSorter = new System.Windows.Forms.ToolStripMenuItem();

        private System.Windows.Forms.ToolStripSeparator menuItem18 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripSeparator menuItem19 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripMenuItem menuItemOptions = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemCaseInfo = new System.Windows.Forms.ToolStripMenuItem();

        /// <summary>
        /// The language submenu holds the English and Russian items, which act as a pair: exactly
        /// one is checked after any click.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuItemLanguage = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemEnglish = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripMenuItem menuItemRussian = new System.Windows.Forms.ToolStripMenuItem();

        /// <summary>
        /// Main toolbar. Clicks on any of its items arrive at toolBarMain_ButtonClick, which
        /// matches the clicked item against each button.
        /// </summary>
        private ToolStrip toolBarMain = new ToolStrip();

        /// <summary>
        /// Toolbar buttons. Most mirror a menu item and are enabled or disabled alongside it.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolBarButtonNew = new System.Windows.Forms.ToolStripButton();
        private System.Windows.Forms.ToolStripButton toolBarButtonOpen = new System.Windows.Forms.ToolStripButton();
        private System.Windows.Forms.ToolStripButton toolBarButtonSave = new System.Windows.Forms.ToolStripButton();

        private System.Windows.Forms.ToolStripSeparator toolBarButton1 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripButton toolBarButtonReport = new System.Windows.Forms.ToolStripButton();

        private System.Windows.Forms.ToolStripSeparator toolBarButton2 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripButton toolBarButtonCopy = new System.Windows.Forms.ToolStripButton();

        private System.Windows.Forms.ToolStripSeparator toolBarButton3 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripButton toolBarButtonFillSort = new System.Windows.Forms.ToolStripButton();
        private System.Windows.Forms.ToolStripButton toolBarButtonAdvanceSort = new System.Windows.Forms.ToolStripButton();

        private System.Windows.Forms.ToolStripSeparator toolBarButton4 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripButton toolBarButtonFind = new System.Windows.Forms.ToolStripButton();

        private System.Windows.Forms.ToolStripButton toolBarButtonBookmarks = new System.Windows.Forms.ToolStripButton();

        private System.Windows.Forms.ToolStripSeparator toolBarButton5 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripButton toolBarButtonAcquisition = new System.Windows.Forms.ToolStripButton();
        private System.Windows.Forms.ToolStripButton toolBarButtonContinueAcquisition = new System.Windows.Forms.ToolStripButton();

        private System.Windows.Forms.ToolStripSeparator toolBarButton6 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripButton toolBarButtonValidateHashCode = new System.Windows.Forms.ToolStripButton();

        private System.Windows.Forms.ToolStripSeparator toolBarButton7 = new System.Windows.Forms.ToolStripSeparator();

        private System.Windows.Forms.ToolStripButton toolBarButtonOptions = new System.Windows.Forms.ToolStripButton();

        /// <summary>
        /// Unlike the tool panes, the viewer pages are created with the object. The constructor
        /// needs the text and hex views when it builds Common.HexTextViewManager.
        /// </summary>
        private StreamHexViewTabPage streamHexViewTabPage = new StreamHexViewTabPage();
        private StreamTextViewTabPage streamTextViewTabPage = new StreamTextViewTabPage();
        private GridTabPage gridTabPage = new GridTabPage();
        private RTFViewTabPage rtfViewTabPage = new RTFViewTabPage();
        private ViewFileTabPage viewFileTabPage = new ViewFileTabPage();
        /// <summary>
        /// Gallery page. It is registered with the dock panel in CustomLayout, and its dock-state
        /// handler does nothing.
        /// </summary>
        private ImageGalleryTabPage galleryTabPage = new ImageGalleryTabPage();
        private MapViewTabPage mapViewTabPage = new MapViewTabPage();
        private MapTreeViewTabPage mapTreeViewTabPage = new MapTreeViewTabPage();

        private String 
            openingName = String.Empty;

        /// <summary>
        /// Set to true by Manager_LoaderInitFail and not reset in this class. Once set,
        /// RecentFilesInvoke stops rebuilding the recent-files submenu.
        /// </summary>
        private bool loaderFailed = false;
        /// <summary>
        /// Shows the context help file for F1.
        /// </summary>
        private HelpController helpController_ = new HelpController();
        /// <summary>
        /// A separate controller for the How-To help file.
        /// </summary>
        private HelpController helpHowToController_ = new HelpController();

        #endregion

        #region PDAConstructor
        /// <summary>
        /// Constructor
        /// </summary>
        public PDAConstructor() : base()
        {
            // Runs before the menu is built. BuildMenu resets the item and checks again.
            CheckPalmEmulator();

            // The hex/text view manager must exist before HookToHexTextViewManager dereferences
            // it.
            Common.HexTextViewManager = new DSTarpanViewManager(streamTextViewTabPage.StreamTextView, streamHexViewTabPage.StreamHexView);
            HookToHexTextViewManager();
            // HookToManager subscribes to Common.Manager, ManagerProxy.Instance and
            // Common.BookmarkManager, so all three must already exist when this constructor runs.
            HookToManager();
            
            // These base-class members exist before Build runs. Build reads StatusBar and
            // ViewContainer back with "as", so an instance of another type would leave
            // statusBarControl or viewControl null.
            this.commandBarContainer = new CommandBarContainer();
            this.statusBar = new StatusBar();
            // Only used for panels whose style is OwnerDraw, which SetStatusBarMessage with a
            // colour sets.
            ((StatusBar)this.statusBar).DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.PDAConstructor_DrawItem);
            // Build later casts the base ViewContainer property to this type and lays it out to
            // fill the form.
            this.viewContainer = new ViewContainer();
            // The second status bar gets a reference back to this object when it is built.
            this.statusBar1 = new StatusBar1(this);

            // HookToModel is not called here. Model events therefore reach this window only after
            // the first ModelSwitched, which re-hooks them on Common.Model.
            Common.ModelPool.ModelSwitched += new Model.Data.Storage.ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
            // Sorter events arrive from Common.SorterManager. Their handlers marshal through
            // toolBarMain, which exists from construction.
            HookToSorterManager();

            // Any settings change causes Settings_Changed to rebuild the recent-files submenu.
            Common.Settings.SettingsChanged += new SettingsChangedEventHandler(Settings_Changed);

            // DockPanelSuite ships no usable theme; the plain stand-in theme draws the panes.
            this.dockPanel.Theme = new PlainTheme();
            // Documents are shown as docking windows inside the panel rather than as separate
            // tabbed documents.
            this.dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
        }

        /// <summary>
        /// Each time the active model is swapped, the handlers are attached to the new
        /// Common.Model.
        /// </summary>
        private void Common_ModelSwitched(IStorageModel model)
        {
            // Both calls act on Common.Model and ignore the model argument. Removing before adding
            // keeps each handler from being attached twice to the same model.
            UnhookFromModel();
            HookToModel();
        }

        /// <summary>
        /// Detaches from the shared managers, which outlive this window, so they stop calling into
        /// it after disposal.
        /// </summary>
        public void Dispose()
        {
            // Each Unhook call removes with -= what the matching Hook call added. Removing a
            // delegate that is not attached does nothing. The controls themselves are not disposed
            // here.
            UnhookFromModel();
            UnhookFromManager();
            UnhookFromHexTextViewManager();
            UnhookFromSorterManager();
        }

        /// <summary>
        /// Wires the three sorter lifecycle events. The constructor calls this once, and Dispose
        /// undoes it.
        /// </summary>
        private void HookToSorterManager()
        {
            Common.SorterManager.Started += new MagicSorter.SorterManager.StartedEventHandler(SorterManager_Started);
            Common.SorterManager.Completed += new MagicSorter.SorterManager.CompletedEventHandler(SorterManager_Completed);
            Common.SorterManager.Failed += new MagicSorter.SorterManager.FailedEventHandler(SorterManager_Failed);
        }

        private void UnhookFromSorterManager()
        {
            Common.SorterManager.Started -= new MagicSorter.SorterManager.StartedEventHandler(SorterManager_Started);
            Common.SorterManager.Completed -= new MagicSorter.SorterManager.CompletedEventHandler(SorterManager_Completed);
            Common.SorterManager.Failed -= new MagicSorter.SorterManager.FailedEventHandler(SorterManager_Failed);
        }

        /// <summary>
        /// Common.Model must be non-null, because each subscription dereferences it. Seven model
        /// events drive the enabled state of file, acquisition, export and save commands.
        /// </summary>
        private void HookToModel()
        {
            Common.Model.DatabaseOpened += new IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseClosed += new IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosed);
            Common.Model.DatabaseCreated += new IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseAcquired += new IStorageModel.DatabaseAcquiredEventHandler(Model_DatabaseAcquired);
            Common.Model.DatabaseChanged += new IStorageModel.DatabaseChangedEventHandler(Model_DatabaseChanged);
            Common.Model.IsDirtyChanged += new IStorageModel.IsDirtyChangedEventHandler(Model_IsDirtyChanged);
            Common.Model.NodeDeleted += new IStorageModel.NodeDeletedEventHandler(Data_NodeDeleted);
        }

        /// <summary>
        /// Called before HookToModel on every model switch, and from Dispose.
        /// </summary>
        private void UnhookFromModel()
        {
            Common.Model.DatabaseOpened -= new IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseClosed -= new IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosed);
            Common.Model.DatabaseCreated -= new IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseAcquired -= new IStorageModel.DatabaseAcquiredEventHandler(Model_DatabaseAcquired);
            Common.Model.IsDirtyChanged -= new IStorageModel.IsDirtyChangedEventHandler(Model_IsDirtyChanged);
            Common.Model.NodeDeleted -= new IStorageModel.NodeDeletedEventHandler(Data_NodeDeleted);
        }

        /// <summary>
        /// Covers selection, grid focus, bookmark, dock-tab and loader-failure events from
        /// Common.Manager. It also covers main-form display from ManagerProxy.Instance and list
        /// changes from Common.BookmarkManager.
        /// </summary>
        private void HookToManager()
        {
            Common.Manager.SelectedNodeChanged += new EventHandler(Manager_SelectedNodeChanged);
            Common.Manager.SelectedValueChanged += new EventHandler(Manager_SelectedValueChanged);
            Common.Manager.SelectedDataChanged += new EventHandler(Manager_SelectedDataChanged);
            Common.Manager.GridCellFocusChanged += new GridCellFocusCengedDelegate(Manager_GridCellFocusChanged);
            Common.Manager.HideBookmarkButtons += new GuiEventHandler(Manager_HideBookmarkButtons);
            Common.Manager.SelectedNodeSetToNull += new Manager.SelectedNodeSetToNullEventHandler(Manager_SelectedNodeSetToNull);
            Common.Manager.DockPanelTabChanged += new Manager.DockPanelTabChangedHandler(Manager_DockPanelTabChanged);
            Common.Manager.LoaderInitFail += new Manager.LoaderInitFailEventHandler(Manager_LoaderInitFail);
            ManagerProxy.Instance.MainFormShow += new ManagerProxy.MainFormShowHandler(Manager_MainFormShow);
            Common.BookmarkManager.BookmarkListChanged += new BookmarkManager.BookmarkListChangedEventHandler(BookmarkManager_BookmarkListChanged);
        }

        private void UnhookFromManager()
        {
            Common.Manager.SelectedNodeChanged -= new EventHandler(Manager_SelectedNodeChanged);
            Common.Manager.SelectedValueChanged -= new EventHandler(Manager_SelectedValueChanged);
            Common.Manager.SelectedDataChanged -= new EventHandler(Manager_SelectedDataChanged);
            Common.Manager.GridCellFocusChanged -= new GridCellFocusCengedDelegate(Manager_GridCellFocusChanged);
            Common.Manager.HideBookmarkButtons -= new GuiEventHandler(Manager_HideBookmarkButtons);
            Common.Manager.SelectedNodeSetToNull -= new Manager.SelectedNodeSetToNullEventHandler(Manager_SelectedNodeSetToNull);
            Common.Manager.DockPanelTabChanged -= new Manager.DockPanelTabChangedHandler(Manager_DockPanelTabChanged);
            Common.Manager.LoaderInitFail -= new Manager.LoaderInitFailEventHandler(Manager_LoaderInitFail);
            ManagerProxy.Instance.MainFormShow -= new ManagerProxy.MainFormShowHandler(Manager_MainFormShow);
            Common.BookmarkManager.BookmarkListChanged -= new BookmarkManager.BookmarkListChangedEventHandler(BookmarkManager_BookmarkListChanged);
        }

        /// <summary>
        /// The only hex/text view event used. Selections made in those views flow back to
        /// Common.Manager through it.
        /// </summary>
        private void HookToHexTextViewManager()
        {
            Common.HexTextViewManager.SelectionChanged += new DSTarpanViewManager.SelectionChangedHandler(HexTextViewManager_SelectionChanged);
        }

        private void UnhookFromHexTextViewManager()
        {
            Common.HexTextViewManager.SelectionChanged -= new DSTarpanViewManager.SelectionChangedHandler(HexTextViewManager_SelectionChanged);
        }

        /// <summary>
        /// Check Acquisition Data MenuItem and ToolButton
        /// </summary>
        private void CheckAcqDataMenuItemAndToolBar()
        {
            // Acquisition needs a writable case that already has a file path. Read-only mode or an
            // empty path disables it.
            if (Common.Model.ReadOnlyMode)
            {
                // In read-only mode both controls are disabled, whatever the path.
                menuItemAcquisitionData.Enabled = false;
                toolBarButtonAcquisition.Enabled = false;
            }
            else
            {
                // A new case that has not been saved yet has an empty path, so acquisition stays
                // off until the case is saved somewhere.
                if (Common.Model.GetPath() == String.Empty)
                {
                    menuItemAcquisitionData.Enabled = false;
                    toolBarButtonAcquisition.Enabled = false;
                }
                else
                {
                    menuItemAcquisitionData.Enabled = true;
                    toolBarButtonAcquisition.Enabled = true;
                }

            }
        }

        /// <summary>
        /// Check Quick Acquisition Data MenuItem
        /// </summary>
        private void CheckQuickAcqDataMenuItem()
        {
            // Same rule as CheckAcqDataMenuItemAndToolBar, but only for the quick-acquisition menu
            // item, which has no toolbar button.
            if (Common.Model.ReadOnlyMode)
            {
                menuItemQuickAcquisitionData.Enabled = false;
            }
            else
            {
                if (Common.Model.GetPath() == String.Empty)
                {
                    menuItemQuickAcquisitionData.Enabled = false;
                }
                else
                {
                    menuItemQuickAcquisitionData.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Enables the export menu items.
        /// </summary>
        private void CheckExportAllMenuItem()
        {
            this.menuItemExportAll.Enabled = false;
            this.menuItemExportAll.Enabled = true;
            // Apart from their initial state in BuildMenu, DisableActions is what turns these
            // export items off again.
            this.menuItemExportToXML.Enabled = true;
            this.menuItemExportToLink2.Enabled = true;
        }

        /// <summary>
        /// Checks ContinueAcqusitio menu item
        /// </summary>
        private void CheckConAcqMenuItem()
        {
            // Starts false, so read-only mode or a tree with no continuable nodes leaves both
            // controls disabled.
            bool enabled = false;
            if (!Common.Model.ReadOnlyMode)
            {
                // Continued acquisition is offered only when the tree has at least one node that
                // the search algorithm counts as continuable, and never in read-only mode.
                if (Common.Model.Algorithms.SearchContinueAcqNodesAlgorithm.Count(Common.Model.Root) > 0)
                {
                    enabled = true;
                }
            }

            // The count is computed on the calling thread. Only the control updates are marshalled
            // to the UI thread, so callers on any thread, such as Data_NodeDeleted, can use this.
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                this.menuItemContinueAcquire.Enabled = enabled;
                this.toolBarButtonContinueAcquisition.Enabled = enabled;
            });
        }

        /// <summary>
        /// Checks Palm Emulator existing
        /// </summary>
        private void CheckPalmEmulator()
        {
            // Both paths are the startup folder followed by a resource string. The item is enabled
            // only if the directory and the file both exist.
            string pathToDir = Application.StartupPath + Common.ResourceManager.GetString("Application.PalmEmulatorDirectory");
            // The resource strings are appended to StartupPath with no separator added, so each
            // resource value must begin with its own directory separator to form a valid path.
            string pathToFile = Application.StartupPath + Common.ResourceManager.GetString("Application.PalmEmulatorPath");
            // Called from the constructor, from BuildMenu and from EnableActions. DisableActions
            // turns the item off, and EnableActions re-runs this check.
            if (Directory.Exists(pathToDir) && File.Exists(pathToFile))
            {
                menuItemPalmEmulator.Enabled = true;
            }
            else
            {
                menuItemPalmEmulator.Enabled = false;
            }
        }

        /// <summary>
        /// Copy menu item check
        /// </summary>
        private void CheckCopyMenuItem()
        {
            // Enabled exactly when Common.Manager has a selected node. The same rule drives the
            // toolbar copy button in CheckCopyToolbarButton.
            this.menuItemCopy.Enabled =  Common.Manager.SelectedNode == null ? false : true;
        }

        /// <summary>
        /// Go To menu item check
        /// </summary>
        private void CheckGoToMenuItem()
        {
            // Go To works only in an active hex or text viewer whose stream is not empty.
            if (streamHexViewTabPage.IsActivated && streamHexViewTabPage.StreamHexView.Reader.Length != 0L)
            {
                // Go To needs a position within a stream, so an activated but empty viewer
                // (Reader.Length 0) leaves it disabled.
                menuItemGoTo.Enabled = true;
            }
            else if (streamTextViewTabPage.IsActivated && streamTextViewTabPage.StreamTextView.Reader.Length != 0L)
            {
                menuItemGoTo.Enabled = true;
            }
            else
            {
                // Covers grid, file, RTF and map viewers: Go To is only offered for hex and text.
                menuItemGoTo.Enabled = false;
            }
        }

        /// <summary>
        /// Select All menu item check
        /// </summary>
        private void CheckSelectAllMenuItem()
        {
            // Starts disabled. Select All is enabled only for an active, non-empty hex, text or
            // RTF viewer.
            this.menuItemSelectAll.Enabled = false;
            // The hex viewer is tested first. Any of the three branches can only enable the item,
            // never disable it again.
            if (streamHexViewTabPage.IsActivated && streamHexViewTabPage.StreamHexView.Reader.Length != 0L)
            {
                this.menuItemSelectAll.Enabled = true;
            }
            else if (streamTextViewTabPage.IsActivated && streamTextViewTabPage.StreamTextView.Reader.Length != 0L)
            {
                this.menuItemSelectAll.Enabled = true;
            }
            else if (rtfViewTabPage.IsActivated && rtfViewTabPage.RichTextBox.Rtf.Length != 0L)
            {
                this.menuItemSelectAll.Enabled = true;
            }
        }

        /// <summary>
        /// edit meu item check
        /// </summary>
        private void CheckEditMenuItem()
        {
            // A synchronous Invoke, so all Edit items are updated before the menu drops down.
            ParentControl.Invoke(new EventHandler(CheckEditMenuItemInvoke), new object[] { null, null });
        }

        /// <summary>
        /// Wrapper for invoking CheckEditMenuItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckEditMenuItemInvoke(object sender, EventArgs e)
        {
            // Re-evaluates all Edit commands together whenever the Edit menu opens or the selected
            // value changes.
            CheckCopyMenuItem();
            CheckGoToMenuItem();
            CheckSelectAllMenuItem();
            // The toolbar copy button follows the same selected-node rule as the Copy item, so the
            // two agree after each check.
            CheckCopyToolbarButton();
        }

        /// <summary>
        /// Copy toolbar button check
        /// </summary>
        private void CheckCopyToolbarButton()
        {
            // Also called from Manager_SelectedNodeChanged and Model_DatabaseCreated.
            this.toolBarButtonCopy.Enabled = Common.Manager.SelectedNode == null ? false : true;
        }

        /// <summary>
        /// Called by DockPanel while a layout is loading. It maps each saved persist string (a
        /// content type's full name) to the single existing instance of that pane. Returning null
        /// tells DockPanel to skip that entry.
        /// </summary>
        private IDockContent GetContentFromPersistString(string persistString)
        {
            // Comparisons use typeof(...).ToString(), the full type name the dock panel wrote for
            // each content. Renaming or moving a pane class therefore stops saved layouts from
            // restoring that pane.
            if (persistString == typeof(MainTreeTabPage).ToString())
            {
                return workspaceTabPage;
            }
            // Under Analyvist the sorter pane is never restored from a layout, even if a saved
            // layout still names it.
            if (persistString == typeof(SorterTabPage).ToString() && Common.Service != ServiceEnum.Analyvist)
            {
                return sorterTabPage;
            }
            if (persistString == typeof(BookmarkTabPage).ToString())
            {
                return bookmarkTabPage;
            }
            if (persistString == typeof(AttachmentTabPage).ToString())
            {
                return attachmentTabPage;
            }
            if (persistString == typeof(SearchTabPage).ToString())
            {
                return searchTabPage;
            }
            //data viewers
            if (persistString == typeof(StreamHexViewTabPage).ToString())
            {
                return streamHexViewTabPage;
            }
            else if (persistString == typeof(StreamTextViewTabPage).ToString())
            {
                return streamTextViewTabPage;
            }
            else if (persistString == typeof(GridTabPage).ToString())
            {
                return gridTabPage;
            }
            else if (persistString == typeof(ViewFileTabPage).ToString())
            {
                return viewFileTabPage;
            }
            else if (persistString == typeof(DockContentProperties).ToString())
            {
                // The properties pane is matched by its type name like the others and is restored
                // into the layout.
                return dockContentProperties;
            }
            else if (persistString == typeof(RTFViewTabPage).ToString())
            {
                return rtfViewTabPage;
            }
            else if (persistString == typeof(ImageGalleryTabPage).ToString())
            {
                return galleryTabPage;
            }
            else if (persistString == typeof(MapViewTabPage).ToString())
            {
                return mapViewTabPage;
            }
            else if (persistString == typeof(MapTreeViewTabPage).ToString())
            {
                return mapTreeViewTabPage;
            }

            // Unknown persist strings, including the gallery, are not restored from a layout.
            return null;
        }

        /// <summary>
        /// Leaves the panel style untouched. After the coloured overload has switched panel 2 to
        /// owner-draw, later plain messages are still painted by PDAConstructor_DrawItem.
        /// </summary>
        public void SetStatusBarMessage(string message)
        {
            // Safe to call from worker threads because the panel text is set on the UI thread.
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                this.statusBarPanel2.Text = message;
            });
        }

        /// <summary>
        /// The painted background comes from PDAConstructor_DrawItem, not from the colour argument.
        /// </summary>
        public void SetStatusBarMessage(string message, Color color)
        {
            // Switches panel 2 to owner-draw, so PDAConstructor_DrawItem paints it with a red
            // background until the style is changed back.
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                this.statusBarPanel2.Style = StatusBarPanelStyle.OwnerDraw;
                this.statusBarPanel2.Text = message;
            });
        }

        #endregion

        #region Sorter Functions

        /// <summary>
        /// Sorting commands stay disabled for the whole run. Completion and failure both re-enable
        /// them.
        /// </summary>
        private void SorterManager_Started()
        {
            // toolBarMain is the control used for marshalling, so these updates run on the thread
            // that owns the toolbar.
            CrossThreadOperation.Invoke(toolBarMain, delegate()
            {
                this.toolBarButtonFillSort.Enabled = false;
                this.toolBarButtonAdvanceSort.Enabled = false;
                this.menuItemFillSorter.Enabled = false;
                this.menuItemAdvanceSorter.Enabled = false;
            });
        }

        /// <summary>
        /// Re-enables the two sort buttons and the two sort menu items together after a successful
        /// run.
        /// </summary>
        private void SorterManager_Completed()
        {
            CrossThreadOperation.Invoke(toolBarMain, delegate()
            {
                this.toolBarButtonFillSort.Enabled = true;
                this.toolBarButtonAdvanceSort.Enabled = true;
                this.menuItemFillSorter.Enabled = true;
                this.menuItemAdvanceSorter.Enabled = true;
            });
        }

        /// <summary>
        /// The status text is not shown. A failure restores the sorting commands exactly as a
        /// completion does.
        /// </summary>
        private void SorterManager_Failed(string status)
        {
            CrossThreadOperation.Invoke(toolBarMain, delegate()
            {
                this.toolBarButtonFillSort.Enabled = true;
                this.toolBarButtonAdvanceSort.Enabled = true;
                this.menuItemFillSorter.Enabled = true;
                this.menuItemAdvanceSorter.Enabled = true;
            });
        }

        #endregion


        #region Manager Functions
        private void Manager_SelectedNodeChanged(object sender, EventArgs args)
        {
            // Runs on the UI thread. It re-evaluates bookmark, Open With, Export and toolbar copy
            // state from the newly selected node.
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // Bookmarking needs a selected node. Read-only mode disables it afterwards,
                // whatever the selection.
                this.toolBarButtonBookmarks.Enabled = Common.Manager.SelectedNode == null ? false : true;
                this.menuItemBookmarksDialog.Enabled = this.toolBarButtonBookmarks.Enabled;

                if (Common.Model.ReadOnlyMode)
                {
                    this.toolBarButtonBookmarks.Enabled = false;
                    this.menuItemBookmarksDialog.Enabled = false;
                }

                // Open With and Export depend on whether the selected node's data can be opened or
                // exported.
                this.menuItemOpenWith.Enabled = ModelUtils.CanOpenData(Common.Manager.SelectedNode);
                this.menuItemExport.Enabled = ModelUtils.CanExportData(Common.Manager.SelectedNode);

                // Only the toolbar copy button is refreshed here. The Edit menu's Copy item is
                // rechecked by CheckEditMenuItem when the Edit menu opens.
                this.CheckCopyToolbarButton();
            });
        }

        /// <summary>
        /// Applies the same bookmark rule as a node change, then reruns all Edit checks.
        /// </summary>
        private void Manager_SelectedValueChanged(object sender, EventArgs e)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                this.toolBarButtonBookmarks.Enabled = Common.Manager.SelectedNode == null ? false : true;
                this.menuItemBookmarksDialog.Enabled = this.toolBarButtonBookmarks.Enabled;

                if (Common.Model.ReadOnlyMode)
                {
                    this.toolBarButtonBookmarks.Enabled = false;
                    this.menuItemBookmarksDialog.Enabled = false;
                }

                // CheckEditMenuItem calls ParentControl.Invoke from inside this delegate.
                // Control.Invoke on the thread that owns the control runs the delegate directly
                // rather than queuing it.
                this.CheckEditMenuItem();
            });
        }

        /// <summary>
        /// Common.Manager.SelectedData must be non-null when this fires, because its Start and End
        /// are passed unchanged as the selection bounds for the views.
        /// </summary>
        private void Manager_SelectedDataChanged(object sender, EventArgs e)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // Mirrors the manager's selected range into the hex and text views.
                // HexTextViewManager_SelectionChanged carries edits back the other way.
                Common.HexTextViewManager.SelectText(Common.Manager.SelectedData.Start, Common.Manager.SelectedData.End);
            });
        }

        private void Manager_GridCellFocusChanged(int col, int row)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // In the grid only columns from index 2 upward can be bookmarked. For example, col
                // 1 gives false and col 2 gives true. The grid can still veto it, and read-only
                // mode overrides both.
                this.toolBarButtonBookmarks.Enabled = (1 < col) ? true : false;
                // The grid check can only narrow the column test's decision, turning true into
                // false and never the reverse.
                if (!gridTabPage.dataGrid.CheckEnableBookmark())
                    this.toolBarButtonBookmarks.Enabled = false;
                this.menuItemBookmarksDialog.Enabled = this.toolBarButtonBookmarks.Enabled;

                if (Common.Model.ReadOnlyMode)
                {
                    this.toolBarButtonBookmarks.Enabled = false;
                    this.menuItemBookmarksDialog.Enabled = false;
                }
            });
        }

        /// <summary>
        /// Both bookmark controls end disabled, so no read-only check is needed here.
        /// </summary>
        private void Manager_HideBookmarkButtons()
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                this.toolBarButtonBookmarks.Enabled = false;
                this.menuItemBookmarksDialog.Enabled = this.toolBarButtonBookmarks.Enabled;
            });
        }
        #endregion


        #region Build menu funcs

        /// <summary>
        /// The toolbar's ImageIndex values in BuildToolBar point into this list by position, from 0
        /// (New) to 13 (advanced sorter). Keep the order when adding images.
        /// </summary>
        private ImageList GetImages()
        {
            ImageList imageList = new ImageList();
            // Every image added is drawn at 16 by 16 pixels, the list's ImageSize.
            imageList.ImageSize = new Size(16, 16);
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.New.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Open.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Save.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Report.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Copy.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Find.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.Bookmark_add.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Acquisition.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Continue.ico"));
            // Index 9 is a bitmap rather than an icon. It is used by the hash-validation button,
            // which BuildToolBar hides.
            imageList.Images.Add(Common.ResourceManager.GetImage("Validate.bmp"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Options.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Attachment.ico"));
            // The sorter pictures sit at 12 and 13 here but at 20 and 21 in GetImagesForMainMenu,
            // so the two lists use different indices for the same picture.
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.sorter.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.AdvanceSorter.ico"));

            return imageList;
        }

        /// <summary>
        /// The position of each image is its index for menu items in BuildMenu: 0 New, 1 Open, 2
        /// Save, 3 Report, 4 Copy, 5 Find, 6 Bookmark, 7 Acquisition, 8 Continue, 10 Options, 11
        /// Attachment, 12 Exit, 14 Export, 15 Import, 16 Layout, 17 Help, 19 Case info, 20 sorter,
        /// 21 advanced sorter, 22 XML, 23 Link2. Inserting an image shifts every later index.
        /// </summary>
        private ImageList GetImagesForMainMenu()
        {
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(16, 16);
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.New.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Open.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Save.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Report.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Copy.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Find.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Bookmark.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Acquisition.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Continue.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("Validate.bmp"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Options.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Attachment.ico"));

            // Indices 12 to 19 exist only in the menu list. For example, Exit takes index 12 in
            // the menu, where the toolbar list already has the sorter.
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.Exit.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.Closecase.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.Export.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.Import.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.Layout.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.Help.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.CompareCase.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.Case_Info.ico"));

            // Indices 20 and 21, used by the Fill sorter and Advanced sorter menu items.
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.sorter.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.AdvanceSorter.ico"));

            // Indices 22 and 23, used by Export to XML and Export to Link2.
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.ExportXML.ico"));
            imageList.Images.Add(Common.ResourceManager.GetImage("MainMenu.Link2.ico"));

            return imageList;
        }

        /// <summary>
        /// Builds the node subtree recursively, one level of recursion per tree level.
        /// </summary>
        private MainTreeListNode GetTreeNode(TreeItem parentNode)
        {
            // Each child is built in full before being added, so the returned node carries the
            // whole subtree. A leaf item yields a node with no children.
            MainTreeListNode treeNode = new MainTreeListNode(parentNode);
            foreach (TreeItem i in parentNode)
            {
                treeNode.Nodes.Add(GetTreeNode(i));
            }
            return treeNode;
        }

        private void RecentFiles()
        {
            // Called from BuildMenu and from Settings_Changed. The rebuild runs on the thread that
            // owns ParentControl.
            CrossThreadOperation.Invoke(ParentControl, new CrossThreadOperation.Func(this.RecentFilesInvoke));
        }
        private void RecentFilesInvoke()
        {
            // After a loader failure the list is left alone, so the disabled state set by
            // DisableAllActions is not undone by a settings change.
            if (!this.loaderFailed)
            {
                // Old items are removed first, so a rebuild replaces the submenu rather than
                // appending a second copy.
                RecentFilesClear();

                // Each entry is cast to Add, and its value is the path shown. An entry of any
                // other type makes the cast throw.
                ArrayList files = Common.Settings.RecentFilesList;

                // Starts disabled and is enabled again only when there is at least one entry. A
                // null or empty list leaves the submenu disabled and empty.
                this.menuItemRecentFiles.Enabled = false;

                if ((files != null) && (files.Count != 0))
                {

                    this.menuItemRecentFiles.Enabled = true;
                    // Walks the settings list from its last entry to its first, so the last stored
                    // file gets the number 1. With 3 files, i=2 gives "&1", i=1 gives "&2" and i=0
                    // gives "&3".
                    for (int i = files.Count-1; i >=0; i--)
                    {
                        // The leading "&" makes the number the item's keyboard mnemonic. The space
                        // after it is the separator that menuItemRecentFile_Click relies on to cut
                        // out the path.
                        string text = "&" + (files.Count - i) + " ";
                        ToolStripMenuItem newSubItem = new ToolStripMenuItem();
                        // Convert.ToString turns a null value into an empty string. Such an entry
                        // gets a label like "&1 " with nothing after the space.
                        newSubItem.Text = text + Convert.ToString(((Add)files[i]).value);

                        newSubItem.Click += new EventHandler(menuItemRecentFile_Click);
                        menuItemRecentFiles.DropDownItems.Add(newSubItem);
                    }
                }
            }
        }

        private void RecentFilesClear()
        {
            // RecentFilesInvoke calls this while already on the UI thread.
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // Click handlers are detached before the items are dropped, so the removed items
                // hold no reference back to this object.
                foreach (ToolStripMenuItem item in this.menuItemRecentFiles.DropDownItems)
                {
                    item.Click -= new EventHandler(menuItemRecentFile_Click);
                }
                // Clear drops the items after their Click handlers have been detached by the loop
                // above.
                this.menuItemRecentFiles.DropDownItems.Clear();
            });
        }

        /// <summary>
        /// The case is closed before the layout and configuration are saved.
        /// </summary>
        public void Close()
        {
            // Unlike the Close menu item, this runs no ConditionalSave prompt first and passes
            // true to FileCommands.Close.
            Common.MainLogic.FileCommands.Close(true);
            // SaveLayout runs before SaveConfiguration, so the GUILayout setting it fills is
            // already set when configuration is saved.
            this.SaveLayout();
            Common.Configuration.SaveConfiguration();
        }

        /// <summary>
        /// Read-only cases get only the viewing commands. Save, sorting, bookmarks, import and
        /// attachments stay disabled.
        /// </summary>
        private void EnableActions()
        {
            // Called from Model_DatabaseCreated, and through it also when a database is opened.
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                this.toolBarButtonReport.Enabled = true;
                this.toolBarButtonOpen.Enabled = true;
                this.toolBarButtonFind.Enabled = true;
                // The copy button is switched on unconditionally here. Model_DatabaseCreated
                // corrects it right after by checking the selection.
                this.toolBarButtonCopy.Enabled = true;
                this.menuItemSaveas.Enabled = true;
                this.menuItemBurnCase.Enabled = true;
                this.menuItemRecentFiles.Enabled = true;
                this.menuItemOpen.Enabled = true;
                this.menuItemClose.Enabled = true;
                this.menuItemReport.Enabled = true;
                this.menuItemFindMain.Enabled = true;
                this.menuItemFindAgain.Enabled = true;
                this.menuItemValidateHashCode.Enabled = true;
                this.menuItemMainStick.Enabled = true;
                this.menuItemSimCloner.Enabled = true;
                // ReadOnlyMode is read once, at the moment the case is created or opened.
                if (!Common.Model.ReadOnlyMode)
                {
                    this.menuItemSave.Enabled = true;
                    this.toolBarButtonFillSort.Enabled = true;
                    this.toolBarButtonAdvanceSort.Enabled = true;
                    this.toolBarButtonBookmarks.Enabled = true;
                    this.toolBarButtonSave.Enabled = true;
                    this.menuItemBookmarksDialog.Enabled = true;
                    this.menuItemFillSorter.Enabled = true;
                    this.menuItemAdvanceSorter.Enabled = true;
                    this.menuItemImport.Enabled = true;
                    this.menuItemImportStick.Enabled = true;
                    this.menuItemAddAttachment.Enabled = true;
                }
                // Re-checked because DisableActions switches the emulator item off when a case
                // closes.
                this.CheckPalmEmulator();
            });
        }

        /// <summary>
        /// Runs the full "created" setup first, then adds open-specific steps. The
        /// continue-acquisition flag is reset so an opened case does not resume an earlier plugin.
        /// </summary>
        private void Model_DatabaseOpened(string fileName)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // Opening reuses the whole created-case setup: enabling commands, setting the
                // title and resetting bookmark controls.
                Model_DatabaseCreated(fileName);
                Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin = false;
                this.menuItemCaseInfo.Enabled = true;

                // Shows the workspace pane so the opened case tree is visible, even if the user
                // had hidden it.
                this.workspaceTabPage.Show();

                // The continue-acquisition count needs the loaded tree. It runs after opening and
                // after an acquisition, but Model_DatabaseCreated does not run it.
                this.CheckConAcqMenuItem();
                this.CheckAcqDataMenuItemAndToolBar();
                this.CheckQuickAcqDataMenuItem();
                this.CheckExportAllMenuItem();
            });
        }

        private void Model_DatabaseClosed()
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // DisableActions keeps Open and Recent Files available, so another case can be
                // opened after closing.
                DisableActions();
                // The title drops the " - path" suffix when the case closes.
                ParentControl.Text = Common.ResourceManager.GetString("Application.Name.Full");

                // These checks read the model after it has closed, so their result follows the
                // path and read-only flag it then reports.
                CheckAcqDataMenuItemAndToolBar();
                CheckQuickAcqDataMenuItem();
                CheckExportAllMenuItem();
            });
        }

        /// <summary>
        /// An acquisition can add continuable nodes, so continue-acquisition is recounted and the
        /// export items refreshed.
        /// </summary>
        private void Model_DatabaseAcquired()
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                CheckConAcqMenuItem();

                CheckExportAllMenuItem();
            });
        }

        private void Model_DatabaseCreated(string filename)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                EnableActions();
                // Brings the copy button back to whether a node is selected, after EnableActions
                // enabled it unconditionally.
                CheckCopyToolbarButton();

                // The title shows " - path" only when the case has a path. A new, unsaved case
                // shows the bare application name.
                ParentControl.Text = Common.ResourceManager.GetString("Application.Name.Full") + (Common.Model.GetPath() == String.Empty ? "" : " - " + Common.Model.GetPath());

                // Bookmarking stays off until a node or grid cell is selected.
                this.toolBarButtonBookmarks.Enabled = false;
                this.menuItemBookmarksDialog.Enabled = this.toolBarButtonBookmarks.Enabled;

                // Case info becomes available for both new and opened cases, and DisableActions
                // turns it off again on close.
                this.menuItemCaseInfo.Enabled = true;

                CheckAcqDataMenuItemAndToolBar();
                CheckQuickAcqDataMenuItem();
                CheckExportAllMenuItem();
            });
        }

        /// <summary>
        /// Any change to the database refreshes only the export items.
        /// </summary>
        private void Model_DatabaseChanged(object sender, EventArgs e)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                CheckExportAllMenuItem();
            });
        }

        private void Model_IsDirtyChanged(bool value)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // Save is available exactly while the model has unsaved changes.
                if (value)
                {
                    this.toolBarButtonSave.Enabled = true;
                    this.menuItemSave.Enabled = true;
                }
                else
                {
                    this.toolBarButtonSave.Enabled = false;
                    this.menuItemSave.Enabled = false;
                }
            });
        }

        /// <summary>
        /// Deleting a node can remove the last continuable node, so continue-acquisition is
        /// recounted. No marshalling is needed here because CheckConAcqMenuItem marshals its own
        /// control updates.
        /// </summary>
        private void Data_NodeDeleted(TreeItem node)
        {
            CheckConAcqMenuItem();
        }

        /// <summary>
        /// The value from the manager sets the copy button directly, with no check of the current
        /// selection.
        /// </summary>
        private void Manager_SelectedNodeSetToNull(bool value)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                this.toolBarButtonCopy.Enabled = value;
            });
        }

        private void Manager_DockPanelTabChanged(int index)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // Tab indices 1 to 6 map to Properties, Bookmarks, Attachments, Sorter, Search and
                // Workspace. Any other index is ignored.
                switch (index)
                {
                    case 1:
                        this.dockContentProperties.Activate();
                        this.dockContentProperties.Focus();
                        break;
                    case 2:
                        this.bookmarkTabPage.Activate();
                        this.bookmarkTabPage.Focus();
                        break;
                    case 3:
                        this.attachmentTabPage.Activate();
                        this.attachmentTabPage.Focus();
                        break;
                    case 4:
                        this.sorterTabPage.Activate();
                        this.sorterTabPage.Focus();
                        break;
                    case 5:
                        this.searchTabPage.Activate();
                        this.searchTabPage.Focus();
                        break;
                    case 6:
                        this.workspaceTabPage.Activate();
                        this.workspaceTabPage.Focus();
                        break;
                    default:
                        break;
                }
            });
        }

        #endregion


        #region Settings function

        /// <summary>
        /// Every settings change rebuilds the recent-files submenu, whichever setting changed.
        /// </summary>
        private void Settings_Changed()
        {
            this.RecentFiles();
        }

        #endregion

        #region Menu events funcs
        private void menuItemValidateHashCode_Click(object sender, EventArgs args)
        {
            // A new waiting form is created for each run, and its ShowDialog blocks until the form
            // closes.
            WaitingForm waitingForm = new WaitingForm();

            // The check runs as the operations manager's thread function while the modal waiting
            // form is shown. The message boxes inside it are therefore marshalled to the UI
            // thread.
            Common.Model.Services.OperationsManager.ThreadFunc = new Model.Services.OperationsManager.ParametrizedThreadStart(ValidateHashCode);
            // ThreadFunc and Parameter are set on the shared operations manager before ShowDialog.
            // The function receives this null parameter as nullParam.
            Common.Model.Services.OperationsManager.Parameter = null;

            waitingForm.ShowDialog(Manager.GUIFactory.MainForm);
        }

        private void ValidateHashCode(object nullParam)
        {
            // Sets the progress message shown while the hashes are checked.
            Common.Model.Services.OperationsManager.OnSetMessage("Application.Database.Opening.Validate");

            // The match message is the default. The mismatch branch below replaces it before
            // showing it.
            string info = Common.ResourceManager.GetString("Application.ValidateHashCode.Equal");
            // A false result from ValidateDatabase means the stored hashes no longer match. That
            // is reported as a warning, and a match as information.
            if (!Common.Model.Services.HashManager.ValidateDatabase())
            {
                info = Common.ResourceManager.GetString("Application.ValidateHashCode.ModificationDetected");
                // The result is known on the worker side, but the message box is shown through
                // ParentControl's thread with ParentControl as owner.
                CrossThreadOperation.Invoke(ParentControl, delegate()
                {
                    MessageBox.Show(ParentControl, info, Common.ResourceManager.GetString("Application.Name.Full") + ": " + Common.ResourceManager.GetString("Application.ValidateHashCode"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                });
            }
            else
            {
                CrossThreadOperation.Invoke(ParentControl, delegate()
                {
                    MessageBox.Show(ParentControl, info, Common.ResourceManager.GetString("Application.Name.Full") + ": " + Common.ResourceManager.GetString("Application.ValidateHashCode"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                });
            }
        }

        private void menuItemRecentFile_Click(object sender, EventArgs args)
        {
            try
            {
                // ConditionalSave returns true when the user cancels, in which case the current
                // case stays open.
                bool cancel = Common.MainLogic.FileCommands.ConditionalSave();
                // Nothing is opened and no message is shown when the save prompt is cancelled.
                if (!cancel)
                {

                    ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
                    // Recent-file items are labelled "&N path", so everything after the first
                    // space is the path. For example, "&3 case.db" gives "case.db". Paths that
                    // contain spaces survive because only the first space is used.
                    int spacePosition = menuItem.Text.IndexOf(' ');
                    // If the label had no space, IndexOf returns -1 and Substring(0) would keep
                    // the whole text, "&N" included.
                    String recentFile = menuItem.Text.Substring(spacePosition + 1);
                    FileInfo file = new FileInfo(recentFile);

                    // A listed file that no longer exists is reported, and nothing is opened.
                    if (!file.Exists)
                    {
                        MessageBox.Show(Common.ResourceManager.GetString("Application.FileNotExist"), Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }

                    // Any exception other than ApplicationException is not caught here.
                    Common.MainLogic.FileCommands.OpenFile(recentFile);
                }
            }
            catch (ApplicationException e)
            {
                // Shows both the message and the stack trace, because this handler has no other
                // log of the failure.
                MessageBox.Show(e.Message + "\n" + e.StackTrace, Common.ResourceManager.GetString("Application.Name.Full") + ": " + Common.ResourceManager.GetString("Application.DatabaseOpenError"),
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void menuItemNew_Click(object sender, EventArgs args)
        {
            // This handler runs no ConditionalSave prompt itself, unlike Close and the
            // recent-files items.
            Common.MainLogic.FileCommands.New();
        }

        private void menuItemAcquire_Click(object sender, EventArgs args)
        {
            // Goes through StartAcquisition, so the AcquisitionClick flag and the Device7 stick
            // branch apply.
            this.StartAcquisition(ParentControl);
        }

        private void menuItemQuickAcquire_Click(object sender, EventArgs args)
        {
            // Quick acquisition always uses the wizard, even under Device7, where BuildMenu does
            // not list it.
            this.StartQuickAcquisition(ParentControl);
        }

        private void menuItemContinueAcquire_Click(object sender, EventArgs args)
        {
            // Calls the wizard directly, bypassing StartAcquisition, so AcquisitionClick stays
            // false for continued acquisition.
            Common.AcquisitionManager.StartWizardAcquisition(ParentControl, GALRALIX.WizardAcquisition.AcquisitionTypes.ContinueAcquire);
        }

        private void menuItemExit_Click(object sender, EventArgs args)
        {
            Common.MainLogic.FileCommands.Exit();
        }

        private void menuItemComparer_Click(object sender, EventArgs args)
        {
            // The comparer and converter take Common.Model, so an empty database model is created
            // first when none exists.
            if (Common.Model == null)
            {
                Common.ModelPool.New(Model.Data.Storage.ModelPool.ModelTypes.Database);
            }

            // Both the comparer and the converter forms are shown modally, owned by the main form.
            Comparer.MainForm comparerMainForm = new Comparer.MainForm(Common.Model, Common.View, Common.ModelPool);

            comparerMainForm.ShowDialog(ParentControl);
        }

        private void menuItemConverter_Click(object sender, EventArgs args)
        {
            if (Common.Model == null)
            {
                Common.ModelPool.New(Model.Data.Storage.ModelPool.ModelTypes.Database);
            }

            GALRALIX.Converter.MainForm converterForm = new GALRALIX.Converter.MainForm(Common.Service, Common.Model, Common.ModelPool);
            converterForm.ShowDialog(ParentControl);

            // Offers to open the converted file. If opening fails, the dirty flag is cleared so no
            // save prompt follows for the failed model.
            if (ConverterManager.ConvertSuccess)
            {
                DialogResult result = MessageBox.Show(Common.ResourceManager.GetString("ConvertorManager.Action.Open"), Common.ResourceManager.GetString("ConvertorManager.Caption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                try
                {
                    if (DialogResult.Yes == result)
                    {
                        // Open takes the model by ref, so a local copy of Common.Model is passed.
                        // Whatever Open assigns to the local is not written back here.
                        IStorageModel model = Common.Model;
                        Common.ModelPool.Open(ref model, ConverterManager.FileName);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(" $Exception: " + e.Message + Environment.NewLine + e.StackTrace);
                    MessageBox.Show(Common.ResourceManager.GetString("Application.FileNotSupported"), Common.ResourceManager.GetString("Application.DatabaseOpenError"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Clears the dirty flag on whatever Common.Model holds after the failed open.
                    Common.Model.IsDirty = false;
                }
            }
        }

        private void menuItemAbout_Click(object sender, EventArgs args)
        {
            // Help, report, export, import, stick and burn handlers each pass the main form to a
            // FileCommands method, which carries out the command.
            Common.MainLogic.FileCommands.About(ParentControl);
        }

        private void menuItemRegistry_Click(object sender, EventArgs args)
        {
            Common.MainLogic.FileCommands.Registration(ParentControl);
        }

        private void menuItemReport_Click(object sender, EventArgs args)
        {
            Common.MainLogic.FileCommands.Report(ParentControl);
        }

        private void menuItemExportAll_Click(object sender, EventArgs e)
        {
            Common.MainLogic.FileCommands.Export(ParentControl);
        }

        private void menuItemExportToXML_Click(object sender, EventArgs e)
        {
            // Each XML export starts a fresh report wizard with the XML scheme preselected.
            Common.WizardReportManager = new WizardReportManager();
            Common.WizardReportManager.SelectedScheme = new Scheme("XML", "", new FileInfo("any_file"), new string[0], true, false, false);
            Common.WizardReportManager.SelectedType = "XML";
            Common.WizardReportManager.ShowDialog(ParentControl);
        }

        private void menuItemExportToLink2_Click(object sender, EventArgs e)
        {
            // The Link2 export manager is created once and reused for every later export.
            if (Common.WizardExportManager == null)
            {
                Common.WizardExportManager = new WizardExportManager();
            }
            // Exports starting from Common.Model.Root, the top of the case tree.
            Common.WizardExportManager.ExportToLink2(Common.Model.Root);
        }

        private void menuItemImport_Click(object sender, EventArgs e)
        {
            Common.MainLogic.FileCommands.Import(ParentControl);
        }

        private void menuItemImportStick_Click(object sender, EventArgs e)
        {
            Common.MainLogic.FileCommands.ImportStick(ParentControl);
        }

        private void menuItemCleanStick_Click(object sender, EventArgs e)
        {
            Common.MainLogic.FileCommands.CleanStick(ParentControl);
        }

        private void menuItemUpdateStick_Click(object sender, EventArgs e)
        {
            Common.MainLogic.FileCommands.UpdateStick(ParentControl);
        }

        private void menuItemSimCloner_Click(object sender, EventArgs e)
        {
            Common.MainLogic.FileCommands.StartSimCloner(ParentControl);
        }

        private void menuItemBurnCase_Click(object sender, EventArgs args)
        {
            Common.MainLogic.FileCommands.BurnCase(ParentControl);
        }

        private void menuItemBookmarksDialog_Click(object sender, EventArgs args)
        {
            // Reset to null before the dialog opens, so no earlier bookmark is carried into it.
            Common.BookmarkManager.Bookmark = null;
            Common.BookmarkManager.OnShowBookmarkDialog(ParentControl);
        }

        private void menuItemAddAttachment_Click(object sender, EventArgs args)
        {
            Common.AttachmentsManager.ShowAttachmentDialog(ParentControl, true);
            // After the attachment dialog returns, the attachments pane is shown.
            attachmentTabPage.Show();
        }

        private void menuItemFindMain_Click(object sender, EventArgs args)
        {
            // Search results open as a tab in the bookmark pane, so the bookmark pane must already
            // be docked.
            this.searchTabPage.Show(this.bookmarkTabPage.Pane, null);
            Common.SearchManager.ShowSearchDialog(ParentControl);
        }

        private void menuItemFindAgain_Click(object sender, EventArgs args)
        {
            // Find Again opens the same search dialog as Find. This class has no separate path for
            // repeating a search.
            this.searchTabPage.Show(this.bookmarkTabPage.Pane, null);
            Common.SearchManager.ShowSearchDialog(ParentControl);
        }

        private void menuItemExport_Click(object sender, EventArgs args)
        {
            // Export, Go To, Select All and Copy are all carried out by Common.Manager. This class
            // only decides when these items are enabled.
            Common.Manager.ExportSelectedNode();
        }

        private void menuItemGoTo_Click(object sender, EventArgs args)
        {
            Common.Manager.OnGoTo();
        }

        private void menuItemSelectAll_Click(object sender, EventArgs e)
        {
            Common.Manager.OnSelectAll();
        }

        private void menuItemCopy_Click(object sender, EventArgs e)
        {
            Common.Manager.OnCopy();
        }

        private void menuItemClose_Click(object sender, EventArgs args)
        {
            // The case is closed only if the save prompt was not cancelled.
            bool cancel = Common.MainLogic.FileCommands.ConditionalSave();
            if (!cancel)
            {
                // The close runs only after ConditionalSave returned false, so any unsaved changes
                // have been dealt with first.
                Common.MainLogic.FileCommands.Close(false);
            }
        }

        private void menuItemOpen_Click(object sender, EventArgs args)
        {
            // This handler runs no save prompt itself before opening.
            Common.MainLogic.FileCommands.Open();
        }

        private void menuItemSave_Click(object sender, EventArgs args)
        {
            Common.MainLogic.FileCommands.Save();
            // The title is refreshed after saving, since Save As can change the path.
            ParentControl.Text = Common.ResourceManager.GetString("Application.Name.Full") + " - " + Common.Model.GetPath();
        }

        private void menuItemSaveas_Click(object sender, EventArgs args)
        {
            Common.MainLogic.FileCommands.SaveAs();
            // Rebuilt from GetPath even if Save As was cancelled, in which case the unchanged path
            // is shown again. Unlike Model_DatabaseCreated, this always adds " - ".
            ParentControl.Text = Common.ResourceManager.GetString("Application.Name.Full") + " - " + Common.Model.GetPath();
        }

        private void menuItemCaseInfo_Click(object sender, EventArgs args)
        {
            GALRALIX.WizardCaseInfo.CaseInfoForm form = new GALRALIX.WizardCaseInfo.CaseInfoForm();
            // A new case info form is created and shown modally each time.
            form.ShowDialog(ParentControl);
        }

        private void menuItemOptions_Click(object sender, EventArgs args)
        {
            Common.MainLogic.FileCommands.Options(ParentControl);
        }

        /// <summary>
        /// Keeps the two language items mutually exclusive: the clicked item ends up checked and
        /// decides the stored language, which the string tables take at the next start.
        /// </summary>
        private void menuItemLanguage_Click(object sender, EventArgs args)
        {
            // CheckOnClick has already turned the clicked item over: the clicked item decides.
            this.menuItemRussian.Checked = sender == this.menuItemRussian;
            this.menuItemEnglish.Checked = !this.menuItemRussian.Checked;
            if (this.menuItemRussian.Checked)
            {
                // Only the stored options change here. The running menus and strings stay in the
                // current language.
                Common.Options.Language = Language.Russian;
            }
            else
            {
                Common.Options.Language = Language.English;
            }
            // Update settings
            Common.Options = new GALRALIX.OptionsComponents.Options(Common.Options);
            // The notice is shown in the current language, because the string tables are not
            // reloaded here.
            MessageBox.Show(Common.ResourceManager.GetString("Application.ChangeLanguage"), Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }



        /// <summary>
        /// Toggles a pane. A hidden pane is shown again on the main dock panel, not in its last
        /// pane.
        /// </summary>
        private void InvertDockState(DockContent dockContent)
        {
            if (dockContent.IsHidden)
            {
                dockContent.Show(this.dockPanel);
            }
            else
            {
                // Hiding keeps the content registered with its pane, so the next toggle can show
                // it again.
                dockContent.Hide();
            }
        }

        private void menuItemWorkspace_Click(object sender, EventArgs args)
        {
            // The Windows submenu toggles reach InvertDockState. The check marks are then set by
            // each pane's DockStateChanged handler rather than here.
            InvertDockState(workspaceTabPage);
        }

        private void menuItemBookmarks_Click(object sender, EventArgs args)
        {
            InvertDockState(bookmarkTabPage);
        }

        private void menuItemAttachments_Click(object sender, EventArgs args)
        {
            InvertDockState(attachmentTabPage);
        }

        private void menuItemSorter_Click(object sender, EventArgs args)
        {
            InvertDockState(sorterTabPage);
        }

        private void menuItemPalmEmulator_Click(object sender, EventArgs args)
        {
            // The same path CheckPalmEmulator tested. One new process is started per click.
            String pathToFile = Application.StartupPath + Common.ResourceManager.GetString("Application.PalmEmulatorPath");
            Process emulatorProcess = new Process();
            emulatorProcess.StartInfo = new ProcessStartInfo(pathToFile);
            emulatorProcess.Start();
        }

        private void menuItemDockContentProperties_Click(object sender, EventArgs args)
        {
            InvertDockState(dockContentProperties);
        }

        private void menuItemDefaultLayout_Click(object sender, EventArgs args)
        {
            // Restores the embedded default layout, or the hand-built one if the embedded layout
            // is unavailable.
            this.DefaultLayout();
        }

        private void menuItemWelcomePage_Click(object sender, EventArgs args)
        {
        }

        private void menuItemTextView_Click(object sender, EventArgs args)
        {
            // Records whether the user left the viewer hidden, after the toggle has taken effect.
            InvertDockState(streamTextViewTabPage);
            // The flag is read from Visible after the toggle. Showing the viewer clears it, and
            // hiding it sets it.
            streamTextViewTabPage.IsCustomHidden = !streamTextViewTabPage.Visible;
        }

        private void menuItemHexView_Click(object sender, EventArgs args)
        {
            InvertDockState(streamHexViewTabPage);
            // The hex viewer uses the same toggle-and-record steps as the text viewer, and so do
            // the grid, RTF, file and map viewers below.
            streamHexViewTabPage.IsCustomHidden = !streamHexViewTabPage.Visible;
        }

        private void menuItemGridView_Click(object sender, EventArgs args)
        {
            InvertDockState(gridTabPage);
            gridTabPage.IsCustomHidden = !gridTabPage.Visible;
        }

        private void menuItemRTFView_Click(object sender, EventArgs args)
        {
            InvertDockState(rtfViewTabPage);
            rtfViewTabPage.IsCustomHidden = !rtfViewTabPage.Visible;
        }

        private void menuItemFileView_Click(object sender, EventArgs args)
        {
            InvertDockState(viewFileTabPage);
            viewFileTabPage.IsCustomHidden = !viewFileTabPage.Visible;
        }

        private void menuItemMapView_Click(object sender, EventArgs args)
        {
            InvertDockState(mapViewTabPage);
            mapViewTabPage.IsCustomHidden = !mapViewTabPage.Visible;
        }

        private void menuItemMapTreeView_Click(object sender, EventArgs args)
        {
            InvertDockState(mapTreeViewTabPage);
            mapTreeViewTabPage.IsCustomHidden = !mapTreeViewTabPage.Visible;
        }

        private void menuItemToolbar_Click(object sender, EventArgs args)
        {
            // The toolbar's visibility and the menu check mark are flipped together, so the check
            // always shows whether the toolbar is visible.
            if (this.toolBarMain.Visible)
            {
                this.toolBarMain.Visible = false;
                this.menuItemToollbar.Checked = false;
            }
            else
            {
                this.toolBarMain.Visible = true;
                this.menuItemToollbar.Checked = true;
            }
        }

        private void menuItemStatusbar_Click(object sender, EventArgs args)
        {
            // statusBarControl is assigned in Build, so this toggle works only after Build.
            if (this.statusBarControl.Visible)
            {
                this.statusBarControl.Visible = false;
                this.menuItemStatusbar.Checked = false;
            }
            else
            {
                this.statusBarControl.Visible = true;
                this.menuItemStatusbar.Checked = true;
            }
        }

        /// <summary>
        /// The Viewers submenu is enabled only when at least one viewer item is currently listed in
        /// it.
        /// </summary>
        private void menuItemView_Popup(object sender, EventArgs args)
        {
            bool status = false;
            if (0 < this.menuItemViews.DropDownItems.Count)
            {
                status = true;
            }
            // Evaluated each time the View menu opens, after the viewers have added or removed
            // their items.
            this.menuItemViews.Enabled = status;
        }

        /// <summary>
        /// Adds or removes the child only when needed, so repeated status events do not duplicate
        /// or fail.
        /// </summary>
        private void ChangeMenuAppearance(ToolStripMenuItem parent, ToolStripMenuItem child, bool status)
        {
            if (status)
            {
                if (!parent.DropDownItems.Contains(child))
                {
                    // Adding an item that is already present would move or duplicate it, so
                    // Contains guards the add.
                    parent.DropDownItems.Add(child);
                }
            }
            else
            {
                if (parent.DropDownItems.Contains(child))
                {
                    parent.DropDownItems.Remove(child);
                }
            }
        }
        
        /// <summary>
        /// Layout is suspended for the duration of a manager repaint and resumed when it ends.
        /// </summary>
        private void Manager_RepaintBegin(object sender, EventArgs args)
        {
            // SuspendLayout and ResumeLayout nest, so each RepaintBegin needs a matching
            // RepaintEnd before the form lays itself out again.
            this.ParentControl.SuspendLayout();
        }

        private void Manager_RepaintEnd(object sender, EventArgs args)
        {
            this.ParentControl.ResumeLayout();
        }

        private void dockPanel_ActiveContentChanged(object sender, EventArgs args)
        {
            // True means the active pane is none of the four listed below, and the search results
            // are hidden.
            bool canSearchInHexViewOrTextView = false;            

            // Search results stay visible while the search, hex, text or bookmark pane is active,
            // so switching among them keeps the hit list. Any other active pane hides the results.
            // A null active content changes nothing.
            if (dockPanel.ActiveContent != null)
            {
                //Search Result Window does not get select when user change tab on Hex tabpage or Text Tabpage in Global Search.
                bool isSearchTabPage = searchTabPage.GetType() == dockPanel.ActiveContent.GetType();
                // The tests compare exact runtime types, so a subclass of one of these pages would
                // not count as a match.
                bool isHexViewTabPage = streamHexViewTabPage.GetType() == dockPanel.ActiveContent.GetType();
                bool isTextViewTabPage = streamTextViewTabPage.GetType() == dockPanel.ActiveContent.GetType();
                bool isBookmarkTabPage = bookmarkTabPage.GetType() == dockPanel.ActiveContent.GetType();
                
                canSearchInHexViewOrTextView = !(isSearchTabPage || isHexViewTabPage || isTextViewTabPage || isBookmarkTabPage);  
            }

            if (canSearchInHexViewOrTextView)
                Common.SearchManager.HideSearchResults();
            
        }

        private void sorterTabPage_DockStateChanged(object sender, EventArgs args)
        {
            // Keeps the Windows submenu check in step with the pane after any dock change,
            // including the user closing the pane from its own header.
            menuItemSorter.Checked = !sorterTabPage.IsHidden;
        }

        private void bookmarkTabPage_DockStateChanged(object sender, EventArgs args)
        {
            // Bookmark pane check mark, updated the same way as the sorter's.
            menuItemBookmarks.Checked = !bookmarkTabPage.IsHidden;
        }

        private void attachmentTabPage_DockStateChanged(object sender, EventArgs args)
        {
            menuItemAttachment.Checked = !attachmentTabPage.IsHidden;
        }

        /// <summary>
        /// Hiding the search pane also hides the results.
        /// </summary>
        private void searchTabPage_DockStateChanged(object sender, EventArgs args)
        {
            menuItemSearchResults.Checked = !searchTabPage.IsHidden;
            if (!menuItemSearchResults.Checked)
                Common.SearchManager.HideSearchResults();
        }

        private void workspaceTabPage_DockStateChanged(object sender, EventArgs args)
        {
            // Workspace pane check mark. Dock changes during layout loading also pass through
            // here.
            menuItemWorkspace.Checked = !workspaceTabPage.IsHidden;
        }

        private void dockContentProperties_DockStateChanged(object sender, EventArgs args)
        {
            menuItemDockContentProperties.Checked = !dockContentProperties.IsHidden;
        }

        private void streamHexViewTabPage_MenuStatusChanged(bool status)
        {
            // A viewer reports whether it has content for the current node. The Viewers submenu
            // gains or loses its item accordingly, and menuItemView_Popup then enables the submenu
            // only when it has items.
            ChangeMenuAppearance(menuItemViews, menuItemHexView, status);
        }

        /// <summary>
        /// The check mark and the user-hidden flag both follow the pane whenever its dock state
        /// changes.
        /// </summary>
        private void streamHexViewTabPage_DockStateChanged(object sender, EventArgs args)
        {
            menuItemHexView.Checked = !streamHexViewTabPage.IsHidden;
            // Unlike the Viewers menu toggles, which read Visible, this follows IsHidden directly.
            streamHexViewTabPage.IsCustomHidden = streamHexViewTabPage.IsHidden;
        }

        private void streamTextViewTabPage_MenuStatusChanged(bool status)
        {
            ChangeMenuAppearance(menuItemViews, menuItemTextView, status);
        }

        private void streamTextViewTabPage_DockStateChanged(object sender, EventArgs args)
        {
            // Text viewer counterpart of the hex handler above: the check mark and the hidden flag
            // follow IsHidden.
            menuItemTextView.Checked = !streamTextViewTabPage.IsHidden;
            streamTextViewTabPage.IsCustomHidden = streamTextViewTabPage.IsHidden;
        }

        private void gridTabPage_MenuStatusChanged(bool status)
        {
            ChangeMenuAppearance(menuItemViews, menuItemGridView, status);
        }

        private void gridTabPage_DockStateChanged(object sender, EventArgs args)
        {
            // Grid viewer counterpart, with the same two updates.
            menuItemGridView.Checked = !gridTabPage.IsHidden;
            gridTabPage.IsCustomHidden = gridTabPage.IsHidden;
        }

        private void RTFViewTabPage_MenuStatusChanged(bool status)
        {
            ChangeMenuAppearance(menuItemViews, menuItemRTFView, status);
        }

        private void RTFViewTabPage_DockStateChanged(object sender, EventArgs args)
        {
            // RTF viewer counterpart, with the same two updates.
            menuItemRTFView.Checked = !rtfViewTabPage.IsHidden;
            rtfViewTabPage.IsCustomHidden = rtfViewTabPage.IsHidden;
        }

        private void viewFileTabPage_MenuStatusChanged(bool status)
        {
            ChangeMenuAppearance(menuItemViews, menuItemFileView, status);
        }

        private void viewFileTabPage_DockStateChanged(object sender, EventArgs args)
        {
            // File viewer counterpart, with the same two updates.
            menuItemFileView.Checked = !viewFileTabPage.IsHidden;
            viewFileTabPage.IsCustomHidden = viewFileTabPage.IsHidden;
        }

        private void mapViewTabPage_MenuStatusChanged(bool status)
        {
            ChangeMenuAppearance(menuItemViews, menuItemMapView, status);
        }

        private void mapViewTabPage_DockStateChanged(object sender, EventArgs args)
        {
            // Map viewer counterpart, with the same two updates.
            menuItemMapView.Checked = !mapViewTabPage.IsHidden;
            mapViewTabPage.IsCustomHidden = mapViewTabPage.IsHidden;
        }

        private void mapTreeViewTabPage_MenuStatusChanged(bool status)
        {
            ChangeMenuAppearance(menuItemViews, menuItemMapTreeView, status);
        }

        private void mapTreeViewTabPage_DockStateChanged(object sender, EventArgs args)
        {
            // Placemarks viewer counterpart, with the same two updates.
            menuItemMapTreeView.Checked = !mapTreeViewTabPage.IsHidden;
            mapTreeViewTabPage.IsCustomHidden = mapTreeViewTabPage.IsHidden;
        }

        private void galleryTabPage_DockStateChanged(object sender, EventArgs e)
        {

        }



        /// <summary>
        /// Routes toolbar clicks to the same handlers the menu uses. Each check is independent, and
        /// only the one matching the clicked item fires.
        /// </summary>
        private void toolBarMain_ButtonClick(object sender, ToolStripItemClickedEventArgs args)
        {
            // sender here is the toolbar and args are the click arguments. The menu handlers
            // called below receive them unchanged.
            if (args.ClickedItem.Equals(this.toolBarButtonSave))
                this.menuItemSave_Click(sender, args);

            if (args.ClickedItem.Equals(this.toolBarButtonNew))
                this.menuItemNew_Click(sender, args);

            // Calls the manager directly rather than menuItemCopy_Click. Both end in
            // Common.Manager.OnCopy.
            if (args.ClickedItem.Equals(this.toolBarButtonCopy))
                Common.Manager.OnCopy();

            if (args.ClickedItem.Equals(this.toolBarButtonOpen))
                this.menuItemOpen_Click(sender, args);

            if (args.ClickedItem.Equals(this.toolBarButtonFillSort))
                this.menuItemFillSorter_Click(sender, args);

            if (args.ClickedItem.Equals(this.toolBarButtonAdvanceSort))
                this.menuItemAdvanceSorter_Click(sender, args);

            // Acquisition from the toolbar goes through StartAcquisition, so the Device7 stick
            // branch applies here too.
            if (args.ClickedItem.Equals(this.toolBarButtonAcquisition))
                StartAcquisition(ParentControl);

            // Bypasses StartAcquisition, so AcquisitionClick stays false, as with the menu item.
            if (args.ClickedItem.Equals(this.toolBarButtonContinueAcquisition))
                Common.AcquisitionManager.StartWizardAcquisition(ParentControl, GALRALIX.WizardAcquisition.AcquisitionTypes.ContinueAcquire);

            if (args.ClickedItem.Equals(this.toolBarButtonBookmarks))
                this.menuItemBookmarksDialog_Click(sender, args);

            if (args.ClickedItem.Equals(this.toolBarButtonFind))
            {
                // The same two calls as menuItemFindMain_Click, placed inline.
                this.searchTabPage.Show(this.bookmarkTabPage.Pane, null);
                Common.SearchManager.ShowSearchDialog(ParentControl);
            }

            if (args.ClickedItem.Equals(this.toolBarButtonOptions))
                this.menuItemOptions_Click(sender, args);

            // The hash-validation button is hidden by BuildToolBar, so this branch is reached only
            // if it is made visible.
            if (args.ClickedItem.Equals(this.toolBarButtonValidateHashCode))
                this.menuItemValidateHashCode_Click(sender, args);

            if (args.ClickedItem.Equals(this.toolBarButtonReport))
                this.menuItemReport_Click(sender, args);
        }
        #endregion
        #region Build

        private void BuildMenu()
        {

            // Initial size and position only. Build adds the strip to ParentControl, whose layout
            // then positions it.
            this.mainMenu.TabIndex = 0;

            this.mainMenu.Location = new Point(0, 0);
            this.mainMenu.Size = new Size(500, 24);

            // Which top-level menus exist depends on the service. Only Zalvetor and Device7 get
            // the stick menu. Any other service value leaves the top menu bar empty.
            switch (Common.Service)
            {
                case ServiceEnum.Zalvetor:
                case ServiceEnum.Device7:
                    // Zalvetor and Device7 get the same top-level menus, with the stick menu
                    // placed between Tools and Help.
                    this.mainMenu.Items.AddRange(new ToolStripItem[] {
                        this.menuItemFile,
                        this.menuItemEdit,
                        this.menuItemView,
                        this.menuItemCase,
                        this.menuItemTools,
                        this.menuItemMainStick,
                        this.menuItemHelp});
                    break;
                case ServiceEnum.Analyvist:
                    // Analyvist gets the same menus without the stick menu.
                    this.mainMenu.Items.AddRange(new ToolStripItem[] {
                        this.menuItemFile,
                        this.menuItemEdit,
                        this.menuItemView,
                        this.menuItemCase,
                        this.menuItemTools,
                        this.menuItemHelp});
                    break;
            }
            // The image list must be assigned before any item below takes an image from
            // mainMenu.ImageList by index.
            this.mainMenu.ImageList = this.GetImagesForMainMenu();

            // MergeIndex only matters when menus are merged. The order shown comes from the order
            // of the AddRange calls.
            this.menuItemFile.MergeIndex = 0;
            // The File menu differs per service. Only the last branch, used by Zalvetor and any
            // other service, contains Burn case and Export to Link2.
            if (Common.Service == ServiceEnum.Analyvist)
            {
                // The Analyvist and Device7 File menus are identical. Both omit Burn case and
                // Export to Link2.
                this.menuItemFile.DropDownItems.AddRange(new ToolStripItem[] {
                        this.menuItemNew,
                        this.menuItemOpen,
                        this.menuItemSave,
                        this.menuItemSaveas,
                        this.menuItemClose,
                        this.menuItem11,
                        this.menuItemExport,
                        this.menuItemExportToXML,
                        this.menuItemExportAll,
                        this.menuItemReport,
                        this.menuItemOpenWith,
                        this.menuItem12,
                        this.menuItemRecentFiles,
                        this.menuItem13,
                        this.menuItemExit});
            }
            else if (Common.Service == ServiceEnum.Device7)
            {
                this.menuItemFile.DropDownItems.AddRange(new ToolStripItem[] {
                        this.menuItemNew,
                        this.menuItemOpen,
                        this.menuItemSave,
                        this.menuItemSaveas,
                        this.menuItemClose,
                        this.menuItem11,
                        this.menuItemExport,
                        this.menuItemExportToXML,
                        this.menuItemExportAll,
                        this.menuItemReport,
                        this.menuItemOpenWith,
                        this.menuItem12,
                        this.menuItemRecentFiles,
                        this.menuItem13,
                        this.menuItemExit});
            }
            else
            {
                this.menuItemFile.DropDownItems.AddRange(new ToolStripItem[] {
                        this.menuItemNew,
                        this.menuItemOpen,
                        this.menuItemSave,
                        this.menuItemSaveas,
                        this.menuItemBurnCase,
                        this.menuItemClose,
                        this.menuItem11,
                        this.menuItemExport,
                        this.menuItemExportToXML,
                        this.menuItemExportToLink2,
                        this.menuItemExportAll,
                        this.menuItemReport,
                        this.menuItemOpenWith,
                        this.menuItem12,
                        this.menuItemRecentFiles,
                        this.menuItem13,
                        this.menuItemExit});
            }
            this.menuItemFile.Text = Common.ResourceManager.GetString("Menu.File");

            this.menuItemEdit.MergeIndex = 1;
            this.menuItemEdit.DropDownItems.AddRange(new ToolStripItem[] {
                this.menuItemCopy,
                this.menuItem7,
                this.menuItemSelectAll,
                this.menuItem2,
                this.menuItemFindMain,
                this.menuItemFindAgain,
                this.menuItemGoTo});
            this.menuItemEdit.Text = Common.ResourceManager.GetString("Menu.Edit");
            // DropDownOpening reruns the Edit checks each time the menu opens, so the items
            // reflect the active viewer at that moment.
            this.menuItemEdit.DropDownOpening += new EventHandler(this.menuItemEdit_Popup);

            this.menuItemView.MergeIndex = 2;
            this.menuItemView.DropDownItems.AddRange(new ToolStripItem[] {
                this.menuItemToollbar,
                this.menuItemStatusbar,
                this.menuItem4,
                this.menuItemWindows,
                this.menuItemViews,
                this.menuItem5,
                this.menuItemDefaultLayout});
            this.menuItemView.Text = Common.ResourceManager.GetString("Menu.View");
            // Enables the Viewers submenu only if some viewer has put its item there.
            this.menuItemView.DropDownOpening += new EventHandler(this.menuItemView_Popup);

            this.menuItemCase.MergeIndex = 3;
            // The Case menu has the same four items for all three services. Any other service
            // value leaves it empty.
            switch (Common.Service)
            {
                case ServiceEnum.Analyvist:
                    this.menuItemCase.DropDownItems.AddRange(new ToolStripItem[] {
                                this.menuItemBookmarksDialog,
                                this.menuItemAddAttachment,
                                this.menuItemValidateHashCode,
                                this.menuItemCaseInfo});
                    break;
                case ServiceEnum.Zalvetor:
                case ServiceEnum.Device7:
                    this.menuItemCase.DropDownItems.AddRange(new ToolStripItem[] {
                                this.menuItemBookmarksDialog,
                                this.menuItemAddAttachment,
                                this.menuItemValidateHashCode,
                                this.menuItemCaseInfo});
                    break;
            }
            // A fixed English caption, not taken from the resource strings like the other menus.
            this.menuItemCase.Text = "Case";

            this.menuItemAcquisition.MergeIndex = 4;
            // Device7 acquires only through the stick, so quick and continued acquisition are left
            // out.
            if (Common.Service == ServiceEnum.Device7)
            {
                // Device7 gets only the stick-import acquisition item here.
                this.menuItemAcquisition.DropDownItems.AddRange(new ToolStripItem[] {
                                this.menuItemAcquisitionData});
            }
            else
            {
                this.menuItemAcquisition.DropDownItems.AddRange(new ToolStripItem[] {
                                this.menuItemAcquisitionData,
                                this.menuItemQuickAcquisitionData,
                                this.menuItemContinueAcquire});
            }
            this.menuItemAcquisition.Text = "Acquisition";
            // .NET moves an item added to another collection out of its first one; Mono leaves it in
            // both and then draws it in neither. The Tools menu below takes these items over.
            this.menuItemAcquisition.DropDownItems.Clear();

            // Stick submenu. Analyvist leaves it empty, and the top-level menu is not added for
            // Analyvist either.
            this.menuItemMainStick.MergeIndex = 7;
            switch (Common.Service)
            {
                case ServiceEnum.Zalvetor:
                    this.menuItemMainStick.DropDownItems.AddRange(new ToolStripItem[] {
                                this.menuItemImportStick,
                                this.menuItemCleanStick,
                                this.menuItemUpdateStick});
                    break;
                case ServiceEnum.Device7:
                    this.menuItemMainStick.DropDownItems.AddRange(new ToolStripItem[] {
                                this.menuItemImportStick,
                                this.menuItemCleanStick,
                                this.menuItemUpdateStick});
                    break;
            }
            this.menuItemMainStick.Text = Common.ResourceManager.GetString("Menu.Stick");

            this.menuItemTools.MergeIndex = 5;
            switch (Common.Service)
            {
                case ServiceEnum.Analyvist:
                    // Analyvist's Tools menu holds only acquisition, options and language.
                    this.menuItemTools.DropDownItems.AddRange(new ToolStripItem[] {
                                this.menuItemAcquisitionData,
                                this.menuItem18,
                                this.menuItemOptions,
                                this.menuItemLanguage});
                    break;
                case ServiceEnum.Zalvetor:
                    // Zalvetor has the full Tools menu: all acquisition kinds, import, sorting,
                    // comparer, converter, emulator and SIM cloner.
                    this.menuItemTools.DropDownItems.AddRange(new ToolStripItem[] {
                                this.menuItemAcquisitionData,
                                this.menuItemQuickAcquisitionData,
                                this.menuItemContinueAcquire,
                                this.menuItem15,
                                this.menuItemImport,
                                this.menuItem18,
                                this.menuItemFillSorter,
                                this.menuItemAdvanceSorter,
                                this.menuItem16,
                                this.menuItemComparer,
                                this.menuItemConverter,
                                this.menuItemPalmEmulator,
                                this.menuItemSimCloner,
                                this.menuItem19,
                                this.menuItemOptions,
                                this.menuItemLanguage});
                    break;
                case ServiceEnum.Device7:
                    // Device7 lacks quick and continued acquisition, import, converter, emulator
                    // and SIM cloner.
                    this.menuItemTools.DropDownItems.AddRange(new ToolStripItem[] {
                                this.menuItemAcquisitionData,
                                this.menuItem15,
                                this.menuItemFillSorter,
                                this.menuItemAdvanceSorter,
                                this.menuItem16,
                                this.menuItemComparer,
                                this.menuItem19,
                                this.menuItemOptions,
                                this.menuItemLanguage});
                    break;
            }


            this.menuItemTools.Text = Common.ResourceManager.GetString("Menu.Tools");

            this.menuItemLanguage.MergeIndex = 6;
            // English and Russian are the only language choices. menuItemLanguage_Click keeps one
            // of them checked.
            this.menuItemLanguage.DropDownItems.AddRange(new ToolStripItem[] { 
                this.menuItemEnglish, 
                this.menuItemRussian });
            this.menuItemLanguage.Text = Common.ResourceManager.GetString("Menu.Language");

            this.menuItemHelp.MergeIndex = 6;
            // For Device7 and Analyvist the registration item appears only when the build is
            // neither Lic nor KeyTime. Other services never show it.
            if (Common.Service == ServiceEnum.Device7 || Common.Service == ServiceEnum.Analyvist)
            {
                // The Registration item's visibility depends on the loader's build kind. The two
                // listed kinds hide it.
                switch (Common.Loader.Registration.Build)
                {
                    case GALRALIX.PluginManager.Registration.BuildEnum.Lic:
                    case GALRALIX.PluginManager.Registration.BuildEnum.KeyTime:
                        this.menuItemHelp.DropDownItems.AddRange(new ToolStripItem[] 
                                    { 
                                        this.menuItemHowTo, 
                                        this.menuItemContextHelp,
                                        this.menuItemAbout});
                        break;
                    default:
                        this.menuItemHelp.DropDownItems.AddRange(new ToolStripItem[] 
                                    { 
                                        this.menuItemHowTo, 
                                        this.menuItemContextHelp,
                                        this.menuItemRegistry,
                                        this.menuItemAbout});
                        break;
                }
            }
            else
            {
                this.menuItemHelp.DropDownItems.AddRange(new ToolStripItem[] 
                                    { 
                                        this.menuItemHowTo, 
                                        this.menuItemContextHelp,
                                        this.menuItemAbout});
            }
            this.menuItemHelp.Text = this.menuItemHelp.Text = Common.ResourceManager.GetString("Menu.Help");


            //File
            this.menuItemNew.ShortcutKeys = Keys.Control | Keys.N;
            // Shortcut, text and click handler are set here, after the items have been placed in
            // their menus.
            this.menuItemNew.Text = Common.ResourceManager.GetString("Menu.File.New");
            this.menuItemNew.Click += new EventHandler(this.menuItemNew_Click);
            // Both ImageIndex and Image are set for New. The other items set only Image, picked
            // from the list by the same index.
            this.menuItemNew.ImageIndex = 0;
            this.menuItemNew.Image = this.mainMenu.ImageList.Images[0];

            this.menuItemOpen.ShortcutKeys = Keys.Control | Keys.O;
            this.menuItemOpen.Text = Common.ResourceManager.GetString("Menu.File.Open");
            this.menuItemOpen.Click += new EventHandler(this.menuItemOpen_Click);
            this.menuItemOpen.Image = this.mainMenu.ImageList.Images[1];

            this.menuItemSave.ShortcutKeys = Keys.Control | Keys.S;
            this.menuItemSave.Text = Common.ResourceManager.GetString("Menu.File.Save");
            // Save starts disabled. EnableActions or a dirty model turns it on.
            this.menuItemSave.Enabled = false;
            this.menuItemSave.Click += new EventHandler(this.menuItemSave_Click);
            this.menuItemSave.Image = this.mainMenu.ImageList.Images[2];

            this.menuItemSaveas.ShortcutKeys = Keys.Control | Keys.Shift | Keys.S;
            this.menuItemSaveas.Text = Common.ResourceManager.GetString("Menu.File.SaveAs");
            this.menuItemSaveas.Enabled = false;
            this.menuItemSaveas.Click += new EventHandler(this.menuItemSaveas_Click);

            this.menuItemClose.ShortcutKeys = Keys.Control | Keys.W;
            this.menuItemClose.Text = Common.ResourceManager.GetString("Menu.File.Close");
            this.menuItemClose.Click += new EventHandler(this.menuItemClose_Click);
            // Close starts disabled and is enabled by EnableActions once a case exists.
            this.menuItemClose.Enabled = false;

            this.menuItemBurnCase.Text = Common.ResourceManager.GetString("Menu.File.BurnCase");
            this.menuItemBurnCase.Click += new EventHandler(this.menuItemBurnCase_Click);
            this.menuItemBurnCase.Enabled = false;

            // [Import]
            this.menuItemImport.Text = Common.ResourceManager.GetString("Menu.Tools.Import");
            this.menuItemImport.Click += new EventHandler(this.menuItemImport_Click);
            this.menuItemImport.Enabled = false;
            // Index 15 is the Import picture in GetImagesForMainMenu.
            this.menuItemImport.Image = this.mainMenu.ImageList.Images[15];

            // [ImportStick]
            this.menuItemImportStick.Text = Common.ResourceManager.GetString("Menu.Stick.Import");
            this.menuItemImportStick.Click += new EventHandler(this.menuItemImportStick_Click);
            // Stick import starts disabled and is enabled by EnableActions for writable cases.
            this.menuItemImportStick.Enabled = false;

            // [CleanStick]
            this.menuItemCleanStick.Text = Common.ResourceManager.GetString("Menu.Stick.Clean");
            this.menuItemCleanStick.Click += new EventHandler(this.menuItemCleanStick_Click);
            // Clean and Update stick start enabled. Only DisableAllActions turns them off.
            this.menuItemCleanStick.Enabled = true;

            // [UpdateStick]
            this.menuItemUpdateStick.Text = Common.ResourceManager.GetString("Menu.Stick.Update");
            this.menuItemUpdateStick.Click += new EventHandler(this.menuItemUpdateStick_Click);
            this.menuItemUpdateStick.Enabled = true;



            this.menuItemExport.Text = Common.ResourceManager.GetString("Menu.File.ExportToFile");
            this.menuItemExport.Enabled = false;
            this.menuItemExport.ShortcutKeys = Keys.Control | Keys.E;
            this.menuItemExport.Click += new EventHandler(this.menuItemExport_Click);
            // Index 14 is the Export picture.
            this.menuItemExport.Image = this.mainMenu.ImageList.Images[14];

            this.menuItemExportToXML.Text = Common.ResourceManager.GetString("Menu.File.ExportXML");
            this.menuItemExportToXML.Enabled = false;
            this.menuItemExportToXML.Click += new EventHandler(this.menuItemExportToXML_Click);
            // Index 22 is the XML picture.
            this.menuItemExportToXML.Image = this.mainMenu.ImageList.Images[22];

            this.menuItemExportToLink2.Text = Common.ResourceManager.GetString("Menu.File.ExportToLink2");
            this.menuItemExportToLink2.Enabled = false;
            this.menuItemExportToLink2.Click += new EventHandler(this.menuItemExportToLink2_Click);
            // Index 23 is the Link2 picture.
            this.menuItemExportToLink2.Image = this.mainMenu.ImageList.Images[23];

            this.menuItemOpenWith.Text = Common.ResourceManager.GetString("Menu.File.OpenWith");
            this.menuItemOpenWith.Click += new EventHandler(this.menuItemOpenWith_Click);
            // Open With is enabled per selected node by Manager_SelectedNodeChanged.
            this.menuItemOpenWith.Enabled = false;

            this.menuItemExportAll.Text = Common.ResourceManager.GetString("Menu.File.ExportAll");
            this.menuItemExportAll.Click += new EventHandler(this.menuItemExportAll_Click);
            // Export All starts disabled. The created, opened and changed handlers enable it
            // through CheckExportAllMenuItem.
            this.menuItemExportAll.Enabled = false;

            this.menuItemReport.ShortcutKeys = Keys.Control | Keys.R;
            this.menuItemReport.Text = Common.ResourceManager.GetString("Menu.File.Report");
            this.menuItemReport.Enabled = false;
            this.menuItemReport.Click += new EventHandler(this.menuItemReport_Click);
            // Index 3 is the Report picture.
            this.menuItemReport.Image = this.mainMenu.ImageList.Images[3];

            this.menuItemRecentFiles.Text = Common.ResourceManager.GetString("Menu.File.RecentFiles");
            // Fills the recent-files submenu now, after its text is set. Later settings changes
            // rebuild it.
            this.RecentFiles();

            this.menuItemExit.ShortcutKeys = Keys.F4 | Keys.Alt;
            this.menuItemExit.Text = Common.ResourceManager.GetString("Menu.File.Exit");
            this.menuItemExit.Click += new EventHandler(this.menuItemExit_Click);
            // Index 12 is the Exit picture.
            this.menuItemExit.Image = this.mainMenu.ImageList.Images[12];

            //Edit
            this.menuItemCopy.MergeIndex = 0;
            this.menuItemCopy.Text = Common.ResourceManager.GetString("Menu.Edit.Copy");
            this.menuItemCopy.ShortcutKeys = Keys.Control | Keys.C;
            this.menuItemCopy.Click += new EventHandler(this.menuItemCopy_Click);
            this.menuItemCopy.Enabled = false;
            // Index 4 is the Copy picture. Copy starts disabled until a node is selected.
            this.menuItemCopy.Image = this.mainMenu.ImageList.Images[4];
            this.menuItem7.MergeIndex = 1;

            this.menuItemSelectAll.MergeIndex = 2;
            this.menuItemSelectAll.Text = Common.ResourceManager.GetString("Menu.Edit.SelectAll");
            this.menuItemSelectAll.Click += new EventHandler(this.menuItemSelectAll_Click);
            this.menuItemSelectAll.ShortcutKeys = Keys.Control | Keys.A;
            // Select All is enabled only by CheckSelectAllMenuItem, for an active, non-empty
            // viewer.
            this.menuItemSelectAll.Enabled = false;
            this.menuItem2.MergeIndex = 3;

            this.menuItemFindMain.MergeIndex = 4;
            this.menuItemFindMain.Text = Common.ResourceManager.GetString("Menu.Edit.Find");
            this.menuItemFindMain.Enabled = false;
            this.menuItemFindMain.ShortcutKeys = Keys.Control | Keys.F;
            this.menuItemFindMain.Click += new EventHandler(this.menuItemFindMain_Click);
            // Index 5 is the Find picture. Find starts disabled until EnableActions.
            this.menuItemFindMain.Image = this.mainMenu.ImageList.Images[5];

            this.menuItemFindAgain.MergeIndex = 5;
            this.menuItemFindAgain.Text = Common.ResourceManager.GetString("Menu.Edit.FindAgain");
            this.menuItemFindAgain.Enabled = false;
            // F3 opens the same search dialog as Ctrl+F.
            this.menuItemFindAgain.ShortcutKeys = Keys.F3;
            this.menuItemFindAgain.Click += new EventHandler(this.menuItemFindAgain_Click);

            this.menuItemGoTo.MergeIndex = 6;
            this.menuItemGoTo.Text = Common.ResourceManager.GetString("Menu.Edit.GoTo");
            this.menuItemGoTo.Click += new EventHandler(this.menuItemGoTo_Click);
            // Go To starts disabled, and CheckGoToMenuItem enables it for a non-empty hex or text
            // viewer.
            this.menuItemGoTo.Enabled = false;

            //View
            //    menuItemItems
            this.menuItemToollbar.Checked = true;
            this.menuItemToollbar.MergeIndex = 0;
            this.menuItemToollbar.Text = Common.ResourceManager.GetString("Menu.View.Toolbar");
            // Both bar toggles start checked because both bars start visible.
            this.menuItemToollbar.Click += new EventHandler(this.menuItemToolbar_Click);

            this.menuItemStatusbar.Checked = true;
            this.menuItemStatusbar.MergeIndex = 1;
            this.menuItemStatusbar.Text = Common.ResourceManager.GetString("Menu.View.Statusbar");
            this.menuItemStatusbar.Click += new EventHandler(this.menuItemStatusbar_Click);

            this.menuItem4.MergeIndex = 2;

            this.menuItemWindows.Text = Common.ResourceManager.GetString("Menu.View.Windows");
            this.menuItemWindows.MergeIndex = 3;
            if (Common.Service == ServiceEnum.Analyvist)
            {
                // Analyvist's Windows submenu has no sorter and no search results entry.
                this.menuItemWindows.DropDownItems.AddRange(new ToolStripItem[] {
				menuItemWorkspace,
				menuItemBookmarks,
                menuItemDockContentProperties,
                menuItemAttachment});
            }
            else
            {
                // Other services list all six panes.
                this.menuItemWindows.DropDownItems.AddRange(new ToolStripItem[] {
				menuItemWorkspace,
				menuItemBookmarks,
                menuItemSorter,
                menuItemDockContentProperties,
                menuItemAttachment,
                menuItemSearchResults});
            }

            this.menuItemWorkspace.MergeIndex = 0;
            this.menuItemWorkspace.Text = Common.ResourceManager.GetString("Menu.View.Windows.Workspace");
            this.menuItemWorkspace.Click += new EventHandler(this.menuItemWorkspace_Click);

            this.menuItemBookmarks.MergeIndex = 1;
            this.menuItemBookmarks.Text = Common.ResourceManager.GetString("Menu.View.Windows.Bookmarks");
            this.menuItemBookmarks.Click += new EventHandler(this.menuItemBookmarks_Click);

            this.menuItemSorter.MergeIndex = 2;
            this.menuItemSorter.Text = Common.ResourceManager.GetString("Menu.View.Windows.Sorter");
            this.menuItemSorter.Click += new EventHandler(this.menuItemSorter_Click);

            // The merge indexes shift down by one under Analyvist because the sorter item is
            // absent from its Windows submenu.
            this.menuItemDockContentProperties.MergeIndex = Common.Service == ServiceEnum.Analyvist ? 2 : 3;
            this.menuItemDockContentProperties.Text = Common.ResourceManager.GetString("Menu.View.Windows.Properties");
            this.menuItemDockContentProperties.Click += new EventHandler(this.menuItemDockContentProperties_Click);

            this.menuItemAttachment.MergeIndex = Common.Service == ServiceEnum.Analyvist ? 3 : 4;
            this.menuItemAttachment.Text = Common.ResourceManager.GetString("Menu.View.Windows.Attachments");
            this.menuItemAttachment.Click += new EventHandler(this.menuItemAttachments_Click);

            this.menuItemSearchResults.MergeIndex = Common.Service == ServiceEnum.Analyvist ? 4 : 5;
            this.menuItemSearchResults.Text = Common.ResourceManager.GetString("Menu.View.Windows.SearchResults");
            this.menuItemSearchResults.Click += new EventHandler(this.menuItemSearchResults_Click);

            // The Viewers submenu starts empty. It is filled through the viewers'
            // MenuStatusChanged events.
            this.menuItemViews.Text = Common.ResourceManager.GetString("Menu.View.Viewers");

            this.menuItem5.MergeIndex = 5;

            this.menuItemDefaultLayout.MergeIndex = 6;
            this.menuItemDefaultLayout.Text = Common.ResourceManager.GetString("Menu.View.RestoreLayout");
            this.menuItemDefaultLayout.Click += new EventHandler(this.menuItemDefaultLayout_Click);
            // Index 16 is the Layout picture.
            this.menuItemDefaultLayout.Image = this.mainMenu.ImageList.Images[16];

            this.menuItemWelcomePage.MergeIndex = 7;
            this.menuItemWelcomePage.Text = Common.ResourceManager.GetString("Menu.View.ShowWelcomePage");
            this.menuItemWelcomePage.Click += new EventHandler(this.menuItemWelcomePage_Click);

            //    menuItemViews
            this.menuItemTextView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.Text");
            this.menuItemTextView.Click += new EventHandler(this.menuItemTextView_Click);

            this.menuItemHexView.MergeIndex = 1;
            this.menuItemHexView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.Hex");
            this.menuItemHexView.Click += new EventHandler(this.menuItemHexView_Click);

            this.menuItemGridView.MergeIndex = 2;
            this.menuItemGridView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.Grid");
            this.menuItemGridView.Click += new EventHandler(this.menuItemGridView_Click);

            this.menuItemFileView.MergeIndex = 3;
            this.menuItemFileView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.File");
            this.menuItemFileView.Click += new EventHandler(this.menuItemFileView_Click);

            this.menuItemRTFView.MergeIndex = 4;
            this.menuItemRTFView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.RTF");
            this.menuItemRTFView.Click += new EventHandler(this.menuItemRTFView_Click);

            this.menuItemMapView.MergeIndex = 5;
            this.menuItemMapView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.Map");
            this.menuItemMapView.Click += new EventHandler(this.menuItemMapView_Click);

            this.menuItemMapTreeView.MergeIndex = 6;
            this.menuItemMapTreeView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.Placemarks");
            this.menuItemMapTreeView.Click += new EventHandler(this.menuItemMapTreeView_Click);
            // Help
            this.menuItemAbout.MergeIndex = 0;
            this.menuItemAbout.Text = Common.ResourceManager.GetString("Menu.View.Help.About");
            this.menuItemAbout.Click += new EventHandler(this.menuItemAbout_Click);

            this.menuItemRegistry.MergeIndex = 0;
            this.menuItemRegistry.Text = Common.ResourceManager.GetString("Menu.Help.Registartion");
            this.menuItemRegistry.Click += new EventHandler(menuItemRegistry_Click);

            this.menuItemContextHelp.MergeIndex = 1;
            this.menuItemContextHelp.Text = Common.ResourceManager.GetString("Menu.View.Help.ContextHelp");
            this.menuItemContextHelp.ShortcutKeys = Keys.F1;
            this.menuItemContextHelp.Click += new EventHandler(menuItemContextHelp_Click);
            // Index 17 is the Help picture, used by the F1 context help item.
            this.menuItemContextHelp.Image = this.mainMenu.ImageList.Images[17];

            this.menuItemHowTo.MergeIndex = 2;
            this.menuItemHowTo.Text = Common.ResourceManager.GetString("Menu.View.Help.HowTo");
            // How-To uses its own HelpController, separate from F1 context help.
            this.menuItemHowTo.Click += new EventHandler(MenuItemHowTo_Click);

            this.menuItemAcquisitionData.Enabled = false;
            this.menuItemAcquisitionData.MergeIndex = 0;
            // Under Device7 the acquisition item runs the stick import and is labelled as such.
            // Elsewhere it opens the acquisition wizard. The same F5 shortcut serves both.
            if (Common.Service == ServiceEnum.Device7)
            {
                this.menuItemAcquisitionData.Click += new EventHandler(this.menuItemImportStick_Click);
                this.menuItemAcquisitionData.Text = Common.ResourceManager.GetString("Menu.Stick.Import");
            }
            else
            {
                this.menuItemAcquisitionData.Click += new EventHandler(this.menuItemAcquire_Click);
                this.menuItemAcquisitionData.Text = Common.ResourceManager.GetString("Menu.View.Tools.Acquisition");
            }
            this.menuItemAcquisitionData.ShortcutKeys = Keys.F5;
            // Index 7 is the acquisition picture, shared by the stick-import and wizard labels.
            this.menuItemAcquisitionData.Image = this.mainMenu.ImageList.Images[7];

            this.menuItemQuickAcquisitionData.Enabled = false;
            this.menuItemQuickAcquisitionData.MergeIndex = 1;
            this.menuItemQuickAcquisitionData.Text = Common.ResourceManager.GetString("Menu.View.Tools.QAcquisition");
            // Quick acquisition is enabled by CheckQuickAcqDataMenuItem for writable saved cases.
            this.menuItemQuickAcquisitionData.Click += new EventHandler(this.menuItemQuickAcquire_Click);

            this.menuItemContinueAcquire.Enabled = false;
            this.menuItemContinueAcquire.MergeIndex = 2;
            this.menuItemContinueAcquire.Text = Common.ResourceManager.GetString("Menu.View.Tools.ContinueAcquire");
            this.menuItemContinueAcquire.Click += new EventHandler(this.menuItemContinueAcquire_Click);
            // Index 8 is the Continue picture. Continue acquisition is enabled by
            // CheckConAcqMenuItem.
            this.menuItemContinueAcquire.Image = this.mainMenu.ImageList.Images[8];

            this.menuItem15.MergeIndex = 4;

            this.menuItem16.MergeIndex = 4;

            this.menuItemValidateHashCode.MergeIndex = 5;
            this.menuItemValidateHashCode.Text = Common.ResourceManager.GetString("Menu.View.Tools.ValidateHashCodes");
            // Hash validation starts disabled until EnableActions, and DisableActions turns it off
            // again.
            this.menuItemValidateHashCode.Enabled = false;
            this.menuItemValidateHashCode.Visible = true;
            this.menuItemValidateHashCode.Click += new EventHandler(this.menuItemValidateHashCode_Click);

            this.menuItemFillSorter.Enabled = false;
            this.menuItemFillSorter.MergeIndex = 5;
            this.menuItemFillSorter.Text = Common.ResourceManager.GetString("Menu.Tools.FillSorter");
            // Index 20 is the sorter picture. Sorting starts disabled until EnableActions for a
            // writable case.
            this.menuItemFillSorter.Image = this.mainMenu.ImageList.Images[20];
            this.menuItemFillSorter.Click += new EventHandler(this.menuItemFillSorter_Click);

            this.menuItemAdvanceSorter.Enabled = false;
            this.menuItemAdvanceSorter.MergeIndex = 5;
            this.menuItemAdvanceSorter.Text = Common.ResourceManager.GetString("Menu.Tools.AdvanceSorter");
            // Index 21 is the advanced sorter picture.
            this.menuItemAdvanceSorter.Image = this.mainMenu.ImageList.Images[21];
            this.menuItemAdvanceSorter.Click += new EventHandler(this.menuItemAdvanceSorter_Click);

            // Disabled first, then enabled only if the emulator directory and executable are found
            // under the application folder.
            this.menuItemPalmEmulator.Enabled = false;
            CheckPalmEmulator();
            this.menuItemPalmEmulator.Text = Common.ResourceManager.GetString("Menu.View.Tools.PalmEmulator");
            this.menuItemPalmEmulator.Click += new EventHandler(menuItemPalmEmulator_Click);

            this.menuItemSimCloner.Enabled = true;
            this.menuItemSimCloner.Text = Common.ResourceManager.GetString("Menu.View.Tools.SimCloner");
            this.menuItemSimCloner.Click += new EventHandler(menuItemSimCloner_Click);
            // SIM cloner is visible only under Zalvetor, although it is always enabled here.
            if (ServiceEnum.Zalvetor == Common.Service)
            {
                this.menuItemSimCloner.Visible = true;
            }
            else
            {
                this.menuItemSimCloner.Visible = false;
            }

            this.menuItem18.MergeIndex = 6;
            this.menuItem18.MergeIndex = 6;

            this.menuItemBookmarksDialog.MergeIndex = 7;
            this.menuItemBookmarksDialog.Text = Common.ResourceManager.GetString("Menu.View.Tools.AddBookmark");
            // Insert opens the bookmark dialog while a bookmarkable node or grid cell is selected.
            this.menuItemBookmarksDialog.ShortcutKeys = Keys.Insert;
            this.menuItemBookmarksDialog.Enabled = false;
            this.menuItemBookmarksDialog.Click += new EventHandler(this.menuItemBookmarksDialog_Click);
            // Index 6 is the Bookmark picture.
            this.menuItemBookmarksDialog.Image = this.mainMenu.ImageList.Images[6];

            this.menuItemAddAttachment.Text = Common.ResourceManager.GetString("Menu.View.Tools.AddAttachment");
            this.menuItemAddAttachment.Enabled = false;
            this.menuItemAddAttachment.Click += new EventHandler(this.menuItemAddAttachment_Click);
            // Index 11 is the Attachment picture. Add attachment is enabled only for writable
            // cases.
            this.menuItemAddAttachment.Image = this.mainMenu.ImageList.Images[11];

            this.menuItemOptions.MergeIndex = 8;
            this.menuItemOptions.Text = Common.ResourceManager.GetString("Menu.View.Tools.Options");
            this.menuItemOptions.Click += new EventHandler(this.menuItemOptions_Click);
            // Index 10 is the Options picture. Options stays enabled in every state shown here.
            this.menuItemOptions.Image = this.mainMenu.ImageList.Images[10];
            this.menuItemOptions.MergeIndex = 8;

            this.menuItemCaseInfo.Enabled = false;
            this.menuItemCaseInfo.Text = Common.ResourceManager.GetString("Menu.View.Tools.CaseInfo");
            this.menuItemCaseInfo.Click += new EventHandler(this.menuItemCaseInfo_Click);
            // Index 19 is the Case info picture.
            this.menuItemCaseInfo.Image = this.mainMenu.ImageList.Images[19];

            this.menuItemConverter.MergeIndex = 4;
            this.menuItemConverter.Text = Common.ResourceManager.GetString("Menu.View.Tools.ConverterFile");
            // The converter is listed only under Zalvetor, and DisableAllActions turns it off
            // after a loader failure.
            this.menuItemConverter.Click += new EventHandler(this.menuItemConverter_Click);

            this.menuItemComparer.MergeIndex = 5;
            this.menuItemComparer.Text = Common.ResourceManager.GetString("Menu.View.Tools.CompareFiles");

            // The comparer is listed for Zalvetor and Device7.
            this.menuItemComparer.Click += new EventHandler(this.menuItemComparer_Click);

            // language
            this.menuItemEnglish.MergeIndex = 0;
            // Exactly one language item starts checked, taken from the current options.
            this.menuItemEnglish.Checked = Common.Options.Language == Language.English;
            this.menuItemEnglish.CheckOnClick = true;
            this.menuItemEnglish.Text = Common.ResourceManager.GetString("Menu.Language.English");
            this.menuItemEnglish.Click += new EventHandler(menuItemLanguage_Click);

            this.menuItemRussian.MergeIndex = 1;
            // If the stored language is neither English nor Russian, both items start unchecked.
            this.menuItemRussian.Checked = Common.Options.Language == Language.Russian;
            this.menuItemRussian.CheckOnClick = true;
            this.menuItemRussian.Text = Common.ResourceManager.GetString("Menu.Language.Russian");
            this.menuItemRussian.Click += new EventHandler(menuItemLanguage_Click);
        }

        private void MenuItemHowTo_Click(object sender, EventArgs e)
        {
            // Resolves the How-To file path each time, then shows it.
            string fullPath = HelpUtils.GetHowToFullPath();
            helpHowToController_.ShowHelp(fullPath);
        }

        /// <summary>
        /// Construct ToolBar
        /// </summary>
        private void BuildToolBar()
        {
            // The toolbar uses its own image list from GetImages, whose indices differ from the
            // menu list.
            ImageList imageList = GetImages();

            // The toolbar's own order differs from its field order: copy, acquisition and find
            // come before report. Separators 2 and 6 are hidden, together with copy and hash
            // validation.
            this.toolBarMain.Items.AddRange(new ToolStripItem[] {
				this.toolBarButtonNew,
				this.toolBarButtonOpen,
				this.toolBarButtonSave,
                this.toolBarButton1,
                this.toolBarButtonCopy,
                this.toolBarButton2,
                this.toolBarButtonAcquisition,
                this.toolBarButtonContinueAcquisition,
                this.toolBarButton3,
				this.toolBarButtonFind,
				this.toolBarButtonBookmarks,
                this.toolBarButton4,
                this.toolBarButtonReport,
                this.toolBarButton5,
                this.toolBarButtonFillSort,
				this.toolBarButtonAdvanceSort,
                this.toolBarButton6,
                this.toolBarButtonValidateHashCode,
                this.toolBarButton7,
                this.toolBarButtonOptions });
            // The buttons are added and given this image list before their ImageIndex values are
            // set, so each index resolves against GetImages.
            this.toolBarMain.ImageList = imageList;
            this.toolBarMain.Location = new Point(0, 24);
            this.toolBarMain.Name = "toolBarMain";
            this.toolBarMain.ShowItemToolTips = true;
            this.toolBarMain.Size = new Size(592, 28);
            this.toolBarMain.TabIndex = 1;
            this.toolBarMain.GripStyle = ToolStripGripStyle.Hidden;
            // Every toolbar click arrives at toolBarMain_ButtonClick, which matches the clicked
            // item against each button.
            this.toolBarMain.ItemClicked += new ToolStripItemClickedEventHandler(this.toolBarMain_ButtonClick);

            this.toolBarButtonNew.ImageIndex = 0;
            this.toolBarButtonNew.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonNew.Text = Common.ResourceManager.GetString("Toolbar.Text.New");
            this.toolBarButtonNew.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.New");

            this.toolBarButtonOpen.ImageIndex = 1;
            this.toolBarButtonOpen.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonOpen.Text = Common.ResourceManager.GetString("Toolbar.Text.Open");
            this.toolBarButtonOpen.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Open");

            this.toolBarButtonSave.ImageIndex = 2;
            this.toolBarButtonSave.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonSave.Text = Common.ResourceManager.GetString("Toolbar.Text.Save");
            this.toolBarButtonSave.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Save");
            // Save starts disabled and follows the model's dirty flag.
            this.toolBarButtonSave.Enabled = false;

            // Separator 2 is hidden along with the copy button it follows.
            this.toolBarButton2.Visible = false;

            this.toolBarButtonCopy.ImageIndex = 4;
            this.toolBarButtonCopy.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonCopy.Text = Common.ResourceManager.GetString("Toolbar.Text.Copy");
            this.toolBarButtonCopy.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Copy");
            this.toolBarButtonCopy.Enabled = false;
            // The copy button is hidden but still enabled and disabled by the selection handlers.
            this.toolBarButtonCopy.Visible = false;

            this.toolBarButtonReport.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonReport.Text = Common.ResourceManager.GetString("Toolbar.Text.Report");
            this.toolBarButtonReport.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Report");
            this.toolBarButtonReport.ImageIndex = 3;
            // Report starts disabled until EnableActions.
            this.toolBarButtonReport.Enabled = false;

            this.toolBarButtonBookmarks.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonBookmarks.Text = Common.ResourceManager.GetString("Toolbar.Text.AddBookmark");
            this.toolBarButtonBookmarks.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.AddBookmark");
            this.toolBarButtonBookmarks.ImageIndex = 6;
            // Bookmarks starts disabled until a node or grid cell is selected.
            this.toolBarButtonBookmarks.Enabled = false;

            this.toolBarButtonFillSort.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonFillSort.Text = Common.ResourceManager.GetString("Toolbar.Text.Sort");
            this.toolBarButtonFillSort.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Sort");
            // Index 12 in the toolbar list is the sorter picture.
            this.toolBarButtonFillSort.ImageIndex = 12;
            // Sort buttons are hidden under Analyvist, which has no sorter.
            this.toolBarButtonFillSort.Visible = Common.Service == ServiceEnum.Analyvist ? false : true;
            this.toolBarButtonFillSort.Enabled = false;

            this.toolBarButtonAdvanceSort.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonAdvanceSort.Text = Common.ResourceManager.GetString("Toolbar.Text.AdvancedSort");
            this.toolBarButtonAdvanceSort.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.AdvanceSort");
            // Index 13 is the advanced sorter picture.
            this.toolBarButtonAdvanceSort.ImageIndex = 13;
            this.toolBarButtonAdvanceSort.Visible = Common.Service == ServiceEnum.Analyvist ? false : true;
            this.toolBarButtonAdvanceSort.Enabled = false;

            this.toolBarButtonFind.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonFind.Text = Common.ResourceManager.GetString("Toolbar.Text.Find");
            this.toolBarButtonFind.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Find");
            this.toolBarButtonFind.ImageIndex = 5;
            // Find starts disabled until EnableActions.
            this.toolBarButtonFind.Enabled = false;

            this.toolBarButton6.Visible = false;

            this.toolBarButtonValidateHashCode.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonValidateHashCode.Text = Common.ResourceManager.GetString("Toolbar.Text.ValidateHashCodes");
            this.toolBarButtonValidateHashCode.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.ValidateHashCodes");
            this.toolBarButtonValidateHashCode.ImageIndex = 9;
            // Hash validation stays reachable through the Case menu, while this button is hidden.
            this.toolBarButtonValidateHashCode.Visible = false;

            this.toolBarButtonOptions.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonOptions.Text = Common.ResourceManager.GetString("Toolbar.Text.Options");
            this.toolBarButtonOptions.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Options");
            // Options has no Enabled setting here and stays usable in every state.
            this.toolBarButtonOptions.ImageIndex = 10;

            this.toolBarButtonAcquisition.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonAcquisition.Text = Common.ResourceManager.GetString("Toolbar.Text.Acquisition");
            // Acquisition starts disabled. CheckAcqDataMenuItemAndToolBar enables it for writable
            // saved cases.
            this.toolBarButtonAcquisition.Enabled = false;
            if (Common.Service == ServiceEnum.Device7)
            {
                // The Device7 tooltip names the stick, because StartAcquisition imports from the
                // stick for that service.
                this.toolBarButtonAcquisition.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.AcquisitionFromStick");
            }
            else
            {
                this.toolBarButtonAcquisition.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Acquisition");
            }
            this.toolBarButtonAcquisition.ImageIndex = 7;

            this.toolBarButtonContinueAcquisition.Enabled = false;
            this.toolBarButtonContinueAcquisition.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.toolBarButtonContinueAcquisition.Text = Common.ResourceManager.GetString("Toolbar.Text.ContinueAcquisition");
            this.toolBarButtonContinueAcquisition.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.ContinueAcquisition");
            // Index 8 is the Continue picture.
            this.toolBarButtonContinueAcquisition.ImageIndex = 8;
            // Continue acquisition appears on the toolbar only under Zalvetor.
            if (Common.Service != ServiceEnum.Zalvetor)
            {
                this.toolBarButtonContinueAcquisition.Visible = false;
            }
        }

        /// <summary>
        /// Main Build function
        /// </summary>
        public override void Build()
        {
            // The order in Build matters. BuildMenu runs before anything reads the menu image
            // list. The panes are created before their DockStateChanged handlers are attached.
            // LoadLayout runs last, so the check-mark handlers are already hooked when the panes
            // are placed.
            this.ParentControl.Icon = Common.ResourceManager.GetIcon("App.ico", Common.Service);

            // statusBar1
            this.statusBarControl = this.StatusBar as StatusBar;

            // ViewContainer
            this.viewControl = this.ViewContainer as ViewContainer;

            // No auto-hidden pane is shown when the panel is first laid out.
            this.dockPanel.ActiveAutoHideContent = null;
            this.dockPanel.Dock = DockStyle.Fill;
            this.dockPanel.Location = new Point(0, 0);
            this.dockPanel.Size = new Size(432, 30);
            this.dockPanel.ShowDocumentIcon = true;

            // BuildMenu runs first so its image list and items exist before the toolbar and panes
            // are wired.
            BuildMenu();
            BuildToolBar();

            // The splitter is added to viewControl, 3 pixels wide at x 300.
            this.viewControl.Controls.Add(this.splitter);

            this.viewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewControl.Location = new System.Drawing.Point(0, 0);
            this.viewControl.Name = "viewContainer";
            this.viewControl.Size = new System.Drawing.Size(432, 30);
            this.viewControl.TabIndex = 2;

            // The tool panes are created here, so they no longer hold null when layout loading
            // reads them.
            this.workspaceTabPage = new MainTreeTabPage();
            workspaceTabPage.Text = Common.ResourceManager.GetString("TabPage.Workspace");

            this.sorterTabPage = new SorterTabPage();
            // Hidden at once under Analyvist, which has no sorter. CustomLayout and
            // GetContentFromPersistString also skip it there.
            if (Common.Service == ServiceEnum.Analyvist) this.sorterTabPage.Hide();

            sorterTabPage.Text = Common.ResourceManager.GetString("TabPage.Sorter");

            this.bookmarkTabPage = new BookmarkTabPage();
            bookmarkTabPage.Text = Common.ResourceManager.GetString("TabPage.Bookmarks");

            //Global search tab
            this.searchTabPage = new SearchTabPage();
            searchTabPage.Text = Common.ResourceManager.GetString("TabPage.FindResults");
            searchTabPage.Icon = Common.ResourceManager.GetIcon("Find.ico");
            
            // The search pane's handler is wired here. The other panes are wired after the
            // controls are added to the form.
            this.searchTabPage.DockStateChanged += new System.EventHandler(this.searchTabPage_DockStateChanged);

            this.attachmentTabPage = new AttachmentTabPage();           
            attachmentTabPage.Text = Common.ResourceManager.GetString("TabPage.Attachments");

            // The properties pane is created last of the tool panes.
            this.dockContentProperties = new DockContentProperties();
            dockContentProperties.Text = Common.ResourceManager.GetString("TabPage.Properties");

            this.splitter.Location = new System.Drawing.Point(300, 0);
            this.splitter.Name = "splitter1";
            this.splitter.Size = new System.Drawing.Size(3, 262);
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;

            // viewers
            this.streamTextViewTabPage.Text = Common.ResourceManager.GetString("TabPage.View.Text");
            this.streamHexViewTabPage.Text = Common.ResourceManager.GetString("TabPage.View.Hex");
            this.gridTabPage.Text = Common.ResourceManager.GetString("TabPage.View.Grid");
            this.rtfViewTabPage.Text = Common.ResourceManager.GetString("TabPage.View.RTF");
            this.viewFileTabPage.Text = Common.ResourceManager.GetString("TabPage.View.Images");
            this.mapViewTabPage.Text = Common.ResourceManager.GetString("TabPage.View.Map");
            this.mapTreeViewTabPage.Text = Common.ResourceManager.GetString("TabPage.View.Placemarks");

            // statusBar1
            this.statusBarControl.Location = new System.Drawing.Point(0, 342);
            this.statusBarControl.Name = "statusBar1";
            // Panel 1 comes first and panel 2 second. SetStatusBarMessage writes to panel 2.
            this.statusBarControl.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																								 this.statusBarPanel1,
																								 this.statusBarPanel2});
            this.statusBarControl.ShowPanels = true;
            this.statusBarControl.Size = new System.Drawing.Size(592, 24);
            this.statusBarControl.TabIndex = 0;

            // statusBarPanel1
            this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            // With Spring sizing, panel 1 takes the space left by panel 2. Its width of 400 is
            // only a starting value.
            this.statusBarPanel1.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Sunken;
            this.statusBarPanel1.Width = 400;
            // statusBarPanel2
            this.statusBarPanel2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.statusBarPanel2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Sunken;
            this.statusBarPanel2.Width = 200;
            // Contents sizing with a minimum of 200 keeps panel 2 at least 200 pixels wide, even
            // for short messages.
            this.statusBarPanel2.MinWidth = 200;

            // add components to main form
            ParentControl.Controls.Add(this.dockPanel);
            // The Fill dock panel is added first, and docked controls are laid out from the last
            // added to the first. The dock panel is therefore laid out last and fills what the
            // menu, toolbar and status bar leave.
            ParentControl.Controls.Add(this.statusBarControl);
            ParentControl.Controls.Add(this.toolBarMain);
            ParentControl.Controls.Add(this.mainMenu);
            // Registers the strip as the form's main menu, which the form uses for keyboard menu
            // access.
            ParentControl.MainMenuStrip = this.mainMenu;

            // Resumes each strip without an immediate layout, then lays it out once.
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.toolBarMain.ResumeLayout(false);
            this.toolBarMain.PerformLayout();

            // Hands the dock panel to the shared manager, which other parts use to show content.
            Common.Manager.DockPanel = this.dockPanel;
            // Hides search results when the user moves to an unrelated pane.
            dockPanel.ActiveContentChanged += new EventHandler(this.dockPanel_ActiveContentChanged);
            this.workspaceTabPage.DockStateChanged += new EventHandler(this.workspaceTabPage_DockStateChanged);
            this.bookmarkTabPage.DockStateChanged += new EventHandler(this.bookmarkTabPage_DockStateChanged);
            this.sorterTabPage.DockStateChanged += new EventHandler(this.sorterTabPage_DockStateChanged);
            this.dockContentProperties.DockStateChanged += new EventHandler(this.dockContentProperties_DockStateChanged);
            this.attachmentTabPage.DockStateChanged += new EventHandler(this.attachmentTabPage_DockStateChanged);

            this.streamHexViewTabPage.DockStateChanged += new EventHandler(this.streamHexViewTabPage_DockStateChanged);
            this.streamTextViewTabPage.DockStateChanged += new EventHandler(this.streamTextViewTabPage_DockStateChanged);
            this.gridTabPage.DockStateChanged += new EventHandler(this.gridTabPage_DockStateChanged);
            this.rtfViewTabPage.DockStateChanged += new EventHandler(RTFViewTabPage_DockStateChanged);
            this.viewFileTabPage.DockStateChanged += new EventHandler(this.viewFileTabPage_DockStateChanged);
            // The gallery's handler is empty, so its dock changes update no menu.
            this.galleryTabPage.DockStateChanged += new EventHandler(this.galleryTabPage_DockStateChanged);
            this.mapViewTabPage.DockStateChanged += new EventHandler(this.mapViewTabPage_DockStateChanged);
            this.mapTreeViewTabPage.DockStateChanged += new EventHandler(this.mapTreeViewTabPage_DockStateChanged);

            // Each viewer's menu status drives its item in the Viewers submenu through
            // ChangeMenuAppearance.
            this.streamHexViewTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(streamHexViewTabPage_MenuStatusChanged);
            this.streamTextViewTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(streamTextViewTabPage_MenuStatusChanged);
            this.rtfViewTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(RTFViewTabPage_MenuStatusChanged);
            this.viewFileTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(viewFileTabPage_MenuStatusChanged);
            this.gridTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(gridTabPage_MenuStatusChanged);
            this.mapViewTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(mapViewTabPage_MenuStatusChanged);
            this.mapTreeViewTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(mapTreeViewTabPage_MenuStatusChanged);

            // The form's layout is suspended and resumed around each repaint by the manager.
            Common.Manager.RepaintBegin += new EventHandler(Manager_RepaintBegin);
            Common.Manager.RepaintEnd += new EventHandler(Manager_RepaintEnd);

            // Layout loading is the final step. Every pane must exist and be wired up by now, or
            // GetContentFromPersistString would return unset fields.
            this.LoadLayout();
        }

        /// <summary>
        /// Hides the six tool panes but none of the viewers.
        /// </summary>
        private void HideAllTabPages()
        {
            this.bookmarkTabPage.Hide();
            this.workspaceTabPage.Hide();
            this.dockContentProperties.Hide();
            this.sorterTabPage.Hide();
            this.attachmentTabPage.Hide();
            this.searchTabPage.Hide();
        }

        private void ShowAllBar()
        {
            // Shows the status bar and toolbar again and sets their check marks to match.
            statusBarControl.Show();
            this.menuItemStatusbar.Checked = true;
            toolBarMain.Show();
            this.menuItemToollbar.Checked = true;
        }

        private void CloseAllContents()
        {
            // Setting DockPanel to null detaches each content from the panel. This covers the tool
            // panes and all viewers, the gallery included.
            this.workspaceTabPage.DockPanel = null;
            this.dockContentProperties.DockPanel = null;
            this.bookmarkTabPage.DockPanel = null;
            this.attachmentTabPage.DockPanel = null;
            this.sorterTabPage.DockPanel = null;
            this.gridTabPage.DockPanel = null;
            this.streamTextViewTabPage.DockPanel = null;
            this.streamHexViewTabPage.DockPanel = null;
            this.rtfViewTabPage.DockPanel = null;
            this.viewFileTabPage.DockPanel = null;
            this.galleryTabPage.DockPanel = null;
            this.searchTabPage.DockPanel = null;
            this.mapViewTabPage.DockPanel = null;
            this.mapTreeViewTabPage.DockPanel = null;
        }

        private void ResetViewers()
        {
            // Every viewer, the gallery included, loses its user-hidden flag.
            streamHexViewTabPage.IsCustomHidden = false;
            streamTextViewTabPage.IsCustomHidden = false;
            gridTabPage.IsCustomHidden = false;
            rtfViewTabPage.IsCustomHidden = false;
            viewFileTabPage.IsCustomHidden = false;
            galleryTabPage.IsCustomHidden = false;
            mapViewTabPage.IsCustomHidden = false;
            mapTreeViewTabPage.IsCustomHidden = false;
        }

        public void SaveLayout()
        {
            // The layout is written as Unicode XML into memory and stored as bytes in the
            // settings. LoadLayout reads exactly these bytes back.
            MemoryStream stream = new MemoryStream();
            // SaveAsXml writes every registered content with its persist string. LoadLayout maps
            // those strings back through GetContentFromPersistString.
            dockPanel.SaveAsXml(stream, Encoding.Unicode);
            Common.Settings.GUILayout = stream.ToArray();
        }

        public void LoadLayout()
        {
            try
            {
                // The saved layout is the byte array written by SaveLayout. A null value means
                // nothing was saved yet, so the default layout is used instead.
                Byte[] guiLayout = Common.Settings.GUILayout;
                if (guiLayout != null)
                {
                    // Any failure while reading the saved layout falls back to DefaultLayout
                    // below, so a corrupt setting never leaves the window without panes.
                    this.dockPanel.LoadFromXml(new MemoryStream(guiLayout), new DeserializeDockContent(this.GetContentFromPersistString));
                    // Clears the user-hidden flag on every viewer after loading, so viewers hidden
                    // in a previous session start out unhidden.
                    this.ResetViewers();
                    // After a saved layout loads, the workspace pane becomes active and takes
                    // focus.
                    this.workspaceTabPage.Activate();
                    this.workspaceTabPage.Focus();
                }
                else
                {
                    this.DefaultLayout();
                }
            }
            catch (Exception)
            {
                this.DefaultLayout();
            }
        }

        private void DefaultLayout()
        {
            try
            {
                // Looks up the embedded default layout stream by name.
                Stream stream = Common.ResourceManager.GetResourceStream("DefaultLayout.xml");
                if (stream != null)
                {
                    // Every pane is detached from the dock panel before the default layout is
                    // loaded, so loading starts from an empty panel rather than merging with the
                    // current arrangement.
                    this.CloseAllContents();
                    // The toolbar and status bar are shown again, because restoring the layout
                    // only covers the dock panes.
                    this.ShowAllBar();
                    // Loads the embedded layout onto the now-empty panel, mapping names through
                    // the same callback as LoadLayout.
                    this.dockPanel.LoadFromXml(stream, new DeserializeDockContent(this.GetContentFromPersistString));
                    this.ResetViewers();
                    // Reassigns the current selection to itself after the panes have been placed
                    // again, so whatever the setter triggers runs against the newly laid-out
                    // viewers.
                    Common.Manager.SelectedNode = Common.Manager.SelectedNode;
                    this.workspaceTabPage.Activate();
                    this.workspaceTabPage.Focus();
                }
                else
                {
                    // With no embedded default layout resource, the hard-coded arrangement in
                    // CustomLayout is used. Any exception while loading the resource also ends
                    // there.
                    this.CustomLayout();
                }
            }
            catch (Exception ex)
            {
                // The failure is only traced before falling back to the hand-built layout.
                Trace.WriteLine("Message: " + ex.Message + Environment.NewLine + "Stack: " + ex.StackTrace);
                this.CustomLayout();
            }
        }

        /// <summary>
        /// Builds the layout by hand. The order matters because later panes are docked into the
        /// panes of earlier ones: Properties goes below the workspace pane, attachments, search and
        /// sorter share the bookmark pane, and hex and placemarks share the text pane under the
        /// grid. Moving a Show above the one whose Pane it uses would reference a pane that does
        /// not exist yet.
        /// </summary>
        private void CustomLayout()
        {
            // Bottom and left dock areas each take a quarter of the panel.
            this.dockPanel.DockBottomPortion = 0.25;
            this.dockPanel.DockLeftPortion = 0.25;
            this.ShowAllBar();
            // The workspace goes first because Properties docks into its pane.
            this.workspaceTabPage.Show(this.dockPanel, DockState.DockLeft);
            this.menuItemWorkspace.Checked = true;
            // Properties takes just under a quarter (0.2485) of the workspace pane's height,
            // docked at its bottom.
            this.dockContentProperties.Show(this.workspaceTabPage.Pane, DockAlignment.Bottom, 0.2485);
            this.menuItemDockContentProperties.Checked = true;
            // The bookmark pane takes the bottom quarter. Attachments and search join it as tabs.
            this.bookmarkTabPage.Show(this.dockPanel, DockState.DockBottom);
            this.menuItemBookmarks.Checked = true;
            this.attachmentTabPage.Show(this.bookmarkTabPage.Pane, null);
            this.searchTabPage.Show(this.bookmarkTabPage.Pane, null);
            this.menuItemSearchResults.Checked = true;
            if (Common.Service != ServiceEnum.Analyvist)
                this.sorterTabPage.Show(this.bookmarkTabPage.Pane, null);
            // Shown with only the panel, the grid takes its default place, which the text viewer
            // then splits.
            this.gridTabPage.Show(this.dockPanel);
            // The text viewer takes the bottom 30% of the grid's pane area. Hex and placemarks are
            // then added as tabs into that same pane.
            this.streamTextViewTabPage.Show(this.gridTabPage.Pane, DockAlignment.Bottom, 0.3);
            // Hex and placemarks are added as tabs to the text viewer's pane.
            this.streamHexViewTabPage.Show(this.streamTextViewTabPage.Pane, null);
            this.mapTreeViewTabPage.Show(this.streamTextViewTabPage.Pane, null);
            // Shown and then hidden at once, so the pane is registered with the dock panel and can
            // later be toggled with a plain Show. The gallery and RTF viewer below follow the same
            // pattern.
            this.viewFileTabPage.Show(this.dockPanel);
            this.viewFileTabPage.Hide();
            this.galleryTabPage.Show(this.dockPanel);
            this.galleryTabPage.Hide();

            // The viewers are redrawn only after all of them have been placed, so they paint at
            // their final sizes.
            this.gridTabPage.ReDraw();
            this.streamTextViewTabPage.ReDraw();
            this.streamHexViewTabPage.ReDraw();
            this.mapTreeViewTabPage.ReDraw();

            // The RTF viewer is placed at the bottom of the grid pane only after the redraws, and
            // is then hidden.
            this.rtfViewTabPage.Show(this.gridTabPage.Pane, DockAlignment.Bottom, 0.3);
            this.rtfViewTabPage.Hide();

            // The workspace ends up as the active pane, as it does after loading a saved or
            // default layout.
            this.workspaceTabPage.Activate();
            this.workspaceTabPage.Focus();
        }

        public override void Show()
        {
        }

        #endregion

        #region Startup functions

        /// <summary>
        /// AcquisitionClick is true only while the acquisition start call runs, which marks the
        /// acquisition as started from this command.
        /// </summary>
        private void StartAcquisition(Form parentForm)
        {
            Common.AcquisitionManager.AcquisitionClick = true;
            // For Device7, acquisition means importing from the stick instead of running the
            // wizard.
            if (Common.Service == ServiceEnum.Device7)
            {
                // Stick import, as for the Device7 acquisition menu item.
                Common.MainLogic.FileCommands.ImportStick(parentForm);
            }
            else
            {
                Common.AcquisitionManager.StartWizardAcquisition(parentForm, GALRALIX.WizardAcquisition.AcquisitionTypes.Acquisition);
            }
            // Reset after either branch returns. With no try/finally around the calls, an
            // exception from a start call leaves the flag set.
            Common.AcquisitionManager.AcquisitionClick = false;
        }

        private DialogResult StartWelcome(Form parentForm)
        {
            // Returns the welcome wizard's dialog result. Manager_MainFormShow starts acquisition
            // only for OK.
            return Common.WizardWelcomeManager.StartWelcomeWizard(parentForm);
        }

        private void StartQuickAcquisition(Form parentForm)
        {
            // Always opens the wizard in quick mode, with no service check.
            Common.AcquisitionManager.StartWizardAcquisition(parentForm, GALRALIX.WizardAcquisition.AcquisitionTypes.QuickAcquisition);
        }

        #endregion

        #region Sorter funcs
        
        private void menuItemFillSorter_Click(object sender, EventArgs e)
        {
            // The sorter pane is shown and brought to the front before sorting starts, so it is
            // visible for the run.
            this.sorterTabPage.Show();
            this.sorterTabPage.Activate();
            Common.MainLogic.FileCommands.FillSorter();
        }

        private void menuItemAdvanceSorter_Click(object sender, EventArgs e)
        {
            // The advanced sorter run shows the same pane in the same way.
            this.sorterTabPage.Show();
            this.sorterTabPage.Activate();
            Common.MainLogic.FileCommands.AdvanceSorter();
        }
        #endregion

        private void menuItemContextHelp_Click(object sender, EventArgs e)
        {
            // Resolves the context help path each time, then shows it with the F1 controller.
            string fullPath = HelpUtils.GetHelpFullPath();
            helpController_.ShowHelp(fullPath);
        }

        /// <summary>
        /// Paints the whole panel red with black text, using panel 2's current text.
        /// </summary>
        private void PDAConstructor_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent)
        {
            Graphics g = sbdevent.Graphics;
            StatusBar sb = (StatusBar)sender;

            // Drawing into a RectangleF copy of the bounds lets DrawString wrap and clip the text
            // inside the panel.
            RectangleF rectF = new RectangleF(sbdevent.Bounds.X, sbdevent.Bounds.Y, sbdevent.Bounds.Width, sbdevent.Bounds.Height);
            g.FillRectangle(Brushes.Red, sbdevent.Bounds);
            // The text uses the status bar's own font in black.
            g.DrawString(this.statusBarPanel2.Text, sb.Font, Brushes.Black, rectF);
        }

        /// <summary>
        /// Maximizes and shows the form, then notifies the manager. If the welcome wizard is
        /// enabled and the user confirms it with OK, acquisition starts right away.
        /// </summary>
        public void  Manager_MainFormShow()
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // Maximizes first, so the form is already full size when it becomes visible.
                this.ParentControl.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                this.ParentControl.Visible = true;
                // OnMainFormDone is raised before the welcome wizard, so listeners see the form
                // shown before any modal dialog opens.
                Common.Manager.OnMainFormDone(this.ParentControl, new EventArgs());
                if (Common.Manager.ShowWelcome)
                {
                    if (this.StartWelcome(this.ParentControl) == DialogResult.OK)
                    {
                        this.StartAcquisition(this.ParentControl);
                    }
                }
            });
        }

        private void Manager_CreateNewCase()
        {
            // Asks the manager to create its default case, on ParentControl's thread.
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                Common.Manager.OnCreateDefaultCase();
            });
        }

        public void ChangeSelectedPanel()
        {
            // Other parts can call this to bring the workspace pane to the front with focus.
            workspaceTabPage.Activate();
            workspaceTabPage.Focus();
        }

        /// <summary>
        /// After loader initialisation fails, nearly every command is disabled and the message is
        /// shown in red. loaderFailed keeps the recent-files list from being rebuilt and re-enabled
        /// later.
        /// </summary>
        private void Manager_LoaderInitFail(string message)
        {
            CrossThreadOperation.Invoke(ParentControl, delegate()
            {
                // Disables everything first, then shows the message in panel 2 and sets the flag.
                DisableAllActions();
                SetStatusBarMessage(message, Color.Red);
                loaderFailed = true;
            });
        }

        /// <summary>
        /// Closed-case state: Open and Recent Files stay enabled, and everything that needs an open
        /// case is disabled.
        /// </summary>
        private void DisableActions()
        {
            // Close, import, export, search, bookmark, attachment and continue-acquisition
            // commands need an open case.
            this.menuItemClose.Enabled = false;
            this.menuItemImport.Enabled = false;
            this.menuItemImportStick.Enabled = false;
            this.menuItemReport.Enabled = false;
            this.menuItemExportAll.Enabled = false;
            this.menuItemExportToXML.Enabled = false;
            this.menuItemExportToLink2.Enabled = false;
            this.menuItemOpenWith.Enabled = false;
            this.menuItemFindMain.Enabled = false;
            this.menuItemFindAgain.Enabled = false;
            this.menuItemBookmarksDialog.Enabled = false;
            this.menuItemAddAttachment.Enabled = false;
            this.menuItemContinueAcquire.Enabled = false;

            this.menuItemSave.Enabled = false;
            this.menuItemSaveas.Enabled = false;
            this.menuItemBurnCase.Enabled = false;
            // Open and Recent Files are enabled here, so DisableAllActions switches them off after
            // calling this.
            this.menuItemOpen.Enabled = true;
            this.menuItemRecentFiles.Enabled = true;
            this.menuItemExport.Enabled = false;
            this.menuItemValidateHashCode.Enabled = false;
            this.menuItemFillSorter.Enabled = false;
            this.menuItemCaseInfo.Enabled = false;
            // The emulator item is disabled here, and EnableActions re-checks it when a case is
            // opened.
            this.menuItemPalmEmulator.Enabled = false;
            this.menuItemImportStick.Enabled = false;

            this.toolBarButtonSave.Enabled = false;
            this.toolBarButtonCopy.Enabled = false;
            this.toolBarButtonReport.Enabled = false;
            this.toolBarButtonFind.Enabled = false;
            this.toolBarButtonFillSort.Enabled = false;
            this.toolBarButtonAdvanceSort.Enabled = false;
            this.toolBarButtonBookmarks.Enabled = false;
            this.toolBarButtonFind.Enabled = false;
            this.toolBarButtonContinueAcquisition.Enabled = false;
        }

        /// <summary>
        /// The loader-failure state: starting from the closed-case state, this also disables
        /// opening, creating, the stick, the comparer and the converter.
        /// </summary>
        private void DisableAllActions()
        {
            // Runs the closed-case rules first, then overrides the items they leave enabled.
            this.DisableActions();
            this.menuItemOpen.Enabled = false;
            this.menuItemNew.Enabled = false;
            this.menuItemRecentFiles.Enabled = false;
            this.menuItemSimCloner.Enabled = false;
            // The stick menu and both stick items are disabled, as are the SIM cloner, comparer
            // and converter.
            this.menuItemMainStick.Enabled = false;
            this.menuItemCleanStick.Enabled = false;
            this.menuItemUpdateStick.Enabled = false;
            this.menuItemComparer.Enabled = false;
            this.menuItemConverter.Enabled = false;
            this.toolBarButtonNew.Enabled = false;
            // Both the New and Open toolbar buttons are disabled alongside their menu items.
            this.toolBarButtonOpen.Enabled = false;
        }

        private void menuItemOpenWith_Click(object sender, EventArgs e)
        {
            // OpenSelectedNodeFile reports failure by returning false, and then a message is
            // shown.
            if (!Common.MainLogic.FileCommands.OpenSelectedNodeFile())
            {
                MessageBox.Show(this.ParentControl, Common.ResourceManager.GetString("MainTreeTabPage.CannotOpen"), Common.ResourceManager.GetString("Application.Name.Full"));
            }
        }

        private void menuItemEdit_Popup(object sender, EventArgs e)
        {
            // Reruns the Copy, Go To and Select All checks and the copy button check as the Edit
            // menu opens.
            this.CheckEditMenuItem();
        }

        private void menuItemSearchResults_Click(object sender, EventArgs e)
        {
            // Toggles the search pane. searchTabPage_DockStateChanged then updates the check mark
            // and hides results when it closes.
            InvertDockState(searchTabPage);
        }

        private void BookmarkManager_BookmarkListChanged()
        {
            // Brings the bookmark pane forward on any change to the bookmark list.
            this.bookmarkTabPage.Activate();
        }

        /// <summary>
        /// Hands selections made in the hex or text view back to the manager as a model selection.
        /// </summary>
        private void HexTextViewManager_SelectionChanged(object sender, RennoVia.Controls.Selection selection)
        {
            // Converts the view's selection into the model's Selection type, keeping Start and End
            // as they are.
            Common.Manager.SelectedData = new Model.Data.Selection(selection.Start, selection.End);
        }
    }
}

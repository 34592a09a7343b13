/*
 * Shows the attachments of the open database in a dockable three-column grid (icon, file name,
 * description) and runs attach, edit, delete, open, export, copy-name and properties from a
 * context menu and a matching toolbar. Model-switch events rehook the database events. Opening or
 * creating a database subscribes to the attachments component and enables the controls, while
 * closing unsubscribes and empties the grid. Rows of attachmentsDataTable and entries of the
 * attachments list are built and removed in step, so a selected row can be mapped back to its
 * Attachment by position. Button and menu states are recomputed from the selection and the model's
 * read-only flag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Data;
using System.Collections.Generic;
using WeifenLuo.WinFormsUI.Docking;
using Foundation;
using Model.Data.Components;
using Model.Data;
using System.IO;
using System.ComponentModel;
using Elegant.Grid;

namespace GALRALIX
{
	/// <summary>
	/// As DockContent it can be docked on any of the four edges set in InitializeComponent, and
	/// with HideOnClose the same instance survives the user closing it.
	/// </summary>
	public class AttachmentTabPage : DockContent
	{
        #region Containt
        #region Vars
        private ContextMenuStrip contextMenu;
        private Elegant.Grid.ImageCellStyle imageCellStyle;
        private Elegant.Grid.TextCellStyle textCellStyle1;
        private Elegant.Grid.BoundGridControl attachmentGrid;
        private Elegant.Grid.Column ImageColumn;
        private Elegant.Grid.Column attachmentNameColumn;
        private Elegant.Grid.Column columnDescription;
        private ToolStripMenuItem menuItemAdd;
        private ToolStripMenuItem menuItemDelete;
        private Elegant.Grid.TextCellStyle textCellStyle2;
        private ToolStripMenuItem menuItemExport;
        private ToolStripMenuItem menuItemProperties;
        private ToolStripSeparator menuItemSeparator;
        private ToolStripMenuItem menuItemEditDesrciption;
        private ToolStripMenuItem menuItemOpen;
        private ToolStripMenuItem menuItemCopy;
        /// <summary>
        /// Backing table bound to the grid; its columns are added in Init, not by the designer.
        /// </summary>
        private DataTable attachmentsDataTable = new DataTable();
        /// <summary>
        /// Holds the Attachment objects behind the rows. Only Repopulate adds to it; only the
        /// delete handler and Clear remove from it.
        /// </summary>
        private List<Attachment> attachments = new List<Attachment>();
        private System.ComponentModel.IContainer components; 
        private ToolStripContainer toolStripContainer;
        private ToolStrip toolStrip;
        private ToolStripButton toolStripItemAttach;
        /// <summary>
        /// The toolStripSpace labels only carry blank text to widen the gaps between buttons.
        /// Because they are items of toolStrip, the SetToolStripEnabled loop switches them along
        /// with the buttons.
        /// </summary>
        private ToolStripLabel toolStripSpace1;
        private ToolStripButton toolStripItemDelete;
        private ToolStripLabel toolStripSpace3;
        private ToolStripButton toolStripItemProperties;
        private ToolStripLabel toolStripSpace4;
        private ToolStripButton toolStripItemOpen;
        private ToolStripLabel toolStripSpace5;
        private ToolStripButton toolStripItemExport;
        private ToolStripButton toolStripItemCopy;
        private ToolStripLabel toolStripSpace6;

        /// <summary>
        /// Exposes the form's Tag under another name.
        /// </summary>
        public object Value
        {
            get { return this.Tag; }
            set { this.Tag = value; }
        } 
        #endregion

        #region Ctor
        /// <summary>
        /// Order matters: the licence key is assigned before any grid control is created,
        /// InitializeComponent builds the controls, and Init then needs those controls to add table
        /// columns, images and subscriptions.
        /// </summary>
        public AttachmentTabPage()
		{
            Elegant.Grid.GridLicenser.LicenseKey = "YOUR-ELEGANT-GRID-LICENSE-KEY";
			InitializeComponent();

			Init();
		} 
        #endregion

        #region InitializeComponents
        /// <summary>
        /// The toolbar sits in the top panel of a ToolStripContainer whose content panel holds the
        /// grid. Each toolbar button is wired to the same Click handler as its menu item, so every
        /// action has one implementation.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachmentTabPage));
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditDesrciption = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExport = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.attachmentGrid = new Elegant.Grid.BoundGridControl();
            this.ImageColumn = new Elegant.Grid.Column();
            this.imageCellStyle = new Elegant.Grid.ImageCellStyle();
            this.attachmentNameColumn = new Elegant.Grid.Column();
            this.textCellStyle1 = new Elegant.Grid.TextCellStyle();
            this.columnDescription = new Elegant.Grid.Column();
            this.textCellStyle2 = new Elegant.Grid.TextCellStyle();
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripItemAttach = new System.Windows.Forms.ToolStripButton();
            this.toolStripSpace1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripItemDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSpace3 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripItemOpen = new System.Windows.Forms.ToolStripButton();
            this.toolStripSpace4 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripItemExport = new System.Windows.Forms.ToolStripButton();
            this.toolStripSpace5 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripItemCopy = new System.Windows.Forms.ToolStripButton();
            this.toolStripSpace6 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripItemProperties = new System.Windows.Forms.ToolStripButton();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.attachmentGrid)).BeginInit();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemAdd,
            this.menuItemEditDesrciption,
            this.menuItemDelete,
            this.menuItemOpen,
            this.menuItemExport,
            this.menuItemCopy,
            this.menuItemSeparator,
            this.menuItemProperties});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(199, 164);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenu_Opening);
            // 
            // menuItemAdd
            // 
            this.menuItemAdd.Name = "menuItemAdd";
            this.menuItemAdd.Size = new System.Drawing.Size(198, 22);
            this.menuItemAdd.Text = "Attach File...";
            this.menuItemAdd.Click += new System.EventHandler(this.menuItemAddAttachment_Click);
            // 
            // menuItemEditDesrciption
            // 
            this.menuItemEditDesrciption.Name = "menuItemEditDesrciption";
            this.menuItemEditDesrciption.Size = new System.Drawing.Size(198, 22);
            this.menuItemEditDesrciption.Text = "Edit Description";
            this.menuItemEditDesrciption.Click += new System.EventHandler(this.menuItemEditDescription_Click);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Name = "menuItemDelete";
            this.menuItemDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.menuItemDelete.Size = new System.Drawing.Size(198, 22);
            this.menuItemDelete.Text = Common.ResourceManager.GetString("AttachmentDialog.Deleting.Button.Text");
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDeleteAttachment_Click);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Size = new System.Drawing.Size(198, 22);
            this.menuItemOpen.Text = "Open";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemExport
            // 
            this.menuItemExport.Name = "menuItemExport";
            this.menuItemExport.Size = new System.Drawing.Size(198, 22);
            this.menuItemExport.Text = "Export To ...";
            this.menuItemExport.Click += new System.EventHandler(this.menuItemExport_Click);
            // 
            // menuItemCopy
            // 
            this.menuItemCopy.Name = "menuItemCopy";
            this.menuItemCopy.ShortcutKeys = System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control;
            this.menuItemCopy.Size = new System.Drawing.Size(198, 22);
            this.menuItemCopy.Text = "Copy File Name";
            this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
            // 
            // menuItemSeparator
            // 
            this.menuItemSeparator.Name = "menuItemSeparator";
            this.menuItemSeparator.Size = new System.Drawing.Size(195, 6);
            // 
            // menuItemProperties
            // 
            this.menuItemProperties.Name = "menuItemProperties";
            this.menuItemProperties.Size = new System.Drawing.Size(198, 22);
            this.menuItemProperties.Text = "Properties";
            this.menuItemProperties.Click += new System.EventHandler(this.menuItemProperties_Click);
            // 
            // attachmentGrid
            // 
            this.attachmentGrid.Columns.AddRange(new Elegant.Grid.Column[] {
            this.ImageColumn,
            this.attachmentNameColumn,
            this.columnDescription});
            this.attachmentGrid.ColumnsAutoSizeMode = Elegant.Grid.ColumnAutoSizeMode.FillControl;
            this.attachmentGrid.ContextMenuStrip = this.contextMenu;
            this.attachmentGrid.DataMember = null;
            this.attachmentGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.attachmentGrid.FullRowFocus = true;
            this.attachmentGrid.GroupByBoxInfoTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.attachmentGrid.HorizontalScrollBarEnabled = false;
            this.attachmentGrid.HorizontalScrollBarVisible = false;
            this.attachmentGrid.Location = new System.Drawing.Point(0, 0);
            this.attachmentGrid.Name = "attachmentGrid";
            this.attachmentGrid.ShowFocusRectangle = false;
            this.attachmentGrid.ShowSelectionAlways = true;
            this.attachmentGrid.Size = new System.Drawing.Size(811, 298);
            this.attachmentGrid.TabIndex = 0;
            this.attachmentGrid.VerticalScrollBarEnabled = false;
            this.attachmentGrid.VerticalScrollBarVisible = false;
            this.attachmentGrid.SelectionChanged += new System.EventHandler(this.attachmentGrid_SelectionChanged);
            this.attachmentGrid.DataSourceChanged += new System.EventHandler(this.attachmentGrid_DataSourceChanged);
            // 
            // ImageColumn
            // 
            this.ImageColumn.AllowResizing = false;
            this.ImageColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.imageCellStyle});
            this.ImageColumn.CellType = typeof(Elegant.Grid.ImageCell);
            this.ImageColumn.DataPropertyName = "Image";
            this.ImageColumn.FillWeight = 2.48915F;
            this.ImageColumn.HeaderText = null;
            this.ImageColumn.MappingDisplayDataMember = null;
            this.ImageColumn.MappingValueDataMember = null;
            this.ImageColumn.MinimumWidth = 5;
            this.ImageColumn.Width = 13;
            // 
            // imageCellStyle
            // 
            this.imageCellStyle.AllowEdit = false;
            // 
            // attachmentNameColumn
            // 
            this.attachmentNameColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.textCellStyle1});
            this.attachmentNameColumn.DataPropertyName = "File";
            this.attachmentNameColumn.FillWeight = 142.952F;
            this.attachmentNameColumn.HeaderText = "File name";
            this.attachmentNameColumn.MappingDisplayDataMember = null;
            this.attachmentNameColumn.MappingValueDataMember = null;
            this.attachmentNameColumn.Width = 465;
            // 
            // textCellStyle1
            // 
            this.textCellStyle1.AllowEdit = false;
            this.textCellStyle1.TextColor = System.Drawing.SystemColors.WindowText;
            // 
            // columnDescription
            // 
            this.columnDescription.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.textCellStyle2});
            this.columnDescription.DataPropertyName = "Description";
            this.columnDescription.HeaderText = "Description";
            this.columnDescription.MappingDisplayDataMember = null;
            this.columnDescription.MappingValueDataMember = null;
            this.columnDescription.Width = 329;
            // 
            // textCellStyle2
            // 
            this.textCellStyle2.AllowEdit = false;
            this.textCellStyle2.TextColor = System.Drawing.SystemColors.WindowText;
            // 
            // toolStripContainer
            // 
            this.toolStripContainer.BottomToolStripPanelVisible = false;
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.attachmentGrid);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(811, 298);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.LeftToolStripPanelVisible = false;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.RightToolStripPanelVisible = false;
            this.toolStripContainer.Size = new System.Drawing.Size(811, 323);
            this.toolStripContainer.TabIndex = 1;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolStrip);
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripItemAttach,
            this.toolStripSpace1,
            this.toolStripItemDelete,
            this.toolStripSpace3,
            this.toolStripItemOpen,
            this.toolStripSpace4,
            this.toolStripItemExport,
            this.toolStripSpace5,
            this.toolStripItemCopy,
            this.toolStripSpace6,
            this.toolStripItemProperties});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(811, 25);
            this.toolStrip.Stretch = true;
            this.toolStrip.TabIndex = 1;
            this.toolStrip.Text = "toolStrip1";
            // 
            // toolStripItemAttach
            // 
            this.toolStripItemAttach.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemAttach.Image")));
            this.toolStripItemAttach.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripItemAttach.Name = "toolStripItemAttach";
            this.toolStripItemAttach.Size = new System.Drawing.Size(59, 22);
            this.toolStripItemAttach.Text = Common.ResourceManager.GetString("AttachmentDialog.Attach.Button.Text");
            this.toolStripItemAttach.Click += new System.EventHandler(this.menuItemAddAttachment_Click);
            // 
            // toolStripSpace1
            // 
            this.toolStripSpace1.Enabled = false;
            this.toolStripSpace1.Name = "toolStripSpace1";
            this.toolStripSpace1.Size = new System.Drawing.Size(31, 22);
            this.toolStripSpace1.Text = "        ";
            // 
            // toolStripItemDelete
            // 
            this.toolStripItemDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemDelete.Image")));
            this.toolStripItemDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripItemDelete.Name = "toolStripItemDelete";
            this.toolStripItemDelete.Size = new System.Drawing.Size(58, 22);
            this.toolStripItemDelete.Text = Common.ResourceManager.GetString("AttachmentDialog.Deleting.Button.Text");
            this.toolStripItemDelete.Click += new System.EventHandler(this.menuItemDeleteAttachment_Click);
            // 
            // toolStripSpace3
            // 
            this.toolStripSpace3.Enabled = false;
            this.toolStripSpace3.Name = "toolStripSpace3";
            this.toolStripSpace3.Size = new System.Drawing.Size(31, 22);
            this.toolStripSpace3.Text = "        ";
            // 
            // toolStripItemOpen
            // 
            this.toolStripItemOpen.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemOpen.Image")));
            this.toolStripItemOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripItemOpen.Name = "toolStripItemOpen";
            this.toolStripItemOpen.Size = new System.Drawing.Size(53, 22);
            this.toolStripItemOpen.Text = "Open";
            this.toolStripItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // toolStripSpace4
            // 
            this.toolStripSpace4.Enabled = false;
            this.toolStripSpace4.Name = "toolStripSpace4";
            this.toolStripSpace4.Size = new System.Drawing.Size(31, 22);
            this.toolStripSpace4.Text = "        ";
            // 
            // toolStripItemExport
            // 
            this.toolStripItemExport.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemExport.Image")));
            this.toolStripItemExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripItemExport.Name = "toolStripItemExport";
            this.toolStripItemExport.Size = new System.Drawing.Size(87, 22);
            this.toolStripItemExport.Text = "Export To ...";
            this.toolStripItemExport.Click += new System.EventHandler(this.menuItemExport_Click);
            // 
            // toolStripSpace5
            // 
            this.toolStripSpace5.Enabled = false;
            this.toolStripSpace5.Name = "toolStripSpace5";
            this.toolStripSpace5.Size = new System.Drawing.Size(31, 22);
            this.toolStripSpace5.Text = "        ";
            // 
            // toolStripItemCopy
            // 
            this.toolStripItemCopy.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemCopy.Image")));
            this.toolStripItemCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripItemCopy.Name = "toolStripItemCopy";
            this.toolStripItemCopy.Size = new System.Drawing.Size(98, 22);
            this.toolStripItemCopy.Text = "Copy File Name";
            this.toolStripItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
            // 
            // toolStripSpace6
            // 
            this.toolStripSpace6.Enabled = false;
            this.toolStripSpace6.Name = "toolStripSpace6";
            this.toolStripSpace6.Size = new System.Drawing.Size(31, 22);
            this.toolStripSpace6.Text = "        ";
            // 
            // toolStripItemProperties
            // 
            this.toolStripItemProperties.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemProperties.Image")));
            this.toolStripItemProperties.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripItemProperties.Name = "toolStripItemProperties";
            this.toolStripItemProperties.Size = new System.Drawing.Size(76, 22);
            this.toolStripItemProperties.Text = "Properties";
            this.toolStripItemProperties.Click += new System.EventHandler(this.menuItemProperties_Click);
            // 
            // AttachmentTabPage
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(811, 323);
            this.Controls.Add(this.toolStripContainer);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.HideOnClose = true;
            this.Name = "AttachmentTabPage";
            this.Load += new System.EventHandler(this.AttachmentTabPage_Load);
            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.attachmentGrid)).EndInit();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);

        } 
        #endregion

        #region Init
        /// <summary>
        /// Runs once, after the designer controls exist. It sets up the table and the subscriptions
        /// but binds no data; binding happens in Repopulate.
        /// </summary>
        private void Init()
		{
			ImageColumn.HeaderText = " ";
			// These column names must match the DataPropertyName values of the grid columns:
			// Image, File and Description.
			attachmentsDataTable.Columns.Add("Image", typeof(Image));
			attachmentsDataTable.Columns.Add("File", typeof(string));
			attachmentsDataTable.Columns.Add("Description", typeof(string));
			
			this.Icon = Common.ResourceManager.GetIcon("Attachment.ico");
			// Overrides the designer's width of 13 and minimum of 5.
			ImageColumn.Width = 6;
			ImageColumn.MinimumWidth = 6;
			// Adds mouse and key handlers on top of the ones the designer wires.
			HookToEvents();
			// Init subscribes only to model switches. Database events are subscribed in
			// HookToModel, which Common_ModelSwitched calls and which is public so it can also be
			// called for a model that is already current.
			Common.ModelPool.ModelSwitched +=new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
			// The menu and toolbar start disabled until a database is opened or created.
			SetPopupEnabled(false);
			SetToolStripEnabled(false);
			// Menu items get no images from the designer, so all of them are loaded here from the
			// shared resource manager.
			menuItemAdd.Image = Common.ResourceManager.GetImage("MainMenu.Attach.ico");
            menuItemEditDesrciption.Image = Common.ResourceManager.GetImage("MainMenu.Edit.ico");
            menuItemDelete.Image = Common.ResourceManager.GetImage("MainMenu.Delete.ico");
			menuItemExport.Image = Common.ResourceManager.GetImage("MainMenu.Export.ico");
            menuItemProperties.Image = Common.ResourceManager.GetImage("MainMenu.Properties.ico");
            menuItemOpen.Image = Common.ResourceManager.GetImage("ToolbarXP.Open.ico");
            menuItemCopy.Image = Common.ResourceManager.GetImage("ToolbarXP.Copy.ico");

            // The toolbar images the designer loaded from the form resources are replaced with the
            // same shared icons the menu uses, so menu and toolbar look alike.
            toolStripItemAttach.Image = Common.ResourceManager.GetImage("MainMenu.Attach.ico");
            toolStripItemDelete.Image = Common.ResourceManager.GetImage("MainMenu.Delete.ico");
            toolStripItemExport.Image = Common.ResourceManager.GetImage("MainMenu.Export.ico");
            toolStripItemProperties.Image = Common.ResourceManager.GetImage("MainMenu.Properties.ico");
            toolStripItemOpen.Image = Common.ResourceManager.GetImage("ToolbarXP.Open.ico");
            toolStripItemCopy.Image = Common.ResourceManager.GetImage("ToolbarXP.Copy.ico");
        } 
        #endregion

        #region Common_ModelSwitched
        /// <summary>
        /// Both calls read Common.Model, so whichever model it holds when the switch is raised is
        /// the one detached and then attached again.
        /// </summary>
        private void Common_ModelSwitched(Model.Data.Storage.IStorageModel model)
		{
			this.UnhookFromModel();
			this.HookToModel();
		} 
        #endregion

        #region HookToEvents, UnHookEvents
        /// <summary>
        /// Covers the mouse-down and mouse-up that drive the menu flag and right-click selection,
        /// double-click and Return to open, and Ctrl+Tab on both the grid and the panel.
        /// </summary>
        private void HookToEvents()
		{
            this.attachmentGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AttachmentTabPage_MouseDown);
            this.attachmentGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.attachmentGrid_MouseUp);
            this.attachmentGrid.SelectionChanged += new System.EventHandler(this.attachmentGrid_SelectionChanged);
            this.attachmentGrid.DoubleClick += new System.EventHandler(this.attachmentGrid_DoubleClick);
            this.attachmentGrid.KeyUp += new System.Windows.Forms.KeyEventHandler(this.attachmentGrid_KeyUp);
            attachmentGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.attachment_KeyDown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.attachment_KeyDown);
		}

        /// <summary>
        /// Removes the same seven handlers HookToEvents adds, so the two lists have to change
        /// together.
        /// </summary>
        private void UnHookToEvents()
        {
            this.attachmentGrid.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.AttachmentTabPage_MouseDown);
            this.attachmentGrid.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.attachmentGrid_MouseUp);
            this.attachmentGrid.SelectionChanged -= new System.EventHandler(this.attachmentGrid_SelectionChanged);
            this.attachmentGrid.DoubleClick -= new System.EventHandler(this.attachmentGrid_DoubleClick);
            this.attachmentGrid.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.attachmentGrid_KeyUp);
            attachmentGrid.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.attachment_KeyDown);
            this.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.attachment_KeyDown);
        } 
        #endregion

        #region HookToModel

        /// <summary>
        /// Each call adds one more subscription per event, so it is paired with UnhookFromModel;
        /// calling it twice on one model would run every handler twice.
        /// </summary>
        public void HookToModel()
		{
                // Subscribes to whichever model Common.Model holds now; it runs again on every
                // model switch.
                Common.Model.DatabaseOpened += new Model.Data.Storage.IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
                Common.Model.DatabaseSaved += new Model.Data.Storage.IStorageModel.DatabaseSaveEventHandler(Model_DatabaseSaved);
                Common.Model.DatabaseCreated += new Model.Data.Storage.IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
                Common.Model.DatabaseClosing += new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
		}

        /// <summary>
        /// New delegates to the same instance methods compare equal to the ones HookToModel added,
        /// which is what lets these lines remove them.
        /// </summary>
        private void UnhookFromModel()
        {
            Common.Model.DatabaseOpened -= new Model.Data.Storage.IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseSaved -= new Model.Data.Storage.IStorageModel.DatabaseSaveEventHandler(Model_DatabaseSaved);
            Common.Model.DatabaseCreated -= new Model.Data.Storage.IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseClosing -= new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
        }
        #endregion

        #region HookToView

        /// <summary>
        /// Ties the grid to the attachments component of the current model. It is called when a
        /// database is opened or created and undone when it is closing.
        /// </summary>
        private void HookToView()
        {
            Common.Model.Components.Attachments.AttachmentAdded += new Model.Data.Components.AttachmentsComponent.AttachmentEventHandler(this.View_AttachmentAdded);
            Common.Model.Components.Attachments.AttachmentDeleted += new Model.Data.Components.AttachmentsComponent.AttachmentEventHandler(this.View_AttachmentDeleted);
        }

        private void UnhookFromView()
        {
            Common.Model.Components.Attachments.AttachmentAdded -= new Model.Data.Components.AttachmentsComponent.AttachmentEventHandler(this.View_AttachmentAdded);
            Common.Model.Components.Attachments.AttachmentDeleted -= new Model.Data.Components.AttachmentsComponent.AttachmentEventHandler(this.View_AttachmentDeleted);
        }
        #endregion

        #region Model_DatabaseOpened, Model_DatabaseSaved, Model_DatabaseCreated, Model_DatabaseClosing
        /// <summary>
        /// The whole sequence runs through CrossThreadOperation.Invoke on this panel, so every
        /// control update below happens in the order written.
        /// </summary>
        private void Model_DatabaseOpened(string fileName)
		{
            CrossThreadOperation.Invoke(this, delegate()
            {
                // Subscribes to the component before filling the grid, so attachments added later
                // trigger a rebuild.
                HookToView();
                // All buttons are disabled except Attach; SetToolStripItemsState must follow it to
                // enable the rest by selection and to disable Attach again in read-only mode.
                SetToolStripEnabled(false, true);
                SetToolStripItemsState();
                Repopulate();
                // Enables every menu item; ContextMenu_Opening narrows them again by selection
                // each time the menu opens.
                SetPopupEnabled(true);
            });
		}

		private void Model_DatabaseSaved(string fileName)
		{
		}

		/// <summary>
		/// A new database has no attachments, so the grid is only cleared, not repopulated; Attach
		/// is enabled and the other buttons disabled.
		/// </summary>
		private void Model_DatabaseCreated(string filename)
		{
            CrossThreadOperation.Invoke(this, delegate()
            {
                HookToView();
                Clear();
                SetPopupEnabled(true);
                SetToolStripEnabled(false, true);
            });
		}

		private void Model_DatabaseClosing()
		{
            CrossThreadOperation.Invoke(this, delegate()
            {
                // Unsubscribes from the closing database's component before the grid is emptied.
                UnhookFromView();
                Clear();
                // Menu and toolbar go back to fully disabled, the same state Init starts in.
                SetPopupEnabled(false);
                SetToolStripEnabled(false);
            });
		} 
        #endregion

        #region Event handling
        #region MenuPopup Popup
        private void ContextMenu_Opening(object sender, CancelEventArgs args)
		{
			// The flag is set only by a mouse-down on the grid and cleared on mouse-up; when it is
			// false every item is hidden, and the next SetPopupEnabled call makes them visible
			// again.
			if (isNotHeader)
			{
				if (attachmentGrid.SelectedDataSourceItems.Length == 0)
				{
					// Passing menuItemAdd.Enabled keeps Attach as it was while the other items
					// follow the selection.
					SetPopupEnabled(false, menuItemAdd.Enabled);
				}
				else
				{
					SetPopupEnabled(true, menuItemAdd.Enabled);
				}
			}
			else
			{
				foreach (ToolStripItem item in this.contextMenu.Items)
				{
					item.Visible = false;
				}
			}
			// This check runs last, so it overrides whatever the selection branch set for Attach,
			// Delete and Edit Description.
			if (Common.Model != null && Common.Model.ReadOnlyMode)
			{
				this.menuItemAdd.Enabled = false;
				this.menuItemDelete.Enabled = false;
				this.menuItemEditDesrciption.Enabled = false;
			}
		} 
        #endregion

        #region menuItemAdd_Click
        /// <summary>
        /// The menu item and the toolbar Attach button share this handler, and the dialog is owned
        /// by the main form. The grid is not rebuilt here; View_AttachmentAdded rebuilds it when
        /// the component raises AttachmentAdded.
        /// </summary>
        private void menuItemAddAttachment_Click(object sender, EventArgs args)
		{
			Common.AttachmentsManager.ShowAttachmentDialog(Manager.GUIFactory.MainForm, true);
		} 
        #endregion

        #region menuItemDeleteAttachment_Click
        private void menuItemDeleteAttachment_Click(object sender, EventArgs args)
		{
			// The Delete key reaches here without the menu opening, so read-only mode is checked here too.
			if (Common.Model != null && Common.Model.ReadOnlyMode)
				return;
			// With nothing selected the shortcut or button does nothing and no prompt appears.
			if (attachmentGrid.SelectedDataSourceItems.Length > 0)
			{
				// Button2 makes No the default answer, so pressing Enter does not delete.
				DialogResult result = MessageBox.Show(this, Common.ResourceManager.GetString("AttachmentDialog.Deleting.MessageBox.Text"), Common.ResourceManager.GetString("AttachmentDialog.Deleting.MessageBox.Caption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if (result == DialogResult.Yes)
				{
					// Each deleted row is taken out of both the list and the table together, so
					// the index match used by GetAttachmentFromRowView still holds for the
					// remaining selected rows.
					foreach (DataRowView rowView in attachmentGrid.SelectedDataSourceItems)
					{
						// A null result means the row was not found in the table; that row is
						// skipped and left in place.
						Attachment att = GetAttachmentFromRowView(rowView);
						if (att != null)
						{
							// The model deletion comes first; the same attachment is then removed
							// from the local list and its row from the table.
							Common.AttachmentsManager.DeleteAttachment(att);
							attachments.Remove(att);
							attachmentsDataTable.Rows.Remove(rowView.Row);
						}
					}
					// Rebuilds the grid from the model, so it ends up matching the component
					// whatever the loop removed.
					Repopulate();
				}
			}
		} 
        #endregion

        #region menuItem_Export
        /// <summary>
        /// Works on the manager's selected attachment, which attachmentGrid_SelectionChanged sets
        /// from the first selected row.
        /// </summary>
        private void menuItemExport_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = "Export To...";
			// Proposes the selected attachment's file name as the target.
			dialog.FileName = Common.Manager.SelectedAttachment.FileName;
			// With CheckFileExists off, a file name that does not exist yet can be typed as the
			// target.
			dialog.CheckFileExists = false;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// Only the folder of the chosen path is checked; FileInfo supplies it through
				// Directory.
				FileInfo info = new FileInfo(dialog.FileName);
				// The chosen folder is checked before exporting, and a message names it when it
				// does not exist.
				if (info.Directory.Exists == false)
				{
					SystemClass.ShowMessageBox(string.Format(Common.ResourceManager.GetString("Attachment.Export.Error.WrongPath.Text"),
						info.Directory.FullName), Common.ResourceManager.GetString("Attachment.Export.Error.WrongPath.Caption"));
					return;
				}
				// Only the target path is passed; the attachment to export is not named in this
				// call.
				Common.AttachmentsManager.ExportFile(dialog.FileName);
			}
		} 
        #endregion

        #region menuProperties_Click
        /// <summary>
        /// The toolbar Properties button shares this handler.
        /// </summary>
        private void menuItemProperties_Click(object sender, EventArgs e)
		{
			Common.AttachmentsManager.ShowAttachmentProperties();
		} 
        #endregion

        #region menuEdit_Click
        private void menuItemEditDescription_Click(object sender, EventArgs e)
		{
			// Passes false where Attach passes true; the grid is rebuilt afterwards so the edited
			// description shows.
			Common.AttachmentsManager.ShowAttachmentDialog(this, false);
			Repopulate();
		} 
        #endregion

        #region menuItem_Copy
        private void menuItemCopy_Click(object sender, EventArgs e)
		{
			// Clipboard access can throw when another process holds the clipboard; the error is
			// shown as an information message.
			try
			{
				// Only the file name text goes to the clipboard, not the file itself.
				Clipboard.SetDataObject(Common.Manager.SelectedAttachment.FileName);
			}
			catch (Exception exc)
			{
				MessageBox.Show(Manager.GUIFactory.MainForm, exc.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
		} 
        #endregion

        #region menuItem_Open
        private void menuItemOpen_Click(object sender, EventArgs e)
		{
			Common.AttachmentsManager.OpenFile();
		} 
        #endregion

        #region attachmentGrid_DoubleClick
        /// <summary>
        /// Double-click, the Open menu item, the Open button and Return in the grid all end in the
        /// same OpenFile call.
        /// </summary>
        private void attachmentGrid_DoubleClick(object sender, EventArgs e)
		{
			Common.AttachmentsManager.OpenFile();
		} 
        #endregion

        #region attachmentGrid_SelectionChanged
        private void attachmentGrid_SelectionChanged(object sender, EventArgs e)
		{
			if (attachmentGrid.SelectedDataSourceItems.Length > 0)
			{
				DataRowView rowView = attachmentGrid.SelectedDataSourceItems[0] as DataRowView;
				// With several rows selected, only the first becomes the manager's selected
				// attachment, which Export and Copy File Name read.
				Common.Manager.SelectedAttachment = GetAttachmentFromRowView(rowView);
			}
			else
			{
				Common.Manager.SelectedAttachment = null;
			}
			// Only the toolbar follows the selection here; the context menu is recalculated
			// separately whenever it opens.
			SetToolStripItemsState();
		} 
        #endregion

        #region View_AttachmentAdded, View_AttachmentDeleted
        /// <summary>
        /// The added attachment passed in is not used; the whole list is rebuilt from the model
        /// instead.
        /// </summary>
        private void View_AttachmentAdded(Attachment att)
		{
			// Any addition rebuilds the whole list from the model.
			Repopulate();
		}

		private void View_AttachmentDeleted(Attachment att)
		{
		} 

        #endregion

        /// <summary>
        /// Shared between the mouse handlers and ContextMenu_Opening. Its starting value of false
        /// means a menu opened before any mouse-down in the grid shows no items.
        /// </summary>
        private bool isNotHeader = false;
        private void AttachmentTabPage_MouseDown(object sender, MouseEventArgs e)
        {
            isNotHeader = true;
            if (e.Button == MouseButtons.Right)
            {
                // The as-cast gives null for anything under the pointer that is not a Cell, which
                // the next branch treats as a click away from any cell.
                Elegant.Grid.Cell cell = this.attachmentGrid.GetRenderableFromPoint(new Point(e.X, e.Y)) as Elegant.Grid.Cell;
                if (cell == null)
                {
                    // A right-click away from any cell disables every item except Attach, which
                    // keeps its current state.
                    SetPopupEnabled(false, this.menuItemAdd.Enabled);
                    return;
                }
                // Right-clicking a cell that is already part of a multi-row selection keeps that
                // selection, so the menu acts on all selected rows.
                if (cell.Selected && this.attachmentGrid.SelectedDataSourceItems.Length > 1)
                {
                    return;
                }

                // Otherwise the clicked row becomes the only selection, so the menu acts on the
                // row under the pointer.
                cell.Focus();
                this.attachmentGrid.ResetSelectionToFocus();
                // Refresh forces an immediate repaint, so the new single-row selection is drawn at
                // once.
                this.attachmentGrid.Refresh();
            }
        }

        private void attachmentGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Return opens the file, like a double-click.
                Common.AttachmentsManager.OpenFile();
            }
        }

        private void attachmentGrid_MouseUp(object sender, MouseEventArgs e)
        {
            isNotHeader = false;
        }

        private void attachment_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+Tab is handled on both the grid and the panel, so it works wherever focus is.
            if (e.Control && e.KeyCode == Keys.Tab)
            {
                int panelIndex = 4;
                Common.Manager.OnDockPanelTabChanged(panelIndex);
            }
        }

		#region Repopulating
		private void Repopulate()
		{
            // Runs through CrossThreadOperation.Invoke on this panel because it is also called
            // from model and component event handlers.
            CrossThreadOperation.Invoke(this, delegate()
            {
                // Clear empties both the table and the list first, so a rebuild never duplicates
                // rows.
                Clear();
                // With no model the grid is simply left empty.
                if (Common.Model != null)
                {
                    Repopulate(Common.Model.Components.Attachments);
                }
            });
		}

		/// <summary>
		/// The parameter has the same name as the attachments field, so inside this method the
		/// field has to be reached as this.attachments.
		/// </summary>
		private void Repopulate(AttachmentsComponent attachments)
		{
			// Rows and attachments are appended in the same order, which is what
			// GetAttachmentFromRowView relies on.
			foreach (Attachment attachment in attachments)
			{
				DataRow row = attachmentsDataTable.NewRow();
				// Each row's icon comes from the attachments manager for that attachment, matching
				// the Image column type set in Init.
				row["Image"] = Common.AttachmentsManager.GetImage(attachment);
				row["File"] = attachment.FileName;
				row["Description"] = attachment.Description;
				attachmentsDataTable.Rows.Add(row);
				this.attachments.Add(attachment);
			}
			// Binding happens only after all rows are added.
			attachmentGrid.SetDataBinding(attachmentsDataTable, "");
			// Button state is recomputed after the rebind, since the previous selection may no
			// longer exist.
			SetToolStripItemsState();
		}
		#endregion

		/// <summary>
		/// Finds an attachment by row position: attachments and attachmentsDataTable.Rows must stay
		/// in the same order and length, so anything that adds, removes or clears one must do the
		/// same to the other. Returns null when the row is not in the table.
		/// </summary>
		private Attachment GetAttachmentFromRowView(DataRowView rowView)
		{
			// Example: with rows R0, R1 and R2 and a view on R2, the loop passes R0 and R1 with i
			// at 0 and 1, matches at i = 2 and returns attachments[2].
			int i = 0;
			foreach (DataRow row in attachmentsDataTable.Rows)
			{
				if (row == rowView.Row)
				{
					return attachments[i];
				}
				i++;
			}
			return null;
		}

		private void SetPopupEnabled(bool enabled)
		{
			// Visible is reset to true on every item, whatever value enabled has.
			foreach (ToolStripItem item in this.contextMenu.Items)
			{
				item.Enabled = enabled;
			    item.Visible = true;
			}
		}

		/// <summary>
		/// Applies the same state to every menu item, then sets Attach on its own.
		/// </summary>
		private void SetPopupEnabled(bool enabled, bool attachEnable)
		{
			// Attach is set after the loop, so the loop's value never sticks for it.
			SetPopupEnabled(enabled);
			menuItemAdd.Enabled = attachEnable;
		}

		private void SetToolStripEnabled(bool enabled)
		{
			// Spacer labels are toolStrip items too and are switched together with the buttons.
			foreach (ToolStripItem item in toolStrip.Items)
			{
				item.Enabled = enabled;
			}
			// In read-only mode Attach and Delete are always turned off here, whatever value is
			// passed in.
			if (Common.Model != null && Common.Model.ReadOnlyMode)
			{
				this.toolStripItemAttach.Enabled = false;
				this.toolStripItemDelete.Enabled = false;
			}
		}

		private void SetToolStripEnabled(bool enabled, bool attachEnable)
		{
			// The one-argument overload applies the state to all items and runs the read-only
			// check first.
			SetToolStripEnabled(enabled);
			// This runs after the read-only check, so the value passed in overrides it for Attach.
			toolStripItemAttach.Enabled = attachEnable;
		}

		private void Clear()
		{
            // Both the row table and the attachment list are cleared together to keep their
            // indexes matched.
            CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm, delegate()
            {
                // These are the control's simple property bindings; they are cleared before and
                // after the grid is bound to the temporary table.
                this.attachmentGrid.DataBindings.Clear();
                this.attachmentsDataTable.Rows.Clear();
                this.attachments.Clear();
                DataTable tmpDataTable = new DataTable();
                // Binding an empty table leaves the grid blank until Repopulate binds
                // attachmentsDataTable again.
                this.attachmentGrid.SetDataBinding(tmpDataTable, "");
                this.attachmentGrid.DataBindings.Clear();
            });
		}

		protected override void OnClosed(EventArgs e)
		{
            // With HideOnClose set, the close button only hides the panel, so this runs only when
            // the panel is really closed.
            UnhookFromModel();
			// The base call comes after unhooking, so the closed notification is raised only once
			// this panel no longer listens to the model.
			base.OnClosed(e);
		}

		/// <summary>
		/// Buttons other than Attach are enabled only while at least one row is selected; Attach
		/// keeps its state, except that read-only mode always turns it off.
		/// </summary>
		private void SetToolStripItemsState()
		{
			// Example: with two rows selected and Attach enabled, every button is enabled. In
			// read-only mode SetToolStripEnabled turns Attach and Delete off, the passed value
			// turns Attach back on, and the check below turns it off again, leaving Attach and
			// Delete off and the rest on.
			if (attachmentGrid.SelectedDataSourceItems.Length == 0)
			{
				SetToolStripEnabled(false, toolStripItemAttach.Enabled);
			}
			else
			{
				SetToolStripEnabled(true, toolStripItemAttach.Enabled);
			}
			// This repeats the read-only rule after the overload because the overload's
			// attachEnable argument can turn Attach back on.
			if (Common.Model != null && Common.Model.ReadOnlyMode)
			{
				this.toolStripItemAttach.Enabled = false;
			}
		}
		
		private void attachmentGrid_DataSourceChanged(object sender, EventArgs e)
		{
			// Covers rebinds done by the grid itself, in addition to the explicit call at the end
			// of Repopulate.
			SetToolStripItemsState();
		}

        private void AttachmentTabPage_Load(object sender, EventArgs e)
        {
            // Fills the grid when the panel loads, covering a database that was opened before the
            // panel existed.
            Repopulate();
        }
    } 
    #endregion
}
#endregion

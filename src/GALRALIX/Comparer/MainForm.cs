/*
 * Shows a window that compares two data files as one merged tree, with a properties pane for each
 * side and dialogs for comparing a selected binary item or table. The constructor wraps two
 * storage models from the shared pool in ComparableTree objects, reusing the caller's model on one
 * side when it is the pool's first item. It then builds the controls, the dock panes and the
 * localized resources, in that order. Loading a file through a button, menu item or combo box
 * opens it into one tree and reruns Compare, which rebuilds the merged lines shown in the view. On
 * closing, both trees are closed, the caller's model gets its saved dirty flag back, and pool
 * models created here are removed.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GALRALIX.Comparer.Logic;
using Data = Model.Data;
using Model.Data.Storage;
using WeifenLuo.WinFormsUI.Docking;
using System.IO;

namespace GALRALIX.Comparer
{
	/// <summary>
	/// The "first" file lives in rightTree_ and firstFilesComboBox, and the "second" file in
	/// leftTree_ and secondFilesComboBox; every loader below keeps that pairing.
	/// </summary>
	public class MainForm : Form
	{
		private ComparerTreeTabPage compareViewTab;
		private PropertiesTabPage leftPropViewTab;
		/// <summary>
		/// False only when the caller's own model is reused as firstModel_; it is handed to the
		/// left tree at construction.
		/// </summary>
		private bool firstModelCanBeClosed_ = true;
		private PropertiesTabPage rightPropViewTab;
		private ColorsOptions colorsOptionsForm;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Panel filesPanel;
		private System.Windows.Forms.Button loadFirstFileButton;
		private System.Windows.Forms.Button loadSecondFileButton;
		private System.Windows.Forms.MenuStrip mainMenu;
		private System.Windows.Forms.ToolStripMenuItem menuItemFile;
		private System.Windows.Forms.ToolStripMenuItem menuItemFirst;
		private System.Windows.Forms.ToolStripMenuItem menuItemSecond;
		private System.Windows.Forms.ToolStripMenuItem menuItemExit;
		private System.Windows.Forms.ToolStripMenuItem menuItemOptions;
		private System.Windows.Forms.ToolStripMenuItem menuItemColors;
        private System.Windows.Forms.ToolStripSeparator menuItemSeparator;
        private System.Windows.Forms.ComboBox secondFilesComboBox;
        private System.Windows.Forms.ComboBox firstFilesComboBox;
        private System.Windows.Forms.ImageList nodesImageList;
		private System.Windows.Forms.ImageList PMImageList;
		private System.Windows.Forms.ToolStripMenuItem menuItemFont;
		private System.Windows.Forms.FontDialog fontDialog;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem menuItemCompareFiles;
        private System.Windows.Forms.ToolStripMenuItem menuItemExpandAll;
		private System.Windows.Forms.ToolStripMenuItem menuItemCollapseAll;
		private System.ComponentModel.IContainer components;
		private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
        private ComparableTree leftTree_;
        private ToolStripMenuItem menuItemDefaults;
        private ComparableTree rightTree_;
        /// <summary>
        /// Dirty flag of firstModel_ as it was on load; MainForm_Closing writes it back.
        /// </summary>
        private bool backUpChanges_;
        private IStorageModel firstModel_;
        private IStorageModel secondModel_;
        /// <summary>
        /// The model passed to the constructor; a model equal to it is never removed from the pool
        /// on close.
        /// </summary>
        private IStorageModel rootModel_;
        private Data.View view_;
        private ModelPool modelPool_;
        /// <summary>
        /// Default font taken at startup; the view is given this instance itself, while the font
        /// dialog only ever gets clones of it.
        /// </summary>
        private Font startFont_;

		public MainForm(IStorageModel model, Data.View view, ModelPool modelPool)
		{
            view_ = view;
            modelPool_ = modelPool;

			rootModel_ = model;
            firstModelCanBeClosed_ = true;

			// The caller's model is reused only when it has a root, a non-empty path and is the
			// first item in the pool; otherwise a new Cab model is taken.
			if (model.Root != null && model.GetPath() != string.Empty)
			{
                if (modelPool.Items.Count > 0 && modelPool.Items[0] == model)
                {
                    firstModelCanBeClosed_ = false;
                    firstModel_ = model;
                }
                else
                    firstModel_ = modelPool.New(ModelPool.ModelTypes.Cab);
			}
			else
                firstModel_ = modelPool.New(ModelPool.ModelTypes.Cab);

            leftTree_ = new ComparableTree(firstModel_, firstModelCanBeClosed_, modelPool_);

            // The second side always starts from a new Cab model, and its tree is always allowed
            // to close it.
            secondModel_ = modelPool.New(ModelPool.ModelTypes.Cab);
            rightTree_ = new ComparableTree(secondModel_, true, modelPool_);

			// InitializeComponent must run first, because the dock setup uses fontDialog, the
			// image lists and contextMenu that it creates. InitResources then writes texts onto
			// tabs that only exist after InitializeDockPanels.
			InitializeComponent();

			InitializeDockPanels();
			InitResources();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFirst = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSecond = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemColors = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFont = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDefaults = new System.Windows.Forms.ToolStripMenuItem();
            this.filesPanel = new System.Windows.Forms.Panel();
            this.secondFilesComboBox = new System.Windows.Forms.ComboBox();
            this.firstFilesComboBox = new System.Windows.Forms.ComboBox();
            this.loadFirstFileButton = new System.Windows.Forms.Button();
            this.loadSecondFileButton = new System.Windows.Forms.Button();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip();
            this.menuItemCompareFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExpandAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.PMImageList = new System.Windows.Forms.ImageList(this.components);
            this.nodesImageList = new System.Windows.Forms.ImageList(this.components);
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.filesPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFile,
            this.menuItemOptions});
            // 
            // menuItemFile
            // 
            this.menuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFirst,
            this.menuItemSecond,
            this.menuItemSeparator,
            this.menuItemExit});
            this.menuItemFile.Text = "Comparer.Menu.File";
            // 
            // menuItemFirst
            // 
            this.menuItemFirst.ShortcutKeys = ((System.Windows.Forms.Keys)((Keys.F5)));
            this.menuItemFirst.Text = "Comparer.Menu.OpenFirst";
            this.menuItemFirst.Click += new System.EventHandler(this.menuItemFirst_Click);
            // 
            // menuItemSecond
            // 
            this.menuItemSecond.ShortcutKeys = ((System.Windows.Forms.Keys)((Keys.F6)));
            this.menuItemSecond.Text = "Comparer.Menu.OpenSecond";
            this.menuItemSecond.Click += new System.EventHandler(this.menuItemSecond_Click);
            // 
            // menuItemExit
            // 
            this.menuItemExit.ShortcutKeys = ((System.Windows.Forms.Keys)(((Keys.F4 | Keys.Alt))));
            this.menuItemExit.Text = "Comparer.Menu.Exit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // menuItemOptions
            // 
            this.menuItemOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemColors,
            this.menuItemFont,
            this.menuItemDefaults});
            this.menuItemOptions.Text = "Comparer.Menu.Options";
            // 
            // menuItemColors
            // 
            this.menuItemColors.Text = "Comparer.Menu.Colors";
            this.menuItemColors.Click += new System.EventHandler(this.menuItemColors_Click);
            // 
            // menuItemFont
            // 
            this.menuItemFont.Text = "Comparer.Menu.Font";
            this.menuItemFont.Click += new System.EventHandler(this.menuItemFont_Click);
            // 
            // menuItemDefaults
            // 
            this.menuItemDefaults.Text = "Comparer.Menu.Defaults";
            this.menuItemDefaults.Click += new System.EventHandler(this.menuItemDefaults_Click);
            // 
            // filesPanel
            // 
            this.filesPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.filesPanel.Controls.Add(this.secondFilesComboBox);
            this.filesPanel.Controls.Add(this.firstFilesComboBox);
            this.filesPanel.Controls.Add(this.loadFirstFileButton);
            this.filesPanel.Controls.Add(this.loadSecondFileButton);
            this.filesPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.filesPanel.DockPadding.Bottom = 5;
            this.filesPanel.DockPadding.Left = 15;
            this.filesPanel.DockPadding.Right = 15;
            this.filesPanel.DockPadding.Top = 5;
            this.filesPanel.Location = new System.Drawing.Point(0, 0);
            this.filesPanel.Name = "filesPanel";
            this.filesPanel.Size = new System.Drawing.Size(712, 32);
            this.filesPanel.TabIndex = 12;
            // 
            // secondFilesComboBox
            // 
            this.secondFilesComboBox.ItemHeight = 13;
            this.secondFilesComboBox.Location = new System.Drawing.Point(360, 4);
            this.secondFilesComboBox.Name = "secondFilesComboBox";
            this.secondFilesComboBox.Size = new System.Drawing.Size(248, 21);
            this.secondFilesComboBox.TabIndex = 1;
            this.secondFilesComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
            // 
            // firstFilesComboBox
            // 
            this.firstFilesComboBox.CausesValidation = false;
            this.firstFilesComboBox.ItemHeight = 13;
            this.firstFilesComboBox.Location = new System.Drawing.Point(8, 4);
            this.firstFilesComboBox.Name = "firstFilesComboBox";
            this.firstFilesComboBox.Size = new System.Drawing.Size(272, 21);
            this.firstFilesComboBox.TabIndex = 0;
            this.firstFilesComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
            // 
            // loadFirstFileButton
            // 
            this.loadFirstFileButton.BackColor = System.Drawing.SystemColors.Control;
            this.loadFirstFileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.loadFirstFileButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.loadFirstFileButton.Location = new System.Drawing.Point(288, 4);
            this.loadFirstFileButton.Name = "loadFirstFileButton";
            this.loadFirstFileButton.Size = new System.Drawing.Size(60, 22);
            this.loadFirstFileButton.TabIndex = 7;
            this.loadFirstFileButton.Text = "Comparer.Button.Browse";
            this.loadFirstFileButton.Click += new System.EventHandler(this.loadFirstFileButton_Click);
            // 
            // loadSecondFileButton
            // 
            this.loadSecondFileButton.BackColor = System.Drawing.SystemColors.Control;
            this.loadSecondFileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.loadSecondFileButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.loadSecondFileButton.Location = new System.Drawing.Point(616, 4);
            this.loadSecondFileButton.Name = "loadSecondFileButton";
            this.loadSecondFileButton.Size = new System.Drawing.Size(56, 22);
            this.loadSecondFileButton.TabIndex = 8;
            this.loadSecondFileButton.Text = "Comparer.Button.Browse";
            this.loadSecondFileButton.Click += new System.EventHandler(this.loadSecondFileButton_Click);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCompareFiles,
            this.menuItemExpandAll,
            this.menuItemCollapseAll});
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // menuItemCompareFiles
            // 
            this.menuItemCompareFiles.Text = "Comparer.ContextMenu.CompareFiles";
            this.menuItemCompareFiles.Click += new System.EventHandler(this.menuItemCompareFiles_Click);
            // 
            // menuItemExpandAll
            // 
            this.menuItemExpandAll.Text = "Comparer.ContextMenu.ExpandAll";
            this.menuItemExpandAll.Click += new System.EventHandler(this.menuItemExpandAll_Click);
            // 
            // menuItemCollapseAll
            // 
            this.menuItemCollapseAll.Text = "Comparer.ContextMenu.CollapseAll";
            this.menuItemCollapseAll.Click += new System.EventHandler(this.menuItemCollapseAll_Click);
            // 
            // PMImageList
            // 
            this.PMImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.PMImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // nodesImageList
            // 
            this.nodesImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.nodesImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // fontDialog
            // 
            this.fontDialog.ScriptsOnly = true;
            this.fontDialog.ShowApply = true;
            this.fontDialog.ShowColor = true;
            this.fontDialog.ShowHelp = true;
            // 
            // dockPanel
            // 
            // DockPanelSuite 3 ships no usable theme; the plain stand-in theme draws the panes.
            this.dockPanel.Theme = new WeifenLuo.WinFormsUI.Docking.PlainTheme();
            this.dockPanel.ActiveAutoHideContent = null;
            this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this.dockPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.dockPanel.Location = new System.Drawing.Point(0, 32);
            this.dockPanel.Name = "dockPanel";
            this.dockPanel.Size = new System.Drawing.Size(712, 470);
            this.dockPanel.TabIndex = 13;
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(712, 502);
            this.Controls.Add(this.dockPanel);
            this.Controls.Add(this.filesPanel);
            this.Controls.Add(this.mainMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.KeyPreview = true;
            this.MainMenuStrip = this.mainMenu;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ComparerForm.Title.Text";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.filesPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

		#region InitResources
		/// <summary>
		/// Replaces the resource keys that the designer set as texts with localized strings, and
		/// fills the image lists and menu icons.
		/// </summary>
		private void InitResources()
		{
			menuItemFile.Text = ResourceManager.Instance.GetString("Comparer.Menu.File");
			menuItemFirst.Text = ResourceManager.Instance.GetString("Comparer.Menu.OpenFirst");
			menuItemSecond.Text = ResourceManager.Instance.GetString("Comparer.Menu.OpenSecond");
			menuItemExit.Text = ResourceManager.Instance.GetString("Comparer.Menu.Exit");
			menuItemOptions.Text = ResourceManager.Instance.GetString("Comparer.Menu.Options");
			menuItemColors.Text = ResourceManager.Instance.GetString("Comparer.Menu.Colors");
            menuItemFont.Text = ResourceManager.Instance.GetString("Comparer.Menu.Font");
			menuItemDefaults.Text = ResourceManager.Instance.GetString("Comparer.Menu.Defaults");
	        
			loadFirstFileButton.Text = ResourceManager.Instance.GetString("Comparer.Button.Browse");
			loadSecondFileButton.Text = ResourceManager.Instance.GetString("Comparer.Button.Browse");

			menuItemCompareFiles.Text = ResourceManager.Instance.GetString("Comparer.ContextMenu.CompareFiles");
			menuItemExpandAll.Text = ResourceManager.Instance.GetString("Comparer.ContextMenu.ExpandAll");
			menuItemCollapseAll.Text = ResourceManager.Instance.GetString("Comparer.ContextMenu.CollapseAll");

			Text = ResourceManager.Instance.GetString("ComparerForm.Title.Text");
			// These overwrite the English tab captions set in InitializeDockPanels.
			compareViewTab.Text = ResourceManager.Instance.GetString("Comparer.TreeView.Text");
			leftPropViewTab.Text = ResourceManager.Instance.GetString("Comparer.LeftProperties.Text");
			rightPropViewTab.Text = ResourceManager.Instance.GetString("Comparer.RightProperties.Text");

			// An ImageList index is the image's position, so this order fixes every icon's index:
			// Phone is 0, Folder 10, Locked 14 and Textbook 22. Inserting or moving a line shifts
			// every later index.
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phone.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phonebook.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.SMS.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.CallsHistory.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Calendar.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Binary.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Image.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Tone.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Java.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Profile.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Folder.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Todo.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.GPRS.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Wap.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Locked.ico"));
			// Phone is added three more times, at indices 15 to 17, so Logos stays at 18 and the
			// entries after it keep their positions.
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phone.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phone.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phone.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Logos.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.FolderDelete.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.BinaryDelete.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Memos.ico"));
			nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Textbook.ico"));

			// Minus becomes index 0 and Plus index 1 of the list given to the view as
			// ImageListPlusMinus.
			PMImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Minus.ico"));
			PMImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Plus.ico"));

			menuItemFirst.Image = ResourceManager.Instance.GetImage("ToolbarXP.Open.ico");
			menuItemSecond.Image = ResourceManager.Instance.GetImage("ToolbarXP.Open.ico");
			menuItemExit.Image = ResourceManager.Instance.GetImage("MainMenu.Exit.ico");
			menuItemColors.Image = ResourceManager.Instance.GetImage("MainMenu.Colors.ico");
			menuItemFont.Image = ResourceManager.Instance.GetImage("MainMenu.Font.ico");
		}
		#endregion

		#region InitializeDockPanels
		/// <summary>
		/// Creates the compare tab as the document pane and the two property tabs at the bottom,
		/// and wires the view's events and context menu. It also creates the colors dialog that the
		/// Colors and Defaults items both reuse.
		/// </summary>
		private void InitializeDockPanels()
		{
			// Resetting first makes fontDialog.Font the default font. The tree takes a copy of it
			// here, and the Defaults menu returns to it (kept, as Mono's Reset keeps a chosen font).
			// The view holds fonts of its own: the dialog disposes its font when another is picked.
			fontDialog.Reset();
			startFont_ = (Font)fontDialog.Font.Clone();

			compareViewTab = new ComparerTreeTabPage();
			compareViewTab.DockAreas = DockAreas.Document;
			compareViewTab.Show(dockPanel, DockState.Document);
			compareViewTab.Invalidate();

			compareViewTab.Text = "Tree comparing";
			compareViewTab.ComparerView.StateImageList = nodesImageList;
			compareViewTab.ComparerView.ImageListPlusMinus = PMImageList;
			compareViewTab.ComparerView.Dock = DockStyle.Fill;
			compareViewTab.ComparerView.Font = startFont_;
			// Selection changes refill the property panes; a double click opens the item comparer
			// for the selected line.
			compareViewTab.ComparerView.SelectedIndexChanged += new EventHandler(ComparerView_SelectedIndexChanged);
			compareViewTab.ComparerView.DoubleClick += new EventHandler(ComparerView_DoubleClick);
			compareViewTab.ComparerView.ContextMenuStrip = contextMenu;

			leftPropViewTab = new PropertiesTabPage();
			leftPropViewTab.Text = "Left case properties";
			leftPropViewTab.Show(dockPanel, DockState.DockBottom);
			rightPropViewTab = new PropertiesTabPage();
			rightPropViewTab.Text = "Right case properties";
			rightPropViewTab.Show(dockPanel, DockState.DockBottom);
			// Docking the right tab to the right side of the left tab's pane splits the bottom
			// area in two rather than stacking the tabs.
			rightPropViewTab.DockTo(leftPropViewTab.Pane, DockStyle.Right, 0);

			colorsOptionsForm = new ColorsOptions();
		}
		#endregion

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Mono's ShowDialog disables every open form, and the docked panes of this window are
			// forms too: they are part of this dialog and take its clicks.
			compareViewTab.Enabled = leftPropViewTab.Enabled = rightPropViewTab.Enabled = true;
            if (firstModel_ != null)
            {
                // Saved before anything is opened, so the value written back on close is the
                // caller's original flag.
                backUpChanges_ = firstModel_.IsDirty;              
                // The path of firstModel_ goes into rightTree_, the side fed by the first combo
                // box and the first Browse button.
                rightTree_.Open(firstModel_.GetPath());
			    Compare();

                // With an empty path the first combo box stays blank and gets no entry.
                if (firstModel_.GetPath() != string.Empty)
			    {
				    firstFilesComboBox.Text = firstModel_.GetPath();
				    firstFilesComboBox.Items.Add(firstModel_.GetPath());
			    }
            }

		}

		#region MainForm_KeyDown
		/// <summary>
		/// KeyPreview is on, so Return pressed in any control of the form opens the comparer for
		/// the selected line; with no selection OpenFileComparer does nothing.
		/// </summary>
		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				OpenFileComparer(compareViewTab.ComparerView.SelectedLine);
			}
		}
		#endregion

		#region MainForm_Closing
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            leftTree_.Close();
            rightTree_.Close();
            firstModel_.IsDirty = backUpChanges_;

            // Only models created by the constructor are removed; one equal to the caller's model
            // stays in the pool.
            if (firstModel_ != rootModel_)
               modelPool_.Remove(firstModel_);

            if (secondModel_ != rootModel_)
                modelPool_.Remove(secondModel_);
        }
		#endregion
		#region Menu
		/// <summary>
		/// Only OK applies the font, and the view receives its own clone. The dialog's Apply button
		/// has no handler here.
		/// </summary>
		private void menuItemFont_Click(object sender, System.EventArgs e)
		{
			if (fontDialog.ShowDialog() == DialogResult.OK)
                compareViewTab.ComparerView.Font = (Font)fontDialog.Font.Clone();
		}

		private void menuItemCompareFiles_Click(object sender, System.EventArgs e)
		{
			OpenFileComparer(compareViewTab.ComparerView.SelectedLine);
		}

		private void menuItemExpandAll_Click(object sender, System.EventArgs e)
		{
            compareViewTab.ComparerView.ExpandAll();
		}

		private void menuItemCollapseAll_Click(object sender, System.EventArgs e)
		{
            compareViewTab.ComparerView.CollapseAll();
		}

		/// <summary>
		/// The dialog is preloaded with the view's current colors: first for new, second for
		/// changed and third for empty nodes. Cancel leaves the view unchanged.
		/// </summary>
		private void menuItemColors_Click(object sender, System.EventArgs e)
		{
			this.colorsOptionsForm.firstColor = compareViewTab.ComparerView.NewNodeColor;
			this.colorsOptionsForm.secondColor = compareViewTab.ComparerView.ChangedNodeColor;
			this.colorsOptionsForm.thirdColor = compareViewTab.ComparerView.EmptyNodeColor;
			if (colorsOptionsForm.ShowDialog(this) == DialogResult.OK)
			{
				compareViewTab.ComparerView.NewNodeColor = colorsOptionsForm.firstColor;
				compareViewTab.ComparerView.ChangedNodeColor = colorsOptionsForm.secondColor;
				compareViewTab.ComparerView.EmptyNodeColor = colorsOptionsForm.thirdColor;
			}
		}

		/// <summary>
		/// Loads into rightTree_ and checks the chosen path against leftTree_. The combo box and
		/// the comparison are updated only when LoadData reports success.
		/// </summary>
		private void loadFirstFileButton_Click(object sender, System.EventArgs e)
		{
			if (LoadData(ref rightTree_, leftTree_.FileName))
			{
				firstFilesComboBox.Text = rightTree_.FileName;
				firstFilesComboBox.Items.Add(rightTree_.FileName);
				Compare();
			}
		}

		/// <summary>
		/// Mirror of the first button: loads into leftTree_, rejecting the path already open in
		/// rightTree_.
		/// </summary>
		private void loadSecondFileButton_Click(object sender, System.EventArgs e)
		{
			if (LoadData(ref leftTree_, rightTree_.FileName))
			{
				secondFilesComboBox.Text = leftTree_.FileName;
				secondFilesComboBox.Items.Add(leftTree_.FileName);
				Compare();
			}
		}
		#endregion

		/// <summary>
		/// A side whose Tag is present is read as a Data.TreeItem for its Properties; a side with
		/// no Tag hands null to its pane.
		/// </summary>
		private void ComparerView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (compareViewTab.ComparerView.SelectedLine != null)
			{
				TreeItem left = compareViewTab.ComparerView.SelectedLine.LeftItem;
				TreeItem right = compareViewTab.ComparerView.SelectedLine.RightItem;

				leftPropViewTab.Repopulate(GetProperties(left));
				rightPropViewTab.Repopulate(GetProperties(right));
			}
		}

		private void ComparerView_DoubleClick(object sender, EventArgs e)
		{
			OpenFileComparer(compareViewTab.ComparerView.SelectedLine);
		}

		#region Compare
		/// <summary>
		/// Builds a new TreeComparer over the two current roots on every call, with leftTree_ as
		/// the left input, and replaces the view's lines with its Result.
		/// </summary>
		private void Compare()
{
			TreeComparer comparer = new TreeComparer(leftTree_.Root, rightTree_.Root);
			comparer.Do();
			compareViewTab.ComparerView.Lines = comparer.Result;
			compareViewTab.ComparerView.Refresh();
}
		#endregion

		#region OpenFileComparer
		/// <summary>
		/// Binary items take precedence: if either side's Tag is a Data.Binary, the bytes are
		/// compared. Only when neither is one are tables tried, and a line with neither kind does
		/// nothing.
		/// </summary>
		private void OpenFileComparer(TreeLine selectedLine)
		{
			if (selectedLine != null)
			{
				Data.Binary rigthBinaryData = GetValue(selectedLine.RightItem);
				Data.Binary leftBinaryData = GetValue(selectedLine.LeftItem);

				if ((rigthBinaryData != null) || (leftBinaryData != null))
				{
                    // Stream.Null is used for a missing side, so a binary present only on the left
                    // still opens against an empty right stream.
                    System.IO.Stream leftBinaryDataBytes = System.IO.Stream.Null;
                    System.IO.Stream rightBinaryDataBytes = System.IO.Stream.Null;


					try
					{
                        if (rigthBinaryData != null)
                            rightBinaryDataBytes = rigthBinaryData.ToStream();

                        if (leftBinaryData != null)
                            leftBinaryDataBytes = leftBinaryData.ToStream();

                        FilesComparer comparer = new FilesComparer(leftBinaryDataBytes, rightBinaryDataBytes);
						// The title is built from the right item's text only.
						comparer.Text = string.Format(ResourceManager.Instance.GetString("Comparer.FileComparing.Text"), selectedLine.RightItem.Text);
						
						comparer.ShowDialog(this);
					}
					finally
					{
                        // Only streams made by ToStream are closed; Stream.Null is left as is.
                        // This runs even if the dialog throws.
                        if (rightBinaryDataBytes != System.IO.Stream.Null)
                            rightBinaryDataBytes.Close();

                        if (leftBinaryDataBytes != System.IO.Stream.Null)
                            leftBinaryDataBytes.Close();
					}

				}
				else
				{
					Data.Table rigthGridData = GetGridValue(selectedLine.RightItem);
					Data.Table leftGridData = GetGridValue(selectedLine.LeftItem);

					if ((rigthGridData != null) || (leftGridData != null))
					{
						// The tables are taken from the Tags directly, so a side whose Tag is not
						// a table reaches the comparer as null.
						GridsComparer comparer = new GridsComparer(selectedLine.LeftItem.Tag as Data.Table,
                                                                   selectedLine.RightItem.Tag as Data.Table, view_);
						
						comparer.Text = string.Format(ResourceManager.Instance.GetString("Comparer.FileComparing.Text"), selectedLine.RightItem.Text);
						
						comparer.ShowDialog(this);
					}


				}


			}
		}
		#endregion
		#region LoadData
		/// <summary>
		/// Returns true only when a file was picked, differs from other and opened without an
		/// exception. A cancelled dialog, the same path or a failed Open all return false, the last
		/// two after showing a message.
		/// </summary>
		private bool LoadData(ref ComparableTree tree, string other)
		{
            this.openFileDialog.Filter = ResourceManager.Instance.GetString("PDAConstructor.FileOpenFilter");
            if (this.openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				try
				{
                    // Paths are compared as exact strings.
                    if (other == this.openFileDialog.FileName)
					{
						MessageBox.Show(this, ResourceManager.Instance.GetString("Comparer.Message.CompareOneself"), 
                                        ResourceManager.Instance.GetString("Application.Database.Opening"), 
                                        MessageBoxButtons.OK, MessageBoxIcon.Information);

						return false;
					}

					tree.Open(this.openFileDialog.FileName);

					return true;
				}
				catch (Exception)
				{
					// Any exception from Open is reported as a wrong-format message, formatted
					// with an empty argument.
					MessageBox.Show(this, string.Format
                    (ResourceManager.Instance.GetString("Application.DatabaseIncorrectFormat"), ""),
                    ResourceManager.Instance.GetString("Application.Database.Opening"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}

			return false;
		}
		#endregion

		#region GetProperties
		/// <summary>
		/// A null Tag yields null; otherwise the Tag is read through an "as" cast to Data.TreeItem.
		/// </summary>
		private Data.Properties GetProperties(TreeItem item)
		{
			if (item.Tag != null)
			{
				return (item.Tag as Data.TreeItem).Properties;
			}

			return null;
		}
	
		/// <summary>
		/// Null when the side has no Tag or its Tag is not a Data.Binary.
		/// </summary>
		private Data.Binary GetValue(TreeItem item)
		{
			if (item.Tag != null)
			{
				return item.Tag as Data.Binary;
			}

			return null;
		}

		/// <summary>
		/// Null when the side has no Tag or its Tag is not a Data.Table.
		/// </summary>
		private Data.Table GetGridValue(TreeItem item)
		{
			if (item.Tag != null)
			{
				return item.Tag as Data.Table;
			}

			return null;
		}

		/// <summary>
		/// Items with an Invalid meaning count as folders too, which keeps them from the item
		/// comparer. An item without a Tag is not a folder.
		/// </summary>
		private bool IsFolder(TreeItem item)
		{
			if (item.Tag != null)
			{
                switch ((item.Tag as Data.TreeItem).Meaning)
                {
                    case Data.Meaning.CustomFolder:
                    case Data.Meaning.FileSystemFolder:
                    case Data.Meaning.Invalid:
						return true;
				}
			}

			return false;
		}
		#endregion

		#region Menu special functions
		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menuItemFirst_Click(object sender, System.EventArgs e)
		{
			loadFirstFileButton_Click(sender, e);
		}

		private void menuItemSecond_Click(object sender, System.EventArgs e)
		{
			loadSecondFileButton_Click(sender, e);
		}

		/// <summary>
		/// A line with one side missing (a null Tag) still qualifies, and OpenFileComparer then
		/// compares against an empty stream or a null table.
		/// </summary>
		private bool isComparerMenuItemEnable()
		{
			if (compareViewTab.ComparerView.SelectedLine == null)
				return false;
			
			if (IsFolder(compareViewTab.ComparerView.SelectedLine.RightItem))
				return false;

			if (IsFolder(compareViewTab.ComparerView.SelectedLine.LeftItem))
				return false;
			
			return true;
		}
		#endregion

		#region Context menu functions
		/// <summary>
		/// Evaluated each time the menu opens, so the items follow the current selection and the
		/// expansion state of the lines.
		/// </summary>
		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			menuItemCompareFiles.Enabled = isComparerMenuItemEnable();
			menuItemExpandAll.Enabled = compareViewTab.ComparerView.Lines.CanExpand;
			menuItemCollapseAll.Enabled = compareViewTab.ComparerView.Lines.CanCollapse;
		}
		#endregion

		/// <summary>
		/// Reset and then clone: the dialog gets its own copy of the start font, while the view
		/// goes back to the shared startFont_ instance.
		/// </summary>
		private void menuItemDefaults_Click(object sender, EventArgs e)
		{
			fontDialog.Reset();
			fontDialog.Font = (Font)startFont_.Clone();
			compareViewTab.ComparerView.Font = startFont_;

			// After the colors form resets, its three fields are copied into the view in the same
			// first/second/third order the Colors dialog uses.
			colorsOptionsForm.Reset();
			compareViewTab.ComparerView.NewNodeColor = colorsOptionsForm.firstColor;
			compareViewTab.ComparerView.ChangedNodeColor = colorsOptionsForm.secondColor;
			compareViewTab.ComparerView.EmptyNodeColor = colorsOptionsForm.thirdColor;
		}

		/// <summary>
		/// Fires for either combo box and reopens both files from their current texts before
		/// comparing again, even when only one selection changed. An exception from either Open or
		/// from Compare is shown with its own message.
		/// </summary>
		private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				rightTree_.Open(firstFilesComboBox.Text);
				leftTree_.Open(secondFilesComboBox.Text);
				Compare();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, ResourceManager.Instance.GetString("Application.Database.Opening"));
			}
		}
	}
}

/*
 * Dockable panel that shows the workspace tree and its context menu. The constructor builds the
 * controls, swaps in localized texts and icons, then subscribes to the manager's Copy event and
 * the model pool's ModelSwitched event. Each model switch moves the DatabaseOpened and
 * DatabaseClosing handlers onto the new model; those handlers enable or disable the data menu
 * items and clear the tree. When the menu opens, enabled states are worked out again from the
 * selected node and read-only mode, and the click handlers hand the actual work to Common.Manager,
 * MainLogic, SearchManager and BookmarkManager.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using GlacialComponents.Controls;
using GlacialComponents.Controls.GlacialTreeList;
using Model.Data;
using Model.Data.Storage;
using WeifenLuo.WinFormsUI.Docking;

namespace GALRALIX
{
	public class MainTreeTabPage : DockContent
	{
		private System.Windows.Forms.ContextMenuStrip treeViewCtxMenu;
		private System.Windows.Forms.ToolStripMenuItem ctxItemRemove;
		private System.Windows.Forms.ToolStripMenuItem ctxItemOpen;
		private System.Windows.Forms.ToolStripMenuItem ctxItemExport;
		private System.Windows.Forms.ToolStripMenuItem ctxItemProperties;
		private System.Windows.Forms.ToolStripMenuItem ctxItemAddBookmark;
		private System.Windows.Forms.ToolStripMenuItem ctxItemFind;
		private System.Windows.Forms.ToolStripMenuItem ctxItemExpand;
		private System.Windows.Forms.ToolStripMenuItem ctxItemCollapse;
		private System.ComponentModel.IContainer components;
		private ImageList imageListIcon = new ImageList();
		private GALRALIX.MainTreeList treeListView;
		private IStorageModel hookedModel;

		#region Construction

		/// <summary>
		/// InitResources must run after InitializeComponent, because it writes to menu items that
		/// only exist once the designer code has created them. Its texts replace the ones the
		/// designer set.
		/// </summary>
		public MainTreeTabPage()
		{
			// Required for Win Form Designer support
			InitializeComponent();

			// Initialize resources
			InitResources();
			// hook to manager events

			HookToManager();
		}
		#endregion

		#region Resources

		/// <summary>
		/// Open, Export, Remove, Find and Properties start disabled. They are turned on later by
		/// DatabaseOpened or by TreeviewMenuOpening.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			GlacialComponents.Controls.GlacialTreeList.GTLColumn gtlColumn1 =
				new GlacialComponents.Controls.GlacialTreeList.GTLColumn();
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(MainTreeTabPage));
			this.treeViewCtxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.treeListView = new GALRALIX.MainTreeList(this.components);
			this.ctxItemOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxItemExport = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxItemRemove = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxItemFind = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxItemProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxItemAddBookmark = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxItemExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxItemCollapse = new System.Windows.Forms.ToolStripMenuItem();
			this.treeViewCtxMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeViewCtxMenu
			// 
			this.treeViewCtxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxItemOpen,
            this.ctxItemExport,
            this.ctxItemFind,
            this.ctxItemAddBookmark,
            new System.Windows.Forms.ToolStripSeparator(),
            this.ctxItemRemove,
            new System.Windows.Forms.ToolStripSeparator(),
            this.ctxItemProperties,
            new System.Windows.Forms.ToolStripSeparator(),
            this.ctxItemExpand,
            this.ctxItemCollapse});
			this.treeViewCtxMenu.Name = "treeViewCtxMenu";
			this.treeViewCtxMenu.Size = new System.Drawing.Size(176, 186);
			this.treeViewCtxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.TreeviewMenuOpening);
			// 
			// treeListView
			// 
			this.treeListView.AlternateBackground = System.Drawing.Color.White;
			this.treeListView.AlternatingColors = true;
			this.treeListView.BackColor = System.Drawing.Color.WhiteSmoke;
			gtlColumn1.CheckBoxes = true;
			gtlColumn1.CheckBoxStyle = GlacialComponents.Controls.GlacialTreeList.GTLCheckBoxTypes.ThreeState;
			gtlColumn1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			gtlColumn1.ImageIndex = -1;
			gtlColumn1.Name = "MainColumn";
			gtlColumn1.SortType = GlacialComponents.Controls.GTLCommon.SortTypes.None;
			gtlColumn1.Text = "Items";
			gtlColumn1.Width = 307;
			this.treeListView.Columns.AddRange(new GlacialComponents.Controls.GlacialTreeList.GTLColumn[] {
            gtlColumn1});
			this.treeListView.ContextMenuStrip = this.treeViewCtxMenu;
			this.treeListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeListView.FastFind = true;
			this.treeListView.HorizontalGridLineSize = 0;
			this.treeListView.HotTrackingColor = System.Drawing.SystemColors.HotTrack;
			this.treeListView.ImageIndex = 0;
			this.treeListView.Location = new System.Drawing.Point(0, 0);
			this.treeListView.Name = "treeListView";
			this.treeListView.OptimizeForHighNodeCount = true;
			this.treeListView.SelectedTextColor = System.Drawing.SystemColors.HighlightText;
			this.treeListView.SelectionColor = System.Drawing.SystemColors.Highlight;
			this.treeListView.ShadedColumnMode = default(GlacialComponents.Controls.GlacialTreeList.GTLShadedColumnModes);
			this.treeListView.Size = new System.Drawing.Size(312, 452);
			this.treeListView.SnapLastColumn = true;
			this.treeListView.TabIndex = 4;
			this.treeListView.Text = "treeListView";
			this.treeListView.UnfocusedSelectionColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.treeListView.UnfocusedSelectionTextColor = System.Drawing.SystemColors.HighlightText;
			// 
			// ctxItemOpen
			// 
			this.ctxItemOpen.Enabled = false;
			this.ctxItemOpen.Name = "ctxItemOpen";
			this.ctxItemOpen.Size = new System.Drawing.Size(175, 22);
			this.ctxItemOpen.Text = "Open";
			this.ctxItemOpen.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// ctxItemExport
			// 
			this.ctxItemExport.Enabled = false;
			this.ctxItemExport.Name = "ctxItemExport";
			this.ctxItemExport.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
			this.ctxItemExport.Size = new System.Drawing.Size(175, 22);
			this.ctxItemExport.Text = "Export";
			this.ctxItemExport.Click += new System.EventHandler(this.OnExportClick);
			// 
			// ctxItemRemove
			// 
			this.ctxItemRemove.Enabled = false;
			this.ctxItemRemove.Name = "ctxItemRemove";
			this.ctxItemRemove.ShortcutKeys = System.Windows.Forms.Keys.Delete;
			this.ctxItemRemove.Size = new System.Drawing.Size(175, 22);
			this.ctxItemRemove.Text = Common.ResourceManager.GetString("MainTreeTabPage.RemoveButton.Hint");
			this.ctxItemRemove.Click += new System.EventHandler(this.OnRemoveClick);
			// 
			// ctxItemFind
			// 
			this.ctxItemFind.Enabled = false;
			this.ctxItemFind.Name = "ctxItemFind";
			this.ctxItemFind.Size = new System.Drawing.Size(175, 22);
			this.ctxItemFind.Text = Common.ResourceManager.GetString("MainTreeTabPage.SearchButton.Hint");
			this.ctxItemFind.Click += new System.EventHandler(this.OnFindClick);
			// 
			// ctxItemProperties
			// 
			this.ctxItemProperties.Enabled = false;
			this.ctxItemProperties.Name = "ctxItemProperties";
			this.ctxItemProperties.Size = new System.Drawing.Size(175, 22);
			this.ctxItemProperties.Text = "Properties";
			this.ctxItemProperties.Click += new System.EventHandler(this.OnPropertiesClick);
			// 
			// ctxItemAddBookmark
			// 
			this.ctxItemAddBookmark.Name = "ctxItemAddBookmark";
			this.ctxItemAddBookmark.ShortcutKeys = System.Windows.Forms.Keys.Insert;
			this.ctxItemAddBookmark.Size = new System.Drawing.Size(175, 22);
			this.ctxItemAddBookmark.Text = "Add bookmark";
			this.ctxItemAddBookmark.Click += new System.EventHandler(this.ctxItemAddBookmark_Click);
			// 
			// ctxItemExpand
			// 
			this.ctxItemExpand.Name = "ctxItemExpand";
			this.ctxItemExpand.Size = new System.Drawing.Size(175, 22);
			this.ctxItemExpand.Text = "Expand";
			this.ctxItemExpand.Click += new System.EventHandler(this.OnExpandClick);
			// 
			// ctxItemCollapse
			// 
			this.ctxItemCollapse.Name = "ctxItemCollapse";
			this.ctxItemCollapse.Size = new System.Drawing.Size(175, 22);
			this.ctxItemCollapse.Text = "Collapse";
			this.ctxItemCollapse.Click += new System.EventHandler(this.OnCollapseClick);
			// 
			// MainTreeTabPage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 452);
			this.Controls.Add(this.treeListView);
			this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)
			            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop)
			           | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
			this.HideOnClose = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainTreeTabPage";
			this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockLeft;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.workspaceTabPage_KeyDown);
			this.Enter += new System.EventHandler(this.workspaceTabPage_Enter);
			this.treeViewCtxMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Runs after the designer code, so these resource strings and images override designer
		/// values such as the Remove and Find texts and the form icon.
		/// </summary>
		private void InitResources()
		{
			this.ctxItemAddBookmark.Text = Common.ResourceManager.GetString("TabPage.Menu.AddBookmark.Text");
			this.ctxItemRemove.Text = Common.ResourceManager.GetString("TabPage.Menu.Delete.Text");
			this.ctxItemOpen.Text = Common.ResourceManager.GetString("TabPage.Menu.OpenWith.Text");
			this.ctxItemExport.Text = Common.ResourceManager.GetString("TabPage.Menu.ExportTo.Text");
			this.ctxItemProperties.Text = Common.ResourceManager.GetString("TabPage.Properties");
			this.ctxItemExpand.Text = Common.ResourceManager.GetString("Comparer.ContextMenu.ExpandAll");
			this.ctxItemCollapse.Text = Common.ResourceManager.GetString("Comparer.ContextMenu.CollapseAll");
			this.ctxItemFind.Text = Common.ResourceManager.GetString("Menu.Edit.Find");

			this.ctxItemRemove.Image = Common.ResourceManager.GetImage("MainMenu.Delete.ico");
			this.ctxItemExport.Image = Common.ResourceManager.GetImage("MainMenu.Export.ico");
			this.ctxItemAddBookmark.Image = Common.ResourceManager.GetImage("MainMenu.Bookmark_add.ico");
			this.ctxItemProperties.Image = Common.ResourceManager.GetImage("MainMenu.Properties.ico");
			this.ctxItemFind.Image = Common.ResourceManager.GetImage("Find.ico");

			this.Icon = Common.ResourceManager.GetIcon("DockablePanels.workspace.ico");
		}

		#endregion // Resources

		#region Model

		/// <summary>
		/// Enables context menu items controlling tree data.
		/// </summary>
		private void Model_DatabaseOpened(string filename)
		{
			CrossThreadOperation.Invoke(this, delegate
				{
					this.ctxItemProperties.Enabled = true;
					this.ctxItemRemove.Enabled = true;
					this.ctxItemOpen.Enabled = true;

					// Bookmarks can be added only when the opened model is writable.
					if ( Common.Model.ReadOnlyMode )
						this.ctxItemAddBookmark.Enabled = false;
					else
						this.ctxItemAddBookmark.Enabled = true;
				});
		}

		/// <summary>
		/// Disables context menu items controlling tree data.
		/// </summary>
		private void Model_DatabaseClosing()
		{
			CrossThreadOperation.Invoke(this, delegate
				{
					// Empties the tree and disables the four data items. Export, Find, Expand and
					// Collapse are left as they are until the menu next opens.
					this.treeListView.Nodes.Clear();
					this.ctxItemProperties.Enabled = false;
					this.ctxItemRemove.Enabled = false;
					this.ctxItemOpen.Enabled = false;
					this.ctxItemAddBookmark.Enabled = false;
				});
		}

		/// <summary>
		/// Hooks to Model events.
		/// </summary>
		private void HookToModel()
		{
			// hooking to database events
			hookedModel = Common.Model;
			// The model is cached in hookedModel so UnhookFromModel detaches from this same
			// instance even after Common.Model points elsewhere.
			hookedModel.DatabaseOpened += Model_DatabaseOpened;
			hookedModel.DatabaseClosing += Model_DatabaseClosing;
		}

		/// <summary>
		/// Unhooks from Model events.
		/// </summary>
		private void UnhookFromModel()
		{
			// unhooking to database events
			if ( hookedModel == null )
				return;
			hookedModel.DatabaseOpened -= Model_DatabaseOpened;
			hookedModel.DatabaseClosing -= Model_DatabaseClosing;
			hookedModel = null;
		}

		#endregion

		#region Manager

		/// <summary>
		/// Hooks to Manager events.
		/// </summary>
		private void HookToManager()
		{
			// hooking to manager events
			Common.Manager.Copy += Manager_Copy;
			// Model events are hooked only from this handler, so the panel sees no DatabaseOpened
			// or DatabaseClosing events until the pool has switched a model at least once.
			Common.ModelPool.ModelSwitched += Common_ModelSwitched;
		}

		void Common_ModelSwitched(IStorageModel model)
		{
			// Unhooking first removes the handlers from the previous model and keeps a repeated
			// switch from adding duplicate handlers to the same model.
			UnhookFromModel();
			HookToModel();
		}

		/// <summary>
		/// Unhooks from Manager events.
		/// </summary>
		private void UnhookFromManager()
		{
			// unhooking to manager events
			Common.Manager.Copy -= Manager_Copy;
			// Tearing down the manager hooks also drops the model hooks, which a later
			// ModelSwitched would otherwise have moved along.
			Common.ModelPool.ModelSwitched -= Common_ModelSwitched;
			UnhookFromModel();
		}

		#endregion // Manager

		/// <summary>
		/// Gets or sets the value stored in the panel's tag.
		/// </summary>
		public object Value
		{
			// Stores the value in the control's Tag; there is no separate field.
			get { return this.Tag; }
			set { this.Tag = value; }
		}

		/// <summary>
		/// As TabViewPage.IsActivated (this page is a DockContent of its own): the panel that holds
		/// the focus counts as active, since Mono gives the docking library no focus hook.
		/// </summary>
		public new bool IsActivated
		{
			// Counts as active when the docking base says so or when any child control holds
			// focus. Manager_Copy uses this to decide whether this panel handles the copy.
			get { return base.IsActivated || ContainsFocus; }
		}

		///<summary>
		/// Shows context menu for workspace tree (if data exist in workspace).
		///</summary>
		///<param name="sender"> Standart parameters.</param>
		///<param name="args"> Standart parameters.</param>
		private void TreeviewMenuOpening(object sender, System.ComponentModel.CancelEventArgs args)
		{
			// if selected node is null disables all menu items
			if ( Common.Manager.SelectedNode == null )
			{
				// With no selection, every item except separators is disabled, including Expand
				// and Collapse.
				foreach ( var mi in this.treeViewCtxMenu.Items )
					if ( !(mi is ToolStripSeparator) )
						(mi as ToolStripItem).Enabled = false;
			}
				// if node is present, adds context menu items to the tree data handling according to the node type
			else
			{
				this.ctxItemAddBookmark.Enabled = true;
				this.ctxItemRemove.Enabled = true;
				this.ctxItemExpand.Enabled = true;
				this.ctxItemCollapse.Enabled = true;
				this.ctxItemOpen.Enabled = Model.Data.Utils.ModelUtils.CanOpenData(Common.Manager.SelectedNode);
				this.ctxItemExport.Enabled = Model.Data.Utils.ModelUtils.CanExportData(Common.Manager.SelectedNode);
				// Always true here, because this branch runs only when a node is selected.
				this.ctxItemFind.Enabled = Common.Manager.SelectedNode != null;

				// Classify enabled node types
				Model.Data.Properties p = Common.Manager.SelectedNode.Properties;
				// Properties is enabled only when the node has a non-empty property collection.
				// For example, a Count of 0 or null Properties leaves it disabled.
				if ( p != null )
				{
					var isProps = p.Count;
					this.ctxItemProperties.Enabled = isProps != 0 ? true : false;
				}
				else this.ctxItemProperties.Enabled = false;
			}

			// Runs after both branches, so read-only mode overrides any enabling above for Add
			// bookmark and Remove.
			if ( Common.Model != null && Common.Model.ReadOnlyMode )
			{
				this.ctxItemAddBookmark.Enabled = false;
				this.ctxItemRemove.Enabled = false;
			}
		}

		/// <summary>
		/// Opens the file of the selected node.
		/// </summary>
		private void OnOpenClick(object sender, EventArgs args)
		{
			// A false result from the open command shows a message with the full application name
			// as caption.
			if ( !Common.MainLogic.FileCommands.OpenSelectedNodeFile() )
				System.Windows.Forms.MessageBox.Show(this, Common.ResourceManager.GetString("MainTreeTabPage.CannotOpen"),
					Common.ResourceManager.GetString("Application.Name.Full"));
		}

		/// <summary>
		/// Exports the selected node.
		/// </summary>
		private void OnExportClick(object sender, EventArgs args)
		{
			Common.Manager.ExportSelectedNode();
		}

		/// <summary>
		/// Remove the node from tree. Confirmation message is shown over.
		/// </summary>
		private void OnRemoveClick(object sender, EventArgs args)
		{
			// Repeats the read-only check because the Delete key reaches this handler directly,
			// bypassing the menu's enabled state.
			if ( Common.Manager.SelectedNode != null && !Common.Model.ReadOnlyMode )
			{
				var rootText = Common.ResourceManager.GetString("Node.Target.Root");
				var usualText = Common.ResourceManager.GetString("Node.Target.Usual");

				var rootTextforCaption = Common.ResourceManager.GetString("Node.Target.Root.ForCaption");
				var usualTextforCaption = Common.ResourceManager.GetString("Node.Target.Usual.ForCaption");

				// A node directly under the model root gets the root wording, both in the message
				// text and in the caption. Each is filled into its format string's {0}
				// placeholder.
				string target = Common.Manager.SelectedNode.Parent == Common.Model.Root ? rootText : usualText;
				string targetForCaption = Common.Manager.SelectedNode.Parent == Common.Model.Root ? rootTextforCaption : usualTextforCaption;

				var msg = Common.ResourceManager.GetString("Node.RemoveDialog.Text");
				var caption = Common.ResourceManager.GetString("Node.RemoveDialog.Caption");

				// Button2 (No) is the default button, so pressing Enter does not delete.
				DialogResult res = System.Windows.Forms.MessageBox.Show(string.Format(msg, target),
					string.Format(caption, targetForCaption), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2);
				if ( res == DialogResult.Yes )
				{
					// The parent removes the node, then the panel repaints.
					TreeItem tItem = Common.Manager.SelectedNode.Parent as TreeItem;
					tItem.RemoveChild( Common.Manager.SelectedNode );
					Refresh();
				}
			}
		}

		private void OnFindClick(object sender, EventArgs args)
		{
			// Search runs only when the root has children. It first passes 5 to
			// OnDockPanelTabChanged, then opens the dialog.
			if ( Common.Model.Root.SubItemsCount != 0 )
			{
				int value = 5; //=dpWorkspace
				Common.Manager.OnDockPanelTabChanged(value);
				Common.SearchManager.ShowSearchDialog(this, true);
			}
		}

		/// <summary>
		/// Calls Properties Dialog for selected node.
		/// </summary>
		private void OnPropertiesClick(object sender, EventArgs args)
		{
			// Sends the selected node's property collection to the manager's properties display.
			Common.Manager.OnShowProperties( Common.Manager.SelectedNode.Properties );
		}

		/// <summary>
		/// ctxMenu "Expand" click handler.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnExpandClick(object sender, EventArgs e)
		{
			this.treeListView.ExpandAll();
		}

		/// <summary>
		/// ctxMenu "Collapse" click handler.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCollapseClick(object sender, EventArgs e)
		{
			this.treeListView.CollapseAll();
		}

		/// <summary>
		/// On workspace dockpanel KeyPressEvent
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void workspaceTabPage_KeyDown(object sender, KeyEventArgs e)
		{
			//tab navigation
			if ( e.Control && e.KeyCode == Keys.Tab )
			{
				// Returns early, so Ctrl+Tab never falls through to the Delete or Ctrl+F checks
				// below.
				int value = 1; //=dpTasks
				Common.Manager.OnDockPanelTabChanged(value);
				return;
			}

			// handling Delete button
			if ( e.KeyCode == Keys.Delete )
				OnRemoveClick(sender, e);

			// handling Ctrl+F
			if ( e.Control && e.KeyCode == Keys.F )
				OnFindClick(sender, e);
		}

		/// <summary>
		/// hook on mouse enter event in workspace dock panel.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void workspaceTabPage_Enter(object sender, EventArgs e)
		{
			// When the manager has no selection but the tree does, the first selected tree node's
			// model node becomes the manager's selection. This gives menu commands a target once
			// focus returns to the panel.
			if ( Common.Manager.SelectedNode == null && treeListView.SelectedNodes.Count > 0 )
				Common.Manager.SelectedNode = (treeListView.SelectedNodes[0] as MainTreeListNode).Node;
		}

		private void treeListView_KeyDown(object sender, KeyEventArgs e)
		{
			// Handling key events on mainTree
			// tab navigation
			if ( e.Control && e.KeyCode == Keys.Tab )
			{
				int value = 1; //=dpTasks
				Common.Manager.OnDockPanelTabChanged(value);
				return;
			}
			// handling Delete button
			if ( e.KeyCode == Keys.Delete )
				OnRemoveClick(sender, e);
		}

		private void ctxItemAddBookmark_Click(object sender, EventArgs e)
		{
			// new bookmark should be created. Old data cleared.
			Common.BookmarkManager.Bookmark = null;
			// The bookmark is cleared first, so the dialog starts a new bookmark rather than
			// editing the previous one.
			Common.BookmarkManager.OnShowBookmarkDialog(this);
		}

		private void Manager_Copy()
		{
			// Every subscriber receives Copy, so only the activated panel with a selected node
			// acts on it.
			if ( this.IsActivated && Common.Manager.SelectedNode != null )
			{
				try
				{
					// Puts the selected node's full path name on the clipboard as text.
					Clipboard.SetDataObject(Common.Manager.SelectedNode.GetPath().FullBaseName);
				}
				catch ( Exception err )
				{
					// A clipboard failure is shown as an information message owned by the main
					// form and is not rethrown.
					MessageBox.Show(Manager.GUIFactory.MainForm, err.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				}
			}
		}
	}
}

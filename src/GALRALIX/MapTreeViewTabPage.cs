/*
 * Builds the dockable Placemarks page, a tree list of the loaded map with a context menu to expand
 * and collapse nodes. The constructor first builds the controls, then applies localized icon, tab
 * text, column headers and menu labels, and last hands the tree to the shared map view manager and
 * subscribes to its map-loaded event. When a map loads, the page enables its menu and shows itself
 * unless the user hid it. When the map is cleared, it disables the menu and hides.
 */
using GALRALIX.MapViewer;
using GlacialComponents.Controls.GlacialTreeList;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Common = GALRALIX.Common;

namespace GALRALIX
{
    /// <summary>
    /// Public class MapTreeViewTabPage is TabViewPage's child class inteded for basic placemark 
    /// structure view
    /// </summary>
    public class MapTreeViewTabPage : TabViewPage
    {
        /// <summary>
        /// Owns the context menu, which is created with this container as its owner.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip mapTreeContextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuItemExpand;
        private System.Windows.Forms.ToolStripMenuItem menuItemCollapse;
        private System.Windows.Forms.ToolStripMenuItem menuItemExpandAll;
        private System.Windows.Forms.ToolStripMenuItem menuItemCollapseAll;
        private System.Windows.Forms.ToolStripSeparator menuItemSeparator1;

        /// <summary>
        /// The tree is the only child control and is also the tree the map view manager uses.
        /// </summary>
        private GALRALIX.MapViewer.MapTreeViewControl mapTreeView;

        public MapTreeViewTabPage()
            : base()
        {
            // The tree must exist before resources set its columns and before the map manager
            // receives it.
            InitializeComponent();
            InitializeResources();
            HookToMapViewManager();
        }

        /// <summary>
        /// Docks the tree to fill the page and attaches the context menu to the whole page. The
        /// English texts set here are replaced by InitializeResources. The handle is created at the
        /// end, so the page has one before it is first shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mapTreeView = new GALRALIX.MapViewer.MapTreeViewControl();
            this.mapTreeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemExpand = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCollapse = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExpandAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mapTreeContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // mapTreeView
            // 
            this.mapTreeView.AlternateBackground = System.Drawing.Color.White;
            this.mapTreeView.AlternatingColors = true;
            this.mapTreeView.BackColor = System.Drawing.Color.WhiteSmoke;
            this.mapTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapTreeView.DoubleClickTogglesExpandState = true;
            this.mapTreeView.FastFind = true;
            this.mapTreeView.HorizontalGridLineSize = 0;
            this.mapTreeView.HotNodeTracking = true;
            this.mapTreeView.HotTrackingColor = System.Drawing.SystemColors.HotTrack;
            this.mapTreeView.Location = new System.Drawing.Point(0, 0);
            this.mapTreeView.Name = "mapTreeView";
            this.mapTreeView.OptimizeForHighNodeCount = true;
            this.mapTreeView.SelectedTextColor = System.Drawing.SystemColors.HighlightText;
            this.mapTreeView.SelectionColor = System.Drawing.SystemColors.Highlight;
            this.mapTreeView.ShadedColumnMode = GlacialComponents.Controls.GlacialTreeList.GTLShadedColumnModes.NoShading;
            this.mapTreeView.Size = new System.Drawing.Size(591, 245);
            this.mapTreeView.TabIndex = 0;
            this.mapTreeView.UnfocusedSelectionColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.mapTreeView.UnfocusedSelectionTextColor = System.Drawing.SystemColors.HighlightText;
            // 
            // mapTreeContextMenu
            // 
            this.ContextMenuStrip = this.mapTreeContextMenu;
            this.mapTreeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemExpand,
            this.menuItemCollapse,
            this.menuItemSeparator1,
            this.menuItemExpandAll,
            this.menuItemCollapseAll});
            this.mapTreeContextMenu.Name = "mapTreeContextMenu";
            this.mapTreeContextMenu.Size = new System.Drawing.Size(153, 120);
            this.mapTreeContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.MapTreeContextMenu_Opening);
            // 
            // menuItemExpand
            // 
            this.menuItemExpand.Name = "menuItemExpand";
            this.menuItemExpand.Size = new System.Drawing.Size(152, 22);
            this.menuItemExpand.Text = "Expand";
            this.menuItemExpand.Click += new System.EventHandler(this.MenuItemExpand_Click);
            // 
            // menuItemCollapse
            // 
            this.menuItemCollapse.Name = "menuItemCollapse";
            this.menuItemCollapse.Size = new System.Drawing.Size(152, 22);
            this.menuItemCollapse.Text = "Collapse";
            this.menuItemCollapse.Click += new System.EventHandler(this.MenuItemCollapse_Click);
            // 
            // menuItemExpandAll
            // 
            this.menuItemExpandAll.Name = "menuItemExpandAll";
            this.menuItemExpandAll.Size = new System.Drawing.Size(152, 22);
            this.menuItemExpandAll.Text = "Expand All";
            this.menuItemExpandAll.Click += new System.EventHandler(this.MenuItemExpandAll_Click);
            // 
            // menuItemCollapseAll
            // 
            this.menuItemCollapseAll.Name = "menuItemCollapseAll";
            this.menuItemCollapseAll.Size = new System.Drawing.Size(152, 22);
            this.menuItemCollapseAll.Text = "Collapse All";
            this.menuItemCollapseAll.Click += new System.EventHandler(this.MenuItemCollapseAll_Click);
            // 
            // menuItemSeparator1
            // 
            this.menuItemSeparator1.Name = "menuItemSeparator1";
            this.menuItemSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // mapTreeViewTabPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(591, 245);
            this.Controls.Add(this.mapTreeView);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            this.Name = "mapTreeViewTabPage";
            this.TabText = "Placemarks";
            this.mapTreeContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.CreateHandle();
        }

        /// <summary>
        /// Headers are looked up by the column-name constants of MapTreeViewControl, so the control
        /// must already define those columns when this runs.
        /// </summary>
        private void InitializeResources()
        {
            this.Icon = Common.ResourceManager.GetIcon("DockablePanels.map_tree.ico");
            this.TabText = Common.ResourceManager.GetString("TabPage.View.Placemarks");

            this.mapTreeView.ImageList = GetImageList();
            this.mapTreeView.Columns[MapTreeViewControl.ColumnNamePlacemarks].Text = Common.ResourceManager.GetString("MapTreeViewTabPage.Column.Placemarks");
            this.mapTreeView.Columns[MapTreeViewControl.ColumnNameLongitude].Text = Common.ResourceManager.GetString("MapTreeViewTabPage.Column.Longitude");
            this.mapTreeView.Columns[MapTreeViewControl.ColumnNameLatitude].Text = Common.ResourceManager.GetString("MapTreeViewTabPage.Column.Latitude");
            this.mapTreeView.Columns[MapTreeViewControl.ColumnNameAltitude].Text = Common.ResourceManager.GetString("MapTreeViewTabPage.Column.Altitude");
            this.mapTreeView.Columns[MapTreeViewControl.ColumnNameTimestamp].Text = Common.ResourceManager.GetString("MapTreeViewTabPage.Column.Timestamp");

            this.menuItemExpand.Text = Common.ResourceManager.GetString("TabPage.Menu.Expand.Text");
            this.menuItemCollapse.Text = Common.ResourceManager.GetString("TabPage.Menu.Collapse.Text");
            this.menuItemExpandAll.Text = Common.ResourceManager.GetString("TabPage.Menu.ExpandAll.Text");
            this.menuItemCollapseAll.Text = Common.ResourceManager.GetString("TabPage.Menu.CollapseAll.Text");      
        }

        /// <summary>
        /// A new ImageList is built on each call, and the tree holds the one made in
        /// InitializeResources.
        /// </summary>
        private ImageList GetImageList()
        {
            // The image order sets the indexes that tree nodes use for map, folder, placemark and
            // route.
            ImageList imageList = new ImageList()
            {
                ImageSize = new System.Drawing.Size(16, 16),
                TransparentColor = Color.Transparent,
                Images = 
				{
                    Common.ResourceManager.GetImage("TreeViewXP.Map.ico"), 
                    Common.ResourceManager.GetImage("TreeViewXP.MapFolder.ico"),
                    Common.ResourceManager.GetImage("TreeViewXP.MapPlacemark.ico"),
                    Common.ResourceManager.GetImage("TreeViewXP.MapRoute.ico")
                }
            };

            return imageList;
        }
        #region Map View Manager

        private void HookToMapViewManager()
        {
            // The manager gets this page's tree, so the last page created wins.
            Common.MapViewManager.MapTreeView = mapTreeView;
            Common.MapViewManager.MapLoaded += MapViewManager_MapLoaded;
        }
        #endregion

        #region Event's Handlers

        private void MapTreeContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs args)
        {
            // Single expand and collapse follow the node state; the All commands are always
            // enabled.
            menuItemExpand.Enabled = mapTreeView.IsExpandable();
            menuItemCollapse.Enabled = mapTreeView.IsCollapsable();
        }

        private void MenuItemExpand_Click(object sender, EventArgs e)
        {
            mapTreeView.Expand();
        }

        private void MenuItemCollapse_Click(object sender, EventArgs e)
        {
            mapTreeView.Collapse();
        }

        private void MenuItemExpandAll_Click(object sender, EventArgs e)
        {
            mapTreeView.ExpandAll();
        }

        private void MenuItemCollapseAll_Click(object sender, EventArgs e)
        {
            mapTreeView.CollapseAll();
        }

        /// <summary>
        /// The work runs through CrossThreadOperation.Invoke on this page, as the base class does
        /// in its own handlers.
        /// </summary>
        private void MapViewManager_MapLoaded(MapWrapper wrapper)
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                // A null wrapper means no map is loaded. The page's own Hide keeps IsCustomHidden
                // unchanged, so this automatic hide does not stop the page from reopening on the
                // next load.
                if (wrapper == null)
                {
                    OnMenuStatusChanged(false);
                    Hide();
                }
                else
                {
                    OnMenuStatusChanged(true);
                    // The page only opens again when the user has not hidden it.
                    if (!IsCustomHidden && !Visible)
                    {
                        // This calls TabViewPage.Show, which docks the page only when it is hidden
                        // and otherwise just refreshes it.
                        Show();
                    }
                }
            });
        }
        #endregion
    }
}

using Elegant.Auxilary;
using Elegant.Grid;
using Model.Data;
using WeifenLuo.WinFormsUI.Docking;

namespace GALRALIX
{
    partial class DockContentProperties
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.ContextMenuStrip propertyPopup;
        private System.Windows.Forms.ToolStripMenuItem menuItemCopy;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddBookmark;
        private Elegant.Grid.Column propertyNameColumn;
        private Elegant.Grid.TextCellStyle textCellStyle1;
        private Elegant.Grid.Column propertyValueColumn;
        private Elegant.Grid.TextCellStyle textCellStyle2;
        private Elegant.Grid.BoundGridControl propertyGrid;
        private bool isNotHeader;
        private bool bookmarkEnabled = false;

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DockContentProperties));
            this.propertyGrid = new Elegant.Grid.BoundGridControl();
            this.propertyNameColumn = new Elegant.Grid.Column();
            this.textCellStyle1 = new Elegant.Grid.TextCellStyle();
            this.propertyValueColumn = new Elegant.Grid.Column();
            this.textCellStyle2 = new Elegant.Grid.TextCellStyle();
            this.propertyPopup = new System.Windows.Forms.ContextMenuStrip();
            this.menuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAddBookmark = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.propertyGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Columns.AddRange(new Elegant.Grid.Column[] {
            this.propertyNameColumn,
            this.propertyValueColumn});
            this.propertyGrid.ColumnsAutoSizeMode = Elegant.Grid.ColumnAutoSizeMode.Fill;
            this.propertyGrid.ContextMenuStrip = this.propertyPopup;
            this.propertyGrid.DataMember = null;
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.DockRepositionExpected = false;
            this.propertyGrid.FocusedCell = null;
            this.propertyGrid.FullRowFocus = true;
            this.propertyGrid.GroupByBoxInfoTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.propertyGrid.HeaderLeftHoveredCustomGlyphName = null;
            this.propertyGrid.HeaderLeftNormalCustomGlyphName = null;
            this.propertyGrid.HeaderRightHoveredCustomGlyphName = null;
            this.propertyGrid.HeaderRightNormalCustomGlyphName = null;
            this.propertyGrid.HorizontalScrollBarEnabled = false;
            this.propertyGrid.HorizontalScrollBarHeight = -1;
            this.propertyGrid.HorizontalScrollBarLargeChange = 288;
            this.propertyGrid.HorizontalScrollBarMaximum = 288;
            this.propertyGrid.HorizontalScrollBarSmallChange = 1;
            this.propertyGrid.HorizontalScrollBarValue = 0;
            this.propertyGrid.HorizontalScrollBarVisible = false;
            this.propertyGrid.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ShowFocusRectangle = false;
            this.propertyGrid.ShowHorizontalScrollBarButtons = true;
            this.propertyGrid.ShowSelectionAlways = true;
            this.propertyGrid.ShowVerticalScrollBarButtons = true;
            this.propertyGrid.Size = new System.Drawing.Size(292, 273);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.VerticalScrollBarEnabled = false;
            this.propertyGrid.VerticalScrollBarLargeChange = 1;
            this.propertyGrid.VerticalScrollBarMaximum = 0;
            this.propertyGrid.VerticalScrollBarSmallChange = 1;
            this.propertyGrid.VerticalScrollBarValue = 0;
            this.propertyGrid.VerticalScrollBarVisible = false;
            this.propertyGrid.VerticalScrollBarWidth = -1;
            this.propertyGrid.SelectionChanged += new System.EventHandler(this.propertyGrid_Selected);
            this.propertyGrid.Click += new System.EventHandler(this.propertyGrid_Selected);
            this.propertyGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.propertyGrid_MouseDown);
            this.propertyGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.propertyGrid_MouseUp);
            // 
            // propertyNameColumn
            // 
            this.propertyNameColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.textCellStyle1});
            this.propertyNameColumn.DataPropertyName = "Name";
            this.propertyNameColumn.HeaderText = "Name";
            this.propertyNameColumn.MappingDisplayDataMember = null;
            this.propertyNameColumn.MappingValueDataMember = null;
            this.propertyNameColumn.Width = 144;
            // 
            // textCellStyle1
            // 
            this.textCellStyle1.AllowEdit = false;
            this.textCellStyle1.TextColor = System.Drawing.SystemColors.WindowText;
            this.textCellStyle1.CustomContentViewerType = typeof(PropertiesCellContentViewer);
            // 
            // propertyValueColumn
            // 
            this.propertyValueColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.textCellStyle2});
            this.propertyValueColumn.DataPropertyName = "Value";
            this.propertyValueColumn.HeaderText = "Value";
            this.propertyValueColumn.MappingDisplayDataMember = null;
            this.propertyValueColumn.MappingValueDataMember = null;
            this.propertyValueColumn.Width = 144;
            // 
            // textCellStyle2
            // 
            this.textCellStyle2.AllowEdit = false;
            this.textCellStyle2.TextColor = System.Drawing.SystemColors.WindowText;
            this.textCellStyle2.CustomContentViewerType = typeof(PropertiesCellContentViewer);
            // 
            // propertyPopup
            // 
            this.propertyPopup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCopy,
            this.menuItemAddBookmark});
            this.propertyPopup.Opening += new System.ComponentModel.CancelEventHandler(this.propertyPopup_Opening);
            // 
            // menuItemCopy
            // 
            this.menuItemCopy.Enabled = false;
            this.menuItemCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.menuItemCopy.Text = @"Copy";
            this.menuItemCopy.Click += new System.EventHandler(this.MenuItemCopy_Click);
            // 
            // menuItemAddBookmark
            // 
            this.menuItemAddBookmark.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.menuItemAddBookmark.Text = @"Add bookmark";
            this.menuItemAddBookmark.Click += new System.EventHandler(this.menuItemAddBookmark_Click);
            // 
            // DockContentProperties
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.propertyGrid);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DockContentProperties";
            this.Text = "DockContentProperties";
            this.Resize += new System.EventHandler(this.DockContentProperties_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.propertyGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}

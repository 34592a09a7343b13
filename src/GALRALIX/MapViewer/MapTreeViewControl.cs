/*
 * Shows a tree of placemarks as a checkable list with coordinate columns, and reports selection
 * and check changes as placemark-level events. Load builds the whole tree from one root Placemark
 * through CreateTree, which recurses into children and adds a child row for each coordinate of a
 * route. Each row's Tag holds the Placemark or Point it shows, and the AfterSelect and AfterCheck
 * handlers read that Tag to decide what to report. A check cascades through a subtree via
 * CheckTree, which also writes IsVisible back onto the Placemark objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

using GlacialComponents.Controls.GlacialTreeList;
using GlacialComponents.Controls.GTLCommon;

namespace GALRALIX.MapViewer
{
    public class MapTreeViewControl : GlacialTreeList
    {
        #region Nodes

        /// <summary>
        /// Values are used as image list indices for a row's icon; index 0 is not among them and is
        /// given only to the root row by Load.
        /// </summary>
        private enum MapTreeNodeType 
        {
            Folder = 1,
            Point = 2, 
            Route = 3
        }
        #endregion // Nodes

        #region Controls
        #endregion // Controls

        #region Fields

        #region Column Names

        /// <summary>
        /// Each string is both a column's Name and its header Text, so a lookup by name, such as
        /// the sub-item lookup in GetNodeColumnWidth, depends on it.
        /// </summary>
        public static readonly string ColumnNamePlacemarks = "Placemarks";
        public static readonly string ColumnNameLongitude = "Longitude";
        public static readonly string ColumnNameLatitude = "Latitude";
        public static readonly string ColumnNameAltitude = "Altitude";
        public static readonly string ColumnNameTimestamp = "Timestamp";

        #endregion Column Names

        #endregion // Fields

        #region Events

        public delegate void NodeSelectedEventHandler(Object sender);
        public delegate void NodeCheckedEventHandler(Object sender, Boolean isChecked);

        public event NodeSelectedEventHandler NodeSelected;
        /// <summary>
        /// Receives only Placemarks: a check on a point row is reported as its parent route.
        /// </summary>
        public event NodeCheckedEventHandler NodeChecked;

        #endregion // Events

        #region Constructors
        
        public MapTreeViewControl() 
        {
            // register LIC
            this.Register(GlacialTreeListLicense.RegistrationCode);

            // method InitializeComponent must
            // be called first than method InitializeColumns
            InitializeComponent();
            InitializeColumns();
        }

        #endregion // Constructors
     
        #region Initialization

        /// <summary>
        /// Hooks the library's select and check events to the handlers below and creates the window
        /// handle now rather than on first display.
        /// </summary>
        private void InitializeComponent()
        {
            this.AfterSelect += new GTSelectionChangedEventHandler(MapTreeViewControl_AfterSelect);
            this.AfterCheck += new GTLCheckChangeEventHandler(MapTreeViewControl_AfterCheck);
            this.CreateHandle();
        }
        
        /// <summary>
        /// Only the first column has check boxes, so the check state belongs to the placemark name
        /// column; every column, numeric ones included, uses string sorting.
        /// </summary>
        private void InitializeColumns()
        {
            GTLColumn c1 = new GTLColumn();
            GTLColumn c2 = new GTLColumn();
            GTLColumn c3 = new GTLColumn();
            GTLColumn c4 = new GTLColumn();
            GTLColumn c5 = new GTLColumn();

            c1.ImageIndex = -1;
            c1.Name = ColumnNamePlacemarks;
            c1.Text = ColumnNamePlacemarks;
            c1.CheckBoxes = true;
            c1.Width = 300;
            c1.CheckBoxStyle = GTLCheckBoxTypes.w3CheckBox;
            c1.SortType = SortTypes.stString;

            c2.ImageIndex = -1;
            c2.Name = ColumnNameLongitude;
            c2.Text = ColumnNameLongitude;
            c2.Width = 70;
            c2.SortType = SortTypes.stString;

            c3.ImageIndex = -1;
            c3.Name = ColumnNameLatitude;
            c3.Text = ColumnNameLatitude;
            c3.Width = 70;
            c3.SortType = SortTypes.stString;

            c4.ImageIndex = -1;
            c4.Name = ColumnNameAltitude;
            c4.Text = ColumnNameAltitude;
            c4.Width = 70;
            c4.SortType = SortTypes.stString;

            c5.ImageIndex = -1;
            c5.Name = ColumnNameTimestamp;
            c5.Text = ColumnNameTimestamp;
            c5.Width = 140;
            c5.SortType = SortTypes.stString;

            // The array order is the display order and matches the sub-item order written by
            // CreatePoint: longitude, latitude, altitude, timestamp.
            this.Columns.AddRange(new GTLColumn[] { c1, c2, c3, c4, c5 });
        }

        #endregion // Initialization

        #region Members

        #region Public

        /// <summary>
        /// Replaces all rows with one tree built from root; a null root returns false and leaves
        /// the current rows as they were.
        /// </summary>
        public Boolean Load(Placemark root)
        {
            if (root == null) return false;
            
            this.Nodes.Clear();
            this.Nodes.Add(CreateTree(root));
            // Forces the root row's icon to image 0, overriding the folder, point or route icon
            // that CreateTree gave it.
            this.Nodes[0].ImageIndex = 0;
             
            return true;
        }

        public void Clear()
        {
            this.Nodes.Clear();
        }

        /// <summary>
        /// True when at least one selected row is collapsed and has children; an empty selection
        /// gives false. IsCollapsable makes the same test for expanded rows.
        /// </summary>
        public Boolean IsExpandable()
        {
            foreach (GTLTreeNode n in this.SelectedNodes)
                if (!n.IsExpanded && n.Nodes != null && n.Nodes.Count > 0)
                    return true;
            return false;
        }

        public Boolean IsCollapsable()
        {
            foreach (GTLTreeNode n in this.SelectedNodes)
                if (n.IsExpanded && n.Nodes != null && n.Nodes.Count > 0)
                    return true;
            return false;
        }

        public void Collapse()
        {
            foreach (GTLTreeNode n in this.SelectedNodes)
                n.Collapse();
        }

        public void Expand()
        {
            foreach (GTLTreeNode n in this.SelectedNodes)
                n.Expand();
        }

        #endregion // Public

        #region Non-Public

        /// <summary>
        /// A folder gets only its icon; one coordinate fills the row's own sub-items; two or more
        /// make a route whose points become child rows ahead of any child placemarks. A non-folder
        /// with no coordinates gets no icon or sub-items here.
        /// </summary>
        private GTLTreeNode CreateTree(Placemark root)
        {
            GTLTreeNode node = new GTLTreeNode();

            node.Text     = root.Name;
            node.Checked  = root.IsVisible;
            node.Tag      = root;

            // determing Placemark type
            if (root.IsFolder)
            {
                node.ImageIndex = (Int32) MapTreeNodeType.Folder;
            }
            else if (root.Coordinates.Count == 1)
            {
                node.ImageIndex = (Int32)MapTreeNodeType.Point;
                CreatePoint(node, root.Coordinates[0], root.Timestamp);
            }
            else if (root.Coordinates.Count > 1)
            {
                node.ImageIndex = (Int32) MapTreeNodeType.Route;

                // Example: a route named Trip with three coordinates gets rows Point 1 (Trip) to
                // Point 3 (Trip), each tagged with its Point, checked like the route and showing
                // the route's Timestamp.
                for(int i=0; i<root.Coordinates.Count; i++) 
                {
                    GTLTreeNode child = new GTLTreeNode();
                    Point       point = root.Coordinates[i];

                    child.Text     = "Point " + (i + 1) + " (" + root.Name + ")";
                    child.Checked  = root.IsVisible;
                    child.ImageIndex = (Int32)MapTreeNodeType.Point;
                    child.Tag      = point;

                    CreatePoint(child, root.Coordinates[i], root.Timestamp);
                    
                    node.Nodes.Add (child); 
                }
            }

            foreach (Placemark p in root.Childrens)
                node.Nodes.Add(CreateTree(p));

            return node;
        }

        /// <summary>
        /// Longitude and latitude get four decimals, e.g. 12.3456789 becomes 12.3457; a null
        /// timestamp becomes an empty cell, so there are always four sub-items.
        /// </summary>
        private void CreatePoint(GTLTreeNode node, Point point, String timestamp)
        {
            node.SubItems.Add(point.Longitude.ToString("F4"));
            node.SubItems.Add(point.Latitude.ToString("F4"));
            node.SubItems.Add(point.Altitude.ToString());
            node.SubItems.Add(String.IsNullOrEmpty(timestamp)? "" : timestamp);
        }

        /// <summary>
        /// Sets node and every descendant to isChecked and copies the value to IsVisible on each
        /// Placemark Tag; rows tagged with a Point change only their check flag. A null node does
        /// nothing.
        /// </summary>
        private void CheckTree(GTLTreeNode node, Boolean isChecked)
        {
            if (node == null) return;
            // Detached while the flags are set, so any check event raised by these assignments
            // cannot re-enter the handler and cascade again; it is reattached at the end.
            this.AfterCheck -= new GTLCheckChangeEventHandler(MapTreeViewControl_AfterCheck);

            node.Checked = isChecked;
            if (node.Tag is Placemark)
                (node.Tag as Placemark).IsVisible = isChecked;

            ArrayList al = node.GetAllChildNodes();
            foreach (GTLTreeNode n in al)
            {
                n.Checked = isChecked;
                if (n.Tag is Placemark)
                    (n.Tag as Placemark).IsVisible = isChecked;
            }

            this.AfterCheck += new GTLCheckChangeEventHandler(MapTreeViewControl_AfterCheck);
        }

        /// <summary>
        /// Largest LastMaxWidth of the named sub-item over node and, while it is expanded, its
        /// descendants; collapsed subtrees are skipped, and a failed lookup counts as 0.
        /// </summary>
        private int GetNodeColumnWidth(GTLTreeNode node, string columnName)
        {
            int maxWidth = 0;
            try
            {
                maxWidth = node.SubItems[columnName].LastMaxWidth;
            }
            catch (Exception)
            {
            }
            if(node.IsExpanded) {

                if (node.Nodes == null) 
                    return maxWidth;

                foreach(GTLTreeNode child in node.Nodes)
                {
                    int w = GetNodeColumnWidth(child, columnName);
                    if(w > maxWidth) {
                        maxWidth = w;
                    }
                }
            }
            return maxWidth;
        } // GetNodeColumnWidth

        private int GetColumnWidth(string columnName)
        {
            int maxWidth = 0;

            if (this.Nodes == null) return maxWidth;

            foreach(GTLTreeNode node in this.Nodes)
            {
                int w = GetNodeColumnWidth(node, columnName);
                if(w > maxWidth) {
                    maxWidth = w;
                }
            }
            return maxWidth;
        } // GetColumnWidth
 
        #endregion // Non-Public

        #endregion // Members

        #region Events(Handlers) GTL
        private void MapTreeViewControl_AfterSelect(object source, GTSelectionChangedEventArgs args)
        {
            if (args.TreeNode != null && args.TreeNode.Tag != null)
                OnNodeSelected(args.TreeNode.Tag);

        } // GTLMapTreeViewControl_AfterSelect

        /// <summary>
        /// A point row is redirected to its parent: the route Placemark is reported and the cascade
        /// runs from the route, so unchecking Point 2 unchecks every point and hides the route.
        /// </summary>
        private void MapTreeViewControl_AfterCheck(object source, GTLCheckChangeEventArgs  args)
        {
            GTLTreeNode node = args.TreeNode;
            if (node != null)
            {
                Boolean isChecked = node.Checked;

                if (node.Tag is Placemark)
                {
                    OnNodeChecked(node.Tag, isChecked);
                }
                else if (node.Tag is Point)
                {
                    node = node.ParentNode;
                    if (node != null && node.Tag is Placemark)
                    {
                        OnNodeChecked(node.Tag, isChecked);
                    }
                }
                // node may now be the parent; the cascade runs even when no event was raised, and
                // does nothing if node became null.
                CheckTree(node, isChecked);
            }
        } // GTLMapTreeViewControl_AfterCheck
        #endregion // Events(Handlers) GTL

        #region Events(Handlers) Custom
        private void OnNodeSelected(Object sender)
        {
            if (this.NodeSelected != null)
                this.NodeSelected(sender);
        } // OnNodeSelected

        private void OnNodeChecked(Object sender, Boolean isCheched)
        {
            if (this.NodeChecked != null)
                this.NodeChecked(sender, isCheched);
        } // OnNodeChecked

        #endregion // Events(Handlers) Custom
    } // MapTreeViewControl class
} // DS.MapViewer namespace

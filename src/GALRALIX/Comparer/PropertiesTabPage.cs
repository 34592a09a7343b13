/*
 * Shows a properties collection as a two-column Name/Value list inside a dockable panel that
 * cannot be closed. Repopulate clears the list and rebuilds both columns. It then adds one row for
 * each pair whose key text does not begin with the internal marker. Finally it splits the panel
 * width evenly across the columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Model.Data;
using GALRALIX.Comparer.Logic;

namespace GALRALIX.Comparer
{
    public class PropertiesTabPage : DockContent
    {
        private ListView listViewProperties;

        private void InitializeComponent()
        {
            this.listViewProperties = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // listViewProperties
            // 
            this.listViewProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewProperties.FullRowSelect = true;
            this.listViewProperties.GridLines = true;
            this.listViewProperties.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewProperties.Location = new System.Drawing.Point(0, 0);
            this.listViewProperties.Name = "listViewProperties";
            this.listViewProperties.Size = new System.Drawing.Size(292, 266);
            this.listViewProperties.TabIndex = 0;
            this.listViewProperties.View = System.Windows.Forms.View.Details;
            // 
            // PropertiesTabPage
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.CloseButton = false;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
            this.Controls.Add(this.listViewProperties);
            this.Name = "PropertiesTabPage";
            this.ResumeLayout(false);
            Icon = ResourceManager.Instance.GetIcon("DockablePanels.properties.ico");
        }

        public PropertiesTabPage()
        {
            InitializeComponent();
        }

        public void Repopulate(Properties property)
        {
            // Clear removes the columns as well as the rows, so both headers are recreated on
            // every call. A null argument leaves the list empty with no headers.
            Clear();

            if (property == null)
                return;

            ColumnHeader columnHeaderName = new ColumnHeader();
            columnHeaderName.Text = "Name";
            ColumnHeader columnHeaderValue = new ColumnHeader();
            columnHeaderValue.Text = "Value";

            listViewProperties.Columns.Add(columnHeaderName);
            listViewProperties.Columns.Add(columnHeaderValue);

            ListViewItem item;

            foreach (KeyValuePair<PropertyCell, PropertyCell> pair in property)
            {
                if (IsInternalProperty(pair.Key))
                    continue;
                item = new ListViewItem();
                item.Text = pair.Key.ToString();
                item.SubItems.Add(pair.Value.ToString());
                listViewProperties.Items.Add(item);
            }

            UpdateLayout();
        }

        public void Clear()
        {
            listViewProperties.Columns.Clear();
            listViewProperties.Items.Clear();
        }

        public bool IsInternalProperty(PropertyCell cell)
        {
            return cell.ToString().StartsWith("[internal]");
        }

        private void UpdateLayout()
        {
            if (listViewProperties.Columns != null &&
                0<listViewProperties.Columns.Count)
            {
                int count = listViewProperties.Columns.Count;
                // Each column gets an equal share minus 2 pixels. For example, a 292-pixel-wide
                // client area with 2 columns gives 292 / 2 - 2 = 144 pixels per column.
                int width = ClientSize.Width / count - 2;

                for (int i = 0; i < count; i++)
                {
                    listViewProperties.Columns[i].Width = width;
                }
            }
        }
    }
}

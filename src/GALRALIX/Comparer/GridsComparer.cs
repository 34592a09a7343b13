/*
 * Shows two tables side by side in a dialog and lines up each row of the second table with the row
 * of the first that has the highest share of equal cells in same-named columns. Grids are padded
 * with numbered blank rows so that paired rows share the same grid index. Rows that are not exact
 * matches are highlighted. The constructor scores every row pair, pairs rows greedily and builds
 * both DataTables through Repopulate and FillDataTable, then binds them. Vertical scrolling stays
 * in step between the two grids, and each grid's Tag receives the list of differing cells found
 * for that side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Comparer;
using Elegant.Grid;
using Model.Data;

namespace GALRALIX.Comparer
{
    public class GridsComparer : Form
    {
        #region Fields

        private System.ComponentModel.Container components = null;
        private BoundGridControl rightGridView;
        private BoundGridControl leftGridView;
        private DataTable leftGridDataTable;
        private DataTable rightGridDataTable;
        /// <summary>
        /// Grid row indexes painted light green by ModifyingCellStyle; one list serves both grids
        /// because their rows are kept aligned index for index.
        /// </summary>
        private List<int> coloredLines;
        /// <summary>
        /// Supplies the saved column width, visibility and order read in ReadColumnsSettings.
        /// </summary>
        private Model.Data.View view_;
        #endregion

        #region Interface

        /// <summary>
        /// Returns true only for a non-null cell whose text is non-empty, so that blank cells in
        /// columns present on one side only neither count as compared nor appear as differences.
        /// </summary>
        private bool valueIsNotEmpty(Model.Data.Cell value)
        {
            if (value != null && !String.IsNullOrEmpty(value.ToString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the grid columns for the table, then appends every row in table order; if the
        /// table is null, Repopulate adds no columns and no rows are added.
        /// </summary>
        private void FillDataTable(BoundGridControl grid, DataTable dataTable, Table table)
        {
            Repopulate(grid, dataTable, table);
            if (table == null)
            {
                return;
            }
            foreach (Model.Data.Row item1 in table)
                FillDataTable(item1, table.SubItemsCount, grid, dataTable, table);
        }

        /// <summary>
        /// When either table is null, only the other grid is filled, bound and laid out, and no
        /// comparison is made. Otherwise rows are scored, paired, padded and both grids are bound.
        /// </summary>
        public GridsComparer(Table firstData, Table secondData, Model.Data.View view)
        {
            view_ = view;

            GridLicenser.LicenseKey = "YOUR-ELEGANT-GRID-LICENSE-KEY";

            InitializeComponent();

            coloredLines = new List<int>();
            leftGridDataTable = new DataTable();
            rightGridDataTable = new DataTable();
            if (firstData == null)
            {
                FillDataTable(rightGridView, rightGridDataTable, secondData);
                rightGridView.SetDataBinding(rightGridDataTable, "");
                GridsComparerWindowResized(this, null);
                return;
            }
            if (secondData == null)
            {
                FillDataTable(leftGridView, leftGridDataTable, firstData);
                leftGridView.SetDataBinding(leftGridDataTable, "");
                GridsComparerWindowResized(this, null);
                return;
            }
            // leftDifferences and rightDifferences later collect the differing cells for each
            // side. For each left row, leftRowDifferences holds one list of differing cells per
            // right row, and for each right row, rightRowDifferences holds one per left row.
            Table leftTable = firstData;
            Table rightTable = secondData;
            List<int> missingColumns = new List<int>();
            ArrayList leftDifferences = new ArrayList();
            ArrayList rightDifferences = new ArrayList();
            ArrayList[] leftRowDifferences = new ArrayList[leftTable.SubItemsCount];
            ArrayList[] rightRowDifferences = new ArrayList[rightTable.SubItemsCount];
            int columnIndex = 0;
            // Records the positions of right columns whose name appears nowhere in the left
            // header; their non-empty cells count as unmatched content when rows are scored.
            foreach (Model.Data.Column headerColumn in rightTable.Header)
            {
                if (GetColumnIndexByName(leftTable, headerColumn.Cell.ToString()) < 0)
                    missingColumns.Add(columnIndex);
                ++columnIndex;
            }
            // columnIndexes[i] becomes the right column paired with left column i, or -1 when
            // there is none.
            List<int> columnIndexes = new List<int>(leftTable.Header.SubItemsCount);
            SetColumnIndexes(leftTable, rightTable, columnIndexes);
            // Holds one row of scores per left row plus an extra last row that is filled with
            // zeros. Columns that are consumed are later set to -1 in every row, this last row
            // included, so a zero left there marks a right row that was never paired.
            float[][] similarity = new float[leftTable.SubItemsCount + 1][];
            float comparedCount = 0.0f;
            for (int leftRow = 0; leftRow < similarity.Length - 1; ++leftRow)
            {
                similarity[leftRow] = new float[rightTable.SubItemsCount];
                leftRowDifferences[leftRow] = new ArrayList();
                for (int rightRow = 0; rightRow < similarity[leftRow].Length; ++rightRow)
                {
                    // The right-side lists are created while the first left row is processed and
                    // reused for every later left row.
                    if (rightRowDifferences[rightRow] == null)
                        rightRowDifferences[rightRow] = new ArrayList();
                    ArrayList leftCells = new ArrayList();
                    ArrayList rightCells = new ArrayList();
                    float matchCount = 0.0f;
                    // Score for one left/right row pair, found as matched cells divided by
                    // compared cells.
                    comparedCount = 0.0f;
                    for (int column = 0; column < leftTable.Header.SubItemsCount; ++column)
                    {
                        int rightColumn = columnIndexes[column];
                        // The left column has no counterpart, so a non-empty left value counts as
                        // compared but unmatched.
                        if (rightColumn < 0)
                        {
                            if (valueIsNotEmpty(leftTable.ItemAt(leftRow).ItemAt(column)))
                            {
                                ++comparedCount;
                                leftCells.Add(leftTable.ItemAt(leftRow).ItemAt(column));
                            }
                        }
                        else
                        {
                            // Each paired column is compared whether or not it is empty; a
                            // mismatch records both cells.
                            if (leftTable.ItemAt(leftRow).ItemAt(column).Equals(rightTable.ItemAt(rightRow).ItemAt(rightColumn)))
                                ++matchCount;
                            else
                            {
                                leftCells.Add(leftTable.ItemAt(leftRow).ItemAt(column));
                                rightCells.Add(rightTable.ItemAt(rightRow).ItemAt(rightColumn));
                            }
                            ++comparedCount;
                        }
                    }
                    // A non-empty right value in a right-only column counts as compared but
                    // unmatched.
                    foreach (int column in missingColumns)
                    {
                        if (valueIsNotEmpty(rightTable.ItemAt(rightRow).ItemAt(column)))
                        {
                            ++comparedCount;
                            rightCells.Add(rightTable.ItemAt(rightRow).ItemAt(column));
                        }
                    }
                    // Example: left columns A,B,C and right columns A,B,D; left row (1,2,x) and
                    // right row (1,5,y) match on A only, and B, C and D are each compared, so the
                    // score is 1/4 = 0.25.
                    similarity[leftRow][rightRow] = matchCount / comparedCount;
                    leftRowDifferences[leftRow].Add(leftCells);
                    // Left rows are visited in ascending order and each right list gains one entry
                    // per left row, so the insert position equals the current count and entry
                    // leftRow holds that pair's cells.
                    rightRowDifferences[rightRow].Insert(leftRow, rightCells);
                }
            }
            int lastRow = similarity.Length - 1;
            similarity[lastRow] = new float[rightTable.SubItemsCount];
            // Columns are created here; rows are appended below in the order in which the rows are
            // paired.
            Repopulate(leftGridView, leftGridDataTable, firstData);
            Repopulate(rightGridView, rightGridDataTable, secondData);
            int fullMatch = 1;

            for (int leftRow = 0; leftRow < similarity.Length - 1; ++leftRow)
            {
                // GetMax skips right rows already consumed (-1) and returns -1/-1 when none
                // remain.
                ArrayList max = GetMax(similarity[leftRow]);
                float bestMatch = (float)max[0];
                int bestRow = (int)max[1];
                // An exact match needs every compared cell to be equal. The right row is appended
                // beside this left row, its column is marked as consumed, and no differences are
                // kept for either row.
                if (bestMatch == fullMatch)
                {
                    FillDataTable(rightTable.ItemAt(bestRow), rightTable.SubItemsCount, rightGridView, rightGridDataTable, secondData);
                    for (int row = 0; row < similarity.Length; ++row)
                        similarity[row][bestRow] = -1f;
                    leftRowDifferences[leftRow] = null;
                    rightRowDifferences[bestRow] = null;
                }
                else
                {
                    // Finds the best score any remaining left row, this one included, gives the
                    // same right row. Earlier left rows are already set to -1, and the zero last
                    // row leaves the result unchanged.
                    float bestForRight = 0.0f;
                    if (bestRow >= 0)
                    {
                        for (int row = 0; row < similarity.Length; ++row)
                        {
                            if (similarity[row][bestRow] > bestForRight)
                                bestForRight = similarity[row][bestRow];
                        }
                    }
                    // A later left row fits this right row better, so the right grid gets a blank
                    // numbered row and the right row stays free. Example: row 0 scores 0.5 and row
                    // 3 scores 0.75 on right row 2, so row 3 gets it.
                    if (bestMatch < bestForRight)
                    {
                        DataRow emptyRow = rightGridDataTable.NewRow();
                        MemoryCell memoryCell = new MemoryCell(DataType.TYPE_STRING);
                        memoryCell.SetData(Convert.ToString(rightGridDataTable.Rows.Count + 1));
                        emptyRow[0] = memoryCell;
                        rightGridDataTable.Rows.Add(emptyRow);
                        leftRowDifferences[leftRow] = null;
                    }
                    else
                    {
                        // Pairs the two rows as the best available partial match and marks the
                        // right row as consumed.
                        FillDataTable(rightTable.ItemAt(bestRow), rightTable.SubItemsCount, rightGridView, rightGridDataTable, secondData);
                        for (int row = 0; row < similarity.Length; ++row)
                            similarity[row][bestRow] = -1f;
                        // Trims the left list down to the entry for bestRow alone, at index 0.
                        // Example: with 4 right rows and bestRow 2, entry 3 is removed first, then
                        // entries 0 and 1.
                        leftRowDifferences[leftRow].RemoveRange(bestRow + 1, leftRowDifferences[leftRow].Count - bestRow - 1);
                        leftRowDifferences[leftRow].RemoveRange(0, bestRow);
                        // Trims the right row's list the same way, so it holds only the entry for
                        // this left row.
                        rightRowDifferences[bestRow].RemoveRange(leftRow + 1, rightRowDifferences[bestRow].Count - leftRow - 1);
                        rightRowDifferences[bestRow].RemoveRange(0, leftRow);
                    }
                    // Up to this point each left row adds exactly one right-grid row, so the grid
                    // index equals leftRow on both sides.
                    coloredLines.Add(leftRow);
                }
                // The left row is always appended, and its scores are cleared so that it no longer
                // counts toward bestForRight for later rows.
                FillDataTable(leftTable.ItemAt(leftRow), leftTable.SubItemsCount, leftGridView, leftGridDataTable, firstData);
                for (int column = 0; column < similarity[leftRow].Length; ++column)
                    similarity[leftRow][column] = -1f;
            }
            // Right rows whose extra-row score is still 0 were never paired. Each is appended at
            // the bottom with a blank numbered row on the left, and that line is highlighted.
            for (int rightRow = 0; rightRow < similarity[lastRow].Length; ++rightRow)
            {
                if (similarity[lastRow][rightRow] == 0.0f)
                {
                    FillDataTable(rightTable.ItemAt(rightRow), rightTable.SubItemsCount, rightGridView, rightGridDataTable, secondData);
                    DataRow emptyRow = leftGridDataTable.NewRow();
                    MemoryCell memoryCell = new MemoryCell(DataType.TYPE_STRING);
                    memoryCell.SetData(Convert.ToString(leftGridDataTable.Rows.Count + 1));
                    emptyRow[0] = memoryCell;
                    leftGridDataTable.Rows.Add(emptyRow);
                    coloredLines.Add(leftGridDataTable.Rows.Count - 1);
                    rightRowDifferences[rightRow] = null;
                }
            }
            // Binding happens only after both tables have all their rows, so both grids show the
            // same number of rows.
            leftGridView.SetDataBinding(leftGridDataTable, "");
            rightGridView.SetDataBinding(rightGridDataTable, "");
            // Each remaining list has been trimmed to a single entry, so element 0 holds the
            // differing cells of the chosen pair; lists set to null add nothing.
            for (int leftRow = 0; leftRow < leftRowDifferences.Length; ++leftRow)
            {
                if (leftRowDifferences[leftRow] != null)
                    leftDifferences.AddRange(leftRowDifferences[leftRow][0] as ArrayList);
            }
            for (int rightRow = 0; rightRow < rightRowDifferences.Length; ++rightRow)
            {
                if (rightRowDifferences[rightRow] != null)
                    rightDifferences.AddRange(rightRowDifferences[rightRow][0] as ArrayList);
            }
            // Each grid carries its side's differing cells in Tag.
            leftGridView.Tag = leftDifferences;
            rightGridView.Tag = rightDifferences;
            GridsComparerWindowResized(this, null);
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Both grids get a monospaced font and share the key handler and the style handler, and
        /// each one's scroll event drives the other. The sizes and locations set here are replaced
        /// by GridsComparerWindowResized. Column sorting is turned off, which keeps grid row order
        /// equal to DataTable insertion order; the alignment and coloredLines depend on that order.
        /// </summary>
        private void InitializeComponent()
        {
            this.rightGridView = new BoundGridControl();
            this.leftGridView = new BoundGridControl();
            this.SuspendLayout();
            // 
            // rightGridView
            // 
            this.rightGridView.Font = new Font("Courier New", 8.25f);
            this.rightGridView.Location = new Point(16, 16);
            this.rightGridView.Name = "rightGridView";
            this.rightGridView.Size = new Size(296, 312);
            this.rightGridView.TabIndex = 0;
            this.rightGridView.AutoHideHorizontalScrollBar = true;
            this.rightGridView.AutoHideVerticalScrollBar = true;
            this.rightGridView.KeyDown += this.GridsComparer_KeyDown;
            this.rightGridView.VerticalScrollBarValueChanged += this.rightGridView_VerticalScrollBarValueChanged;
            this.rightGridView.ModifyCellStyle += this.ModifyingCellStyle;
            this.rightGridView.AllowColumnSorting = false;
            // 
            // leftGridView
            // 
            this.leftGridView.Font = new Font("Courier New", 8.25f);
            this.leftGridView.Location = new Point(440, 16);
            this.leftGridView.Name = "leftGridView";
            this.leftGridView.Size = new Size(296, 312);
            this.leftGridView.TabIndex = 0;
            this.leftGridView.AutoHideHorizontalScrollBar = true;
            this.leftGridView.AutoHideVerticalScrollBar = true;
            this.leftGridView.KeyDown += this.GridsComparer_KeyDown;
            this.leftGridView.VerticalScrollBarValueChanged += this.leftGridView_VerticalScrollBarValueChanged;
            this.leftGridView.ModifyCellStyle += this.ModifyingCellStyle;
            this.leftGridView.AllowColumnSorting = false;
            //
            // GridsComparer
            // 
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GridsComparer));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(880, 369);
            this.MinimizeBox = false;
            this.Name = "GridsComparer";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.KeyDown += GridsComparer_KeyDown;
            this.SizeChanged += GridsComparerWindowResized;
            this.Controls.Add(this.rightGridView);
            this.Controls.Add(this.leftGridView);
            this.ResumeLayout(false);
        }
        #endregion

        #region Events
        /// <summary>
        /// Row-header cells keep their own style. Other cells are light green on highlighted rows,
        /// and otherwise alternate white and WhiteSmoke by row parity. The first colour computed
        /// for a cell is kept in its Tag.
        /// </summary>
        private void ModifyingCellStyle(object sender, ModifyCellStyleEventArgs e)
        {
            if (e.Cell.GetInheritedStyleClone().GetType().ToString().Equals("Elegant.Grid.RowHeaderCellStyle"))
                return;
            if (e.Cell.Row != null && coloredLines.Contains(e.Cell.Row.Index))
                e.Style.BackgroundColor = Color.LightGreen;
            else if (e.Cell.Row != null && e.Cell.Row.Index % 2 == 0)
                e.Style.BackgroundColor = Color.White;
            else
                e.Style.BackgroundColor = Color.WhiteSmoke;
            if (e.Cell.Tag == null)
                e.Cell.Tag = (object) e.Style.BackgroundColor;
        }

        /// <summary>
        /// Copies the left scroll position to the right grid so that aligned rows stay side by
        /// side.
        /// </summary>
        private void leftGridView_VerticalScrollBarValueChanged(object sender, EventArgs e)
        {
            rightGridView.VerticalScrollBarValue = leftGridView.VerticalScrollBarValue;
        }

        /// <summary>
        /// Mirror of the left handler: copies the right scroll position to the left grid.
        /// </summary>
        private void rightGridView_VerticalScrollBarValueChanged(object sender, EventArgs e)
        {
            leftGridView.VerticalScrollBarValue = rightGridView.VerticalScrollBarValue;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Splits the client area into two equal columns, with a 5-pixel margin and a 10-pixel gap,
        /// and clamps each size to at least 1. Example: a width of 880 gives (880-15)/2 = 432 per
        /// grid, and the right grid starts at 442.
        /// </summary>
        private void GridsComparerWindowResized(object sender, EventArgs e)
        {
            leftGridView.Top = 5;
            rightGridView.Top = 5;
            leftGridView.Left = 5;
            var clientRectangle = ClientRectangle;
            int height = clientRectangle.Height - 5;
            height = height > 0 ? height : 1;
            leftGridView.Height = height;
            rightGridView.Height = height;
            int width = (ClientRectangle.Width - 15)/2;
            width = width > 0 ? width : 1;
            leftGridView.Width = width;
            rightGridView.Width = width;
            rightGridView.Left = leftGridView.Width + 10;
        }

        /// <summary>
        /// The form and both grids use this handler, so Escape closes the dialog wherever focus is.
        /// </summary>
        private void GridsComparer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == (Keys.Escape))
                Close();
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Returns [largest non-negative value, its index]; ties keep the first index, and an array
        /// with no non-negative entry returns [-1, -1]. Callers unbox the two items as float and
        /// int.
        /// </summary>
        private ArrayList GetMax(float[] array)
        {
            float maxValue = -1f;
            int maxIndex = -1;
            for (int index = 0; index < array.Length; ++index)
            {
                if (!(array[index] < 0f) && maxValue < array[index])
                {
                    maxValue = array[index];
                    maxIndex = index;
                }
            }
            return new ArrayList(2)
            {
                maxValue,
                maxIndex
            };
        }

        /// <summary>
        /// For each left header column, appends the index of the first right column with the same
        /// text that has not already been taken, or -1. Repeated names therefore pair in order: two
        /// left "X" columns map to the first and second right "X" columns.
        /// </summary>
        private void SetColumnIndexes(Table grid1, Table grid2, List<int> columnIndexes)
        {
            foreach (var column1 in grid1.Header)
            {
                bool found = false;
                int rightIndex = 0;
                foreach (var column2 in grid2.Header)
                {
                    if (column2.ToString().Equals(column1.ToString()) && !columnIndexes.Contains(rightIndex))
                    {
                        columnIndexes.Add(rightIndex);
                        found = true;
                        break;
                    }
                    ++rightIndex;
                }
                if (!found)
                    columnIndexes.Add(-1);
            }
        }

        /// <summary>
        /// Returns the position of the first header column whose text equals name, or -1.
        /// </summary>
        private int GetColumnIndexByName(Table grid, string name)
        {
            int index = 0;
            foreach (var column in (grid).Header)
            {
                if (column.ToString().Equals(name))
                    return index;
                ++index;
            }
            return -1;
        }
        #endregion

        #region Grid customization
        /// <summary>
        /// Measures the title with the text-cell font and adds 5 pixels of padding.
        /// </summary>
        private int GetColumnWidth(string title)
        {
            using (Graphics graphics = CreateGraphics())
                return Convert.ToInt32(graphics.MeasureString(title, GetTextStyle(Color.White).TextFont).Width) + 5;
        }

        private CheckBoxCellStyle GetCheckBoxStyle()
        {
            CheckBoxCellStyle checkBoxCellStyle = new CheckBoxCellStyle();
            checkBoxCellStyle.AllowEdit = true;
            return checkBoxCellStyle;
        }

        private CellStyle GetImageStyle()
        {
            CellStyle cellStyle = new CellStyle();
            cellStyle.AllowEdit = false;
            cellStyle.CustomContentViewerType = typeof(CellImageContentViewer);
            cellStyle.MinimalHeight = 20;
            return cellStyle;
        }

        private TextCellStyle GetLinkStyle()
        {
            TextCellStyle textCellStyle = new TextCellStyle();
            textCellStyle.AllowEdit = false;
            textCellStyle.CustomContentViewerType = typeof(CellLinkContentViewer);
            textCellStyle.TextColor = Color.Blue;
            textCellStyle.HoveredTextColor = Color.CornflowerBlue;
            textCellStyle.TextFont = new Font(this.Font, FontStyle.Underline);
            textCellStyle.MinimalHeight = 20;
            return textCellStyle;
        }
        
        private TextCellStyle GetTextStyle(Color backGroundColor)
        {
            TextCellStyle textCellStyle = new TextCellStyle();
            textCellStyle.AllowEdit = false;
            textCellStyle.SelectedTextColor = Color.White;
            textCellStyle.InactiveSelectedTextColor = Color.Black;
            textCellStyle.TextTrimming = StringTrimming.EllipsisCharacter;
            textCellStyle.CustomContentViewerType = typeof(global::Comparer.CellTextContentViewer);
            textCellStyle.BackgroundColor = backGroundColor;
            textCellStyle.MinimalHeight = 20;
            return textCellStyle;
        }

        /// <summary>
        /// Each Add*Column method names its grid column and its DataTable column after the grid's
        /// current column count, so grid column n binds to DataTable column n. flag controls only
        /// whether the grid column is added; the DataTable column is always added.
        /// </summary>
        private void AddCheckBoxColumn(BoundGridControl grid, DataTable dataTable, string title, bool flag)
        {
            Elegant.Grid.Column column = new Elegant.Grid.Column();
            column.CellType = typeof(CheckBoxCell);
            column.CellStyles.Add(GetCheckBoxStyle());
            column.HeaderText = " ";
            column.AllowResizing = false;
            column.AllowSorting = false;
            column.FillWeight = 2f;
            column.MinimumWidth = 20;
            column.Width = 20;
            column.DataPropertyName = grid.Columns.Count.ToString();
            if (flag)
                grid.Columns.Add(column);
            DataColumn dataColumn = new DataColumn(column.DataPropertyName, typeof (Boolean));
            dataTable.Columns.Add(dataColumn);
        }

        private void AddTextColumn(BoundGridControl grid, DataTable dataTable, string title, bool flag)
        {
            Elegant.Grid.Column column = new Elegant.Grid.Column();
            column.CellType = typeof(TextCell);
            column.CellStyles.Add(GetTextStyle(Color.White));
            column.HeaderText = title;
            column.Width = GetColumnWidth(title);
            column.MinimumWidth = 30;
            column.DataPropertyName = grid.Columns.Count.ToString();
            if (flag)
                grid.Columns.Add(column);
            DataColumn dataColumn = new DataColumn(column.DataPropertyName, typeof(Model.Data.Cell));
            dataTable.Columns.Add(dataColumn);
        }

        private RowHeaderCellStyle GetHeaderStyle()
        {
            RowHeaderCellStyle rowHeaderCellStyle = new RowHeaderCellStyle();
            rowHeaderCellStyle.AllowEdit = false;
            rowHeaderCellStyle.CustomContentViewerType = typeof(global::Comparer.CellTextContentViewer);
            rowHeaderCellStyle.MinimalHeight = 20;
            return rowHeaderCellStyle;
        }

        /// <summary>
        /// Used for the leading column that holds each row's 1-based number.
        /// </summary>
        private void AddHeaderCell(BoundGridControl grid, DataTable dataTable, string title, bool flag)
        {
            Elegant.Grid.Column column = new Elegant.Grid.Column();
            column.CellType = typeof(RowHeaderCell);
            column.CellStyles.Add(GetHeaderStyle());
            column.HeaderText = title;
            column.Width = GetColumnWidth(title);
            column.MinimumWidth = 30;
            column.DataPropertyName = grid.Columns.Count.ToString();
            if (flag)
                grid.Columns.Add(column);
            DataColumn dataColumn = new DataColumn(column.DataPropertyName, typeof(Model.Data.Cell));
            dataTable.Columns.Add(dataColumn);
        }

        private void AddImageColumn(BoundGridControl grid, DataTable dataTable, string title, bool flag)
        {
            Elegant.Grid.Column column = new Elegant.Grid.Column();
            column.CellType = typeof(ImageCell);
            column.CellStyles.Add(GetImageStyle());
            column.HeaderText = title;
            column.MinimumWidth = 30;
            column.Width = GetColumnWidth(title);
            column.DataPropertyName = grid.Columns.Count.ToString();
            if (flag)
                grid.Columns.Add(column);
            DataColumn dataColumn = new DataColumn(column.DataPropertyName, typeof(Model.Data.Cell));
            dataTable.Columns.Add(dataColumn);
        }

        private void AddLinkColumn(BoundGridControl grid, DataTable dataTable, string title, bool flag)
        {
            Elegant.Grid.Column column = new Elegant.Grid.Column();
            column.CellType = typeof(TextCell);
            column.CellStyles.Add(GetLinkStyle());
            column.HeaderText = title;
            column.Width = GetColumnWidth(title);
            column.MinimumWidth = 30;
            column.DataPropertyName = grid.Columns.Count.ToString();
            if (flag)
                grid.Columns.Add(column);
            DataColumn dataColumn = new DataColumn(column.DataPropertyName, typeof(Model.Data.Cell));
            dataTable.Columns.Add(dataColumn);
        }

        /// <summary>
        /// Applies the saved width and visibility to each column found by name. It then moves the
        /// column to its saved position plus one, because position 0 is always the row-number
        /// column; for example, settings entry 0 goes to grid index 1.
        /// </summary>
        public void ReadColumnsSettings(BoundGridControl grid, Table node)
        {
            var columnsSettings = view_.GridColumnsSettings(node);
            if (columnsSettings == null)
                return;
            foreach (GridColumnSettings columnSettings in columnsSettings)
            {
                var column = grid.Columns.FindByDataPropertyName(columnSettings.UniqueName);
                column.Width = columnSettings.Width;
                column.Visible = columnSettings.Visible;
                if (grid.Columns.IndexOf(column) - 1 != columnsSettings.IndexOf(columnSettings))
                {
                    grid.Columns.Remove(column);
                    grid.Columns.Insert(columnsSettings.IndexOf(columnSettings) + 1, column);
                }
            }
        }

        /// <summary>
        /// Rebuilds the column layout only: autosizing is turned off, and no columns are added for
        /// a null table or grid, a null DataTable or an empty header.
        /// </summary>
        public void Repopulate(BoundGridControl grid, DataTable dataTable, Table node)
        {
            grid.ColumnsAutoSizeMode = ColumnAutoSizeMode.None;
            if (node == null)
                return;
            if (grid == null
                || dataTable == null)
                return;
            if (node.Header.SubItemsCount == 0)
                return;
            // The row-number column always comes first, and FillDataTable writes into it at index
            // 0.
            AddHeaderCell(grid, dataTable, " ", true);
            foreach (Model.Data.Column column in node.Header)
            {
                DataType type = column.Cell.DataType;
                // Link-type columns and file, code and tick cells get the underlined link style;
                // images get the image style; everything else gets plain text.
                if ((column.ColumnType == ColumnType.TYPE_LINK)
                   || (type == DataType.TYPE_FILE)
                    || (type == DataType.TYPE_CODE)
                     || (type == DataType.TYPE_TICK))
                {
                    AddLinkColumn(grid, dataTable, column.Cell.ToString(), true);
                } else
                    if (type == DataType.TYPE_IMAGE)
                    {
                        AddImageColumn(grid, dataTable, column.Cell.ToString(), true);
                    }
                    else
                    {
                        AddTextColumn(grid, dataTable, column.Cell.ToString(), true);
                    }
            }
            // Saved settings are applied after all columns exist, so the columns can be found and
            // reordered.
            ReadColumnsSettings(grid, node);
        }
        /// <summary>
        /// Appends one DataRow. Column 0 holds a string cell with the row's 1-based number (the
        /// current row count plus 1), and each source cell goes into the next column in order. Grid
        /// columns are widened to fit text or image content, but never narrowed.
        /// </summary>
        private void FillDataTable(Model.Data.Row row, int rowsCount, BoundGridControl boundGrid, DataTable dataTable, Table node1)
        {
            DataRow row1 = dataTable.NewRow();
            MemoryCell memoryCell = new MemoryCell(DataType.TYPE_STRING);
            memoryCell.SetData(Convert.ToString(dataTable.Rows.Count + 1));
            row1[0] = memoryCell;
            int num = 1;
            foreach (Model.Data.Cell cell in row)
            {
                if (cell.DataType == DataType.TYPE_STRING || cell.DataType == DataType.TYPE_NUMBER)
                {
                    if (cell.DataType == DataType.TYPE_NUMBER)
                    {
                        row1[num] = (object) cell;
                    }
                    else
                    {
                        row1[num] = (object) cell;
                    }
                    // The width is measured with the same font the text style uses; 5 pixels of
                    // padding are added before it is compared with the column width.
                    var g = CreateGraphics();
                    var style = GetTextStyle(Color.White);
                    var stringSize = g.MeasureString(cell.ToString(), style.TextFont).ToSize();
                    g.Dispose();
                    if (boundGrid.Columns[num].Width < stringSize.Width + 5)
                        boundGrid.Columns[num].Width = stringSize.Width + 5;
                }
                else
                    if (cell.DataType == DataType.TYPE_IMAGE)
                    {
                        // The image is loaded only to read its width and is disposed at once. An
                        // ArgumentException is written to the trace, and the cell is still stored.
                        try
                        {
                            int width = 0;
                            using (var image = cell.ToImage())
                            {
                                width = image.Width;
                            }
                            if (boundGrid.Columns[num].Width < width)
                                boundGrid.Columns[num].Width = width;
                        }
                        catch (ArgumentException ex)
                        {
                            Trace.WriteLine(String.Format("Wrong image detection in FillDataTable. Message: {0} Stack: {1}", ex.Message, ex.StackTrace));
                        }
                    row1[num] = (object)cell;
                    }
                    else
                    {
                    row1[num] = (object)cell;
                    }
                ++num;
            }
            dataTable.Rows.Add(row1);
        }

        #endregion
    }
}

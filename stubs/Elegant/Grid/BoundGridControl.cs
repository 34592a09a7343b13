// Stand-in for Elegant.Grid.BoundGridControl from the commercial Elegant grid library (not served).
// A self-painted WinForms grid bound to a list (a DataTable through its DefaultView, or any IList):
// columns from its Columns, rows sorted by its SortRules (the first SortGroupCount of them also group the
// rows, with an optional group-by box to drag headers into), a focused cell, a row selection (click,
// Ctrl, Shift, keyboard), cell styles with the ModifyCellStyle hook, ICellContentViewer painting,
// editable check boxes, column resizing and header-click sorting. Only the members the program uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Elegant.Grid
{
	public class BoundGridControl : Control, ISupportInitialize
	{
		private const int GroupIndent = 16;
		private const int ResizeMargin = 4;

		private readonly ColumnCollection columns_;
		private readonly SortRuleCollection sortRules_ = new SortRuleCollection();
		private readonly VScrollBar vScroll_ = new VScrollBar();
		private readonly HScrollBar hScroll_ = new HScrollBar();
		private readonly HashSet<object> selection_ = new HashSet<object>();
		private readonly HashSet<string> collapsedGroups_ = new HashSet<string>();
		private readonly Dictionary<Type, ICellContentViewer> viewers_ = new Dictionary<Type, ICellContentViewer>();

		private object dataSource_;
		private IList list_;
		private IBindingList bindingList_;
		private List<object> items_ = new List<object>();
		private List<Row> rows_ = new List<Row>();

		private int focusedRow_ = -1;
		private Column focusedColumn_;
		private int anchorRow_ = -1;
		private int sortGroupCount_;
		private bool groupByBoxVisible_;
		private ColumnAutoSizeMode autoSizeMode_ = ColumnAutoSizeMode.None;
		private int updateCount_;
		private bool rowsDirty_;
		private Cell hoveredCell_;

		private Column resizeColumn_;
		private int resizeStartX_;
		private int resizeStartWidth_;
		private Column pressedHeader_;
		private Point pressPoint_;
		private bool headerDragging_;

		public BoundGridControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			columns_ = new ColumnCollection(this);
			columns_.CollectionChanged += delegate { ColumnsChanged(); };
			sortRules_.CollectionChanged += delegate { RebuildRows(); };
			AllowColumnSorting = true;
			ShowFocusRectangle = true;
			GroupByBoxInfoTextFont = Control.DefaultFont;
			vScroll_.Visible = false;
			hScroll_.Visible = false;
			vScroll_.ValueChanged += delegate
			{
				Invalidate();
				if (VerticalScrollBarValueChanged != null)
					VerticalScrollBarValueChanged(this, EventArgs.Empty);
			};
			hScroll_.ValueChanged += delegate { Invalidate(); };
			Controls.Add(vScroll_);
			Controls.Add(hScroll_);
		}

		#region Events

		public event SortRuleEventHandler SortRuleChanged;
		public event ModifyCellStyleEventHandler ModifyCellStyle;
		public event CellDataEventHandler ModifyCellDisplayValue;
		public event CellEventHandler FocusedCellChanged;
		public event ColumnEventHandler ColumnWidthChanged;
		public event ColumnEventHandler ColumnVisibleChanged;
		public event EventHandler SelectionChanged;
		public event EventHandler DataSourceChanged;
		public event EventHandler VerticalScrollBarValueChanged;

		#endregion

		#region Columns, sorting, grouping

		public ColumnCollection Columns
		{
			get { return columns_; }
		}

		public SortRuleCollection SortRules
		{
			get { return sortRules_; }
		}

		/// <summary>How many of the first sort rules also group the rows.</summary>
		public int SortGroupCount
		{
			get { return sortGroupCount_; }
			set
			{
				sortGroupCount_ = Math.Max(0, value);
				RebuildRows();
			}
		}

		/// <summary>Shows the box above the headers that column headers are dragged into to group by them.</summary>
		public bool GroupByBoxVisible
		{
			get { return groupByBoxVisible_; }
			set
			{
				groupByBoxVisible_ = value;
				UpdateScrollBars();
				Invalidate();
			}
		}

		public Font GroupByBoxInfoTextFont { get; set; }

		public ColumnAutoSizeMode ColumnsAutoSizeMode
		{
			get { return autoSizeMode_; }
			set
			{
				autoSizeMode_ = value;
				ResetRowHeights();
				UpdateScrollBars();
				Invalidate();
			}
		}

		/// <summary>Whether a click on a column header sorts by that column.</summary>
		public bool AllowColumnSorting { get; set; }

		#endregion

		#region Appearance settings

		/// <summary>Focus moves by whole rows, and the focus rectangle frames the row.</summary>
		public bool FullRowFocus { get; set; }
		public bool ShowFocusRectangle { get; set; }
		/// <summary>Selected rows stay highlighted while the grid does not have the focus.</summary>
		public bool ShowSelectionAlways { get; set; }
		public bool DockRepositionExpected { get; set; }
		public string HeaderLeftHoveredCustomGlyphName { get; set; }
		public string HeaderLeftNormalCustomGlyphName { get; set; }
		public string HeaderRightHoveredCustomGlyphName { get; set; }
		public string HeaderRightNormalCustomGlyphName { get; set; }
		/// <summary>The stand-in has one look, which stands for every skin.</summary>
		public void LoadSkin(BuiltInSkinType skin)
		{
			Invalidate();
		}

		#endregion

		#region Scroll bars

		// The scroll bars are shown whenever the rows or columns overflow the grid; their range follows the
		// content. The designer-set range, visibility and size values are kept only as given.
		public bool AutoHideHorizontalScrollBar { get; set; }
		public bool AutoHideVerticalScrollBar { get; set; }
		public bool ShowHorizontalScrollBarButtons { get; set; }
		public bool ShowVerticalScrollBarButtons { get; set; }
		public bool HorizontalScrollBarEnabled { get; set; }
		public bool VerticalScrollBarEnabled { get; set; }
		public bool HorizontalScrollBarVisible { get; set; }
		public bool VerticalScrollBarVisible { get; set; }
		public int HorizontalScrollBarHeight { get; set; }
		public int VerticalScrollBarWidth { get; set; }
		public int HorizontalScrollBarLargeChange { get; set; }
		public int HorizontalScrollBarMaximum { get; set; }
		public int HorizontalScrollBarSmallChange { get; set; }
		public int VerticalScrollBarLargeChange { get; set; }
		public int VerticalScrollBarMaximum { get; set; }
		public int VerticalScrollBarSmallChange { get; set; }

		/// <summary>Horizontal scroll position in pixels.</summary>
		public int HorizontalScrollBarValue
		{
			get { return hScroll_.Value; }
			set { hScroll_.Value = Clamp(value, hScroll_.Minimum, MaxScroll(hScroll_)); }
		}

		/// <summary>Vertical scroll position: the index of the first row shown.</summary>
		public int VerticalScrollBarValue
		{
			get { return vScroll_.Value; }
			set { vScroll_.Value = Clamp(value, vScroll_.Minimum, MaxScroll(vScroll_)); }
		}

		private static int MaxScroll(ScrollBar bar)
		{
			return Math.Max(bar.Minimum, bar.Maximum - bar.LargeChange + 1);
		}

		private static int Clamp(int value, int min, int max)
		{
			return Math.Max(min, Math.Min(max, value));
		}

		#endregion

		#region Data binding

		public string DataMember { get; set; }

		/// <summary>The object given to SetDataBinding.</summary>
		public object DataSource
		{
			get { return dataSource_; }
		}

		/// <summary>Binds the grid to a list: a DataTable (its DefaultView), a DataSet table named by dataMember, or any IList.</summary>
		public void SetDataBinding(object dataSource, string dataMember)
		{
			if (bindingList_ != null)
				bindingList_.ListChanged -= List_ListChanged;
			dataSource_ = dataSource;
			DataMember = dataMember;
			DataSet dataSet = dataSource as DataSet;
			if (dataSet != null && !string.IsNullOrEmpty(dataMember))
				list_ = dataSet.Tables[dataMember].DefaultView;
			else if (dataSource is IListSource)
				list_ = ((IListSource)dataSource).GetList();
			else
				list_ = dataSource as IList;
			bindingList_ = list_ as IBindingList;
			if (bindingList_ != null)
				bindingList_.ListChanged += List_ListChanged;

			bool hadSelection = selection_.Count > 0;
			selection_.Clear();
			collapsedGroups_.Clear();
			focusedRow_ = -1;
			anchorRow_ = -1;
			hoveredCell_ = null;
			if (vScroll_.Value != 0)
				vScroll_.Value = 0;
			RebuildRows();
			if (DataSourceChanged != null)
				DataSourceChanged(this, EventArgs.Empty);
			if (hadSelection)
				OnSelectionChanged();
		}

		private void List_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemChanged)
				Invalidate();
			else
				RebuildRows();
		}

		public void BeginUpdate()
		{
			updateCount_++;
		}

		public void EndUpdate()
		{
			if (updateCount_ > 0)
				updateCount_--;
			if (updateCount_ == 0)
			{
				if (rowsDirty_)
					RebuildRows();
				UpdateScrollBars();
				Invalidate();
			}
		}

		void ISupportInitialize.BeginInit()
		{
			BeginUpdate();
		}

		void ISupportInitialize.EndInit()
		{
			EndUpdate();
		}

		/// <summary>The data source item shown in the row at the given index; null for a group row or no row.</summary>
		public object GetDataSourceItemByRowIndex(int rowIndex)
		{
			if (rowIndex < 0 || rowIndex >= rows_.Count)
				return null;
			return rows_[rowIndex].DataSourceItem;
		}

		/// <summary>Identity of an item: a DataRowView stands for its DataRow.</summary>
		private static object KeyOf(object item)
		{
			DataRowView rowView = item as DataRowView;
			return rowView != null ? rowView.Row : item;
		}

		private int RowIndexOfItem(object item)
		{
			object key = KeyOf(item);
			if (key == null)
				return -1;
			for (int i = 0; i < rows_.Count; i++)
				if (rows_[i].DataSourceItem != null && Equals(KeyOf(rows_[i].DataSourceItem), key))
					return i;
			return -1;
		}

		/// <summary>Reads the list again, sorts and groups it, and keeps the focus on the same item.</summary>
		private void RebuildRows()
		{
			if (updateCount_ > 0)
			{
				rowsDirty_ = true;
				return;
			}
			rowsDirty_ = false;
			object focusedItem = FocusedDataSourceItem;
			string focusedGroup = focusedRow_ >= 0 && focusedRow_ < rows_.Count && rows_[focusedRow_] is GroupRow
				? ((GroupRow)rows_[focusedRow_]).Key : null;

			items_ = new List<object>();
			if (list_ != null)
				foreach (object item in list_)
					items_.Add(item);
			SortItems();
			BuildRows();

			HashSet<object> present = new HashSet<object>();
			foreach (object item in items_)
				present.Add(KeyOf(item));
			bool selectionChanged = selection_.RemoveWhere(key => !present.Contains(key)) > 0;

			focusedRow_ = -1;
			if (focusedItem != null)
				focusedRow_ = RowIndexOfItem(focusedItem);
			else if (focusedGroup != null)
				focusedRow_ = rows_.FindIndex(r => r is GroupRow && ((GroupRow)r).Key == focusedGroup);
			hoveredCell_ = null;
			UpdateScrollBars();
			Invalidate();
			if (selectionChanged)
				OnSelectionChanged();
		}

		private void SortItems()
		{
			List<SortRule> rules = new List<SortRule>();
			foreach (SortRule rule in sortRules_)
				if (rule.Column != null)
					rules.Add(rule);
			if (rules.Count == 0)
				return;
			// Stable: equal items keep the list's order.
			List<KeyValuePair<int, object>> indexed = new List<KeyValuePair<int, object>>();
			for (int i = 0; i < items_.Count; i++)
				indexed.Add(new KeyValuePair<int, object>(i, items_[i]));
			indexed.Sort(delegate(KeyValuePair<int, object> a, KeyValuePair<int, object> b)
			{
				foreach (SortRule rule in rules)
				{
					int result = CompareValues(rule.Column.GetDataValue(a.Value), rule.Column.GetDataValue(b.Value));
					if (result != 0)
						return rule.Direction == SortDirection.Ascending ? result : -result;
				}
				return a.Key.CompareTo(b.Key);
			});
			items_ = indexed.ConvertAll(pair => pair.Value);
		}

		private static int CompareValues(object a, object b)
		{
			if (a is DBNull)
				a = null;
			if (b is DBNull)
				b = null;
			if (a == null || b == null)
				return a == null ? (b == null ? 0 : -1) : 1;
			if (a is IComparable)
			{
				try
				{
					return ((IComparable)a).CompareTo(b);
				}
				catch (Exception)
				{
				}
			}
			return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
		}

		private void BuildRows()
		{
			rows_ = new List<Row>();
			int groupCount = Math.Min(sortGroupCount_, sortRules_.Count);
			if (groupCount == 0)
			{
				foreach (object item in items_)
					rows_.Add(new Row(this, item));
			}
			else
			{
				BuildGroups(0, items_.Count, 0, groupCount, string.Empty);
			}
			for (int i = 0; i < rows_.Count; i++)
				rows_[i].Index = i;
		}

		/// <summary>Adds the group rows of one level over items_[start, end), and below each open group its rows.</summary>
		private void BuildGroups(int start, int end, int level, int groupCount, string parentKey)
		{
			if (level == groupCount)
			{
				for (int i = start; i < end; i++)
					rows_.Add(new Row(this, items_[i]));
				return;
			}
			Column column = sortRules_[level].Column;
			int first = start;
			while (first < end)
			{
				object value = column.GetDataValue(items_[first]);
				int last = first + 1;
				while (last < end && CompareValues(value, column.GetDataValue(items_[last])) == 0)
					last++;
				string key = parentKey + "\u0001" + (value is DBNull || value == null ? string.Empty : value.ToString());
				if (value is DBNull)
					value = null;
				GroupRow group = new GroupRow(this, column, value, level, last - first, key);
				rows_.Add(group);
				if (!collapsedGroups_.Contains(key))
					BuildGroups(first, last, level + 1, groupCount, key);
				first = last;
			}
		}

		internal bool IsGroupExpanded(GroupRow row)
		{
			return !collapsedGroups_.Contains(row.Key);
		}

		private void ToggleGroup(GroupRow row)
		{
			if (!collapsedGroups_.Remove(row.Key))
				collapsedGroups_.Add(row.Key);
			RebuildRows();
		}

		#endregion

		#region Focus and selection

		/// <summary>The focused cell, or null.</summary>
		public Cell FocusedCell
		{
			get
			{
				if (focusedRow_ < 0 || focusedRow_ >= rows_.Count)
					return null;
				Column column = FocusedCellColumn;
				if (column == null && !(rows_[focusedRow_] is GroupRow))
					return null;
				return rows_[focusedRow_].GetCell(column);
			}
			set
			{
				if (value == null)
					SetFocus(-1, null, false);
				else
					SetFocus(value.Row.Index, value.Column, true);
			}
		}

		/// <summary>The column of the focused cell; set to move the focus to another column of the same row.</summary>
		public Column FocusedCellColumn
		{
			get
			{
				if (focusedColumn_ != null && columns_.IndexOf(focusedColumn_) >= 0 && focusedColumn_.Visible)
					return focusedColumn_;
				foreach (Column column in columns_)
					if (column.Visible)
						return column;
				return null;
			}
			set { SetFocus(focusedRow_, value, true); }
		}

		/// <summary>The data source item of the focused row (null for a group row); set to focus the row of an item (a DataRow finds its DataRowView).</summary>
		public object FocusedDataSourceItem
		{
			get { return GetDataSourceItemByRowIndex(focusedRow_); }
			set { SetFocus(RowIndexOfItem(value), focusedColumn_, true); }
		}

		public int FocusedRowIndex
		{
			get { return focusedRow_; }
		}

		/// <summary>The selected data source items in the grid's order.</summary>
		public object[] SelectedDataSourceItems
		{
			get
			{
				List<object> result = new List<object>();
				if (selection_.Count > 0)
					foreach (object item in items_)
						if (selection_.Contains(KeyOf(item)))
							result.Add(item);
				return result.ToArray();
			}
		}

		/// <summary>Makes the focused row the only selected one.</summary>
		public void ResetSelectionToFocus()
		{
			object item = FocusedDataSourceItem;
			if (item == null)
			{
				ClearSelection();
				return;
			}
			if (selection_.Count == 1 && selection_.Contains(KeyOf(item)))
				return;
			selection_.Clear();
			selection_.Add(KeyOf(item));
			anchorRow_ = focusedRow_;
			Invalidate();
			OnSelectionChanged();
		}

		public void ClearSelection()
		{
			if (selection_.Count == 0)
				return;
			selection_.Clear();
			Invalidate();
			OnSelectionChanged();
		}

		/// <summary>Selects or unselects the row of an item (a DataRowView or its DataRow).</summary>
		public void SetDataSourceItemSelection(object item, bool selected)
		{
			object key = KeyOf(item);
			bool changed = selected ? selection_.Add(key) : selection_.Remove(key);
			if (!changed)
				return;
			Invalidate();
			OnSelectionChanged();
		}

		internal bool IsRowSelected(Row row)
		{
			if (row is GroupRow)
				return row.Index == focusedRow_;
			return row.DataSourceItem != null && selection_.Contains(KeyOf(row.DataSourceItem));
		}

		internal Cell HoveredCell
		{
			get { return hoveredCell_; }
		}

		/// <summary>Moves the focus; raises FocusedCellChanged when it changes.</summary>
		internal void SetFocus(int rowIndex, Column column, bool scrollIntoView)
		{
			if (rowIndex >= rows_.Count)
				rowIndex = rows_.Count - 1;
			if (rowIndex < 0)
				rowIndex = -1;
			if (column == null)
				column = focusedColumn_;
			if (rowIndex == focusedRow_ && column == focusedColumn_)
				return;
			focusedRow_ = rowIndex;
			focusedColumn_ = column;
			if (scrollIntoView && rowIndex >= 0)
				EnsureVisible(rowIndex);
			Invalidate();
			if (FocusedCellChanged != null)
				FocusedCellChanged(this, new CellEventArgs(FocusedCell));
		}

		private void SelectRange(int from, int to)
		{
			selection_.Clear();
			for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++)
				if (i >= 0 && i < rows_.Count && rows_[i].DataSourceItem != null)
					selection_.Add(KeyOf(rows_[i].DataSourceItem));
			Invalidate();
			OnSelectionChanged();
		}

		/// <summary>Selection after the user moved the focus: Shift extends from the anchor, Ctrl toggles (click only), else the row alone.</summary>
		private void SelectAfterUserFocus(bool shift, bool toggle)
		{
			if (focusedRow_ < 0)
				return;
			object item = rows_[focusedRow_].DataSourceItem;
			if (shift && anchorRow_ >= 0)
			{
				SelectRange(anchorRow_, focusedRow_);
				return;
			}
			anchorRow_ = focusedRow_;
			if (toggle)
			{
				if (item != null)
					SetDataSourceItemSelection(item, !selection_.Contains(KeyOf(item)));
				return;
			}
			if (item == null)
				ClearSelection();
			else
				ResetSelectionToFocus();
		}

		protected virtual void OnSelectionChanged()
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		#endregion

		#region Styles and content viewers

		/// <summary>A copy of the first style of the cell's column (or the default style of its cell type), unset values taken from the grid.</summary>
		internal CellStyle GetInheritedStyleClone(Cell cell)
		{
			CellStyle style = null;
			if (!(cell is GroupRowCell) && cell.Column != null && cell.Column.CellStyles.Count > 0)
				style = cell.Column.CellStyles[0].Clone();
			else
				style = (CellStyle)Activator.CreateInstance(cell.DefaultStyleType);
			style.Inherit(this);
			return style;
		}

		private ICellContentViewer GetViewer(CellStyle style)
		{
			if (style.CustomContentViewerType == null)
				return null;
			ICellContentViewer viewer;
			if (!viewers_.TryGetValue(style.CustomContentViewerType, out viewer))
			{
				viewer = (ICellContentViewer)Activator.CreateInstance(style.CustomContentViewerType);
				viewers_[style.CustomContentViewerType] = viewer;
			}
			return viewer;
		}

		#endregion

		#region Layout

		private int GroupBoxHeight
		{
			get { return groupByBoxVisible_ ? GroupByBoxInfoTextFont.Height + 16 : 0; }
		}

		private int HeaderHeight
		{
			get { return Font.Height + 8; }
		}

		private int DataTop
		{
			get { return GroupBoxHeight + HeaderHeight; }
		}

		private int DefaultRowHeight
		{
			get { return Font.Height + 6; }
		}

		private int DataWidth
		{
			get { return ClientSize.Width - (vScroll_.Visible ? vScroll_.Width : 0); }
		}

		private int DataBottom
		{
			get { return ClientSize.Height - (hScroll_.Visible ? hScroll_.Height : 0); }
		}

		private struct ColumnPlace
		{
			public Column Column;
			public int X;
			public int Width;
		}

		/// <summary>The visible columns with their left edge and width on screen.</summary>
		private List<ColumnPlace> LayoutColumns()
		{
			List<Column> visible = new List<Column>();
			foreach (Column column in columns_)
				if (column.Visible)
					visible.Add(column);
			List<ColumnPlace> places = new List<ColumnPlace>();
			if (autoSizeMode_ != ColumnAutoSizeMode.None)
			{
				// The visible columns share the width by FillWeight; each keeps at least its minimum width.
				float weights = 0;
				foreach (Column column in visible)
					weights += Math.Max(column.FillWeight, 0.01f);
				int available = DataWidth;
				int x = 0;
				for (int i = 0; i < visible.Count; i++)
				{
					int width = i == visible.Count - 1
						? available - x
						: (int)(available * Math.Max(visible[i].FillWeight, 0.01f) / weights);
					width = Math.Max(width, visible[i].MinimumWidth);
					places.Add(new ColumnPlace { Column = visible[i], X = x, Width = width });
					x += width;
				}
			}
			else
			{
				int x = -(hScroll_.Visible ? hScroll_.Value : 0);
				foreach (Column column in visible)
				{
					places.Add(new ColumnPlace { Column = column, X = x, Width = column.Width });
					x += column.Width;
				}
			}
			return places;
		}

		private int TotalColumnsWidth()
		{
			int width = 0;
			foreach (Column column in columns_)
				if (column.Visible)
					width += column.Width;
			return width;
		}

		/// <summary>Height of a row: the default, the styles' minimal heights and what the content viewers measure.</summary>
		private int RowHeight(Row row, Graphics g)
		{
			if (row.Height >= 0)
				return row.Height;
			int height = DefaultRowHeight;
			if (!(row is GroupRow))
			{
				foreach (ColumnPlace place in LayoutColumns())
				{
					Cell cell = row.GetCell(place.Column);
					CellStyle style = GetInheritedStyleClone(cell);
					height = Math.Max(height, style.MinimalHeight);
					ICellContentViewer viewer = GetViewer(style);
					if (viewer != null)
					{
						cell.ContentRectangle = ContentRect(new Rectangle(0, 0, place.Width, DefaultRowHeight));
						try
						{
							height = Math.Max(height, viewer.Measure(cell, g).Height + 2);
						}
						catch (Exception ex)
						{
							Trace.WriteLine(ex.Message, "BoundGridControl.Measure");
						}
					}
				}
				height = Math.Min(height, Math.Max(DefaultRowHeight, ClientSize.Height - DataTop - SystemInformation.HorizontalScrollBarHeight));
			}
			row.Height = height;
			return height;
		}

		private void ResetRowHeights()
		{
			foreach (Row row in rows_)
				row.Height = -1;
		}

		private static Rectangle ContentRect(Rectangle cellRect)
		{
			return new Rectangle(cellRect.X + 2, cellRect.Y + 1, Math.Max(0, cellRect.Width - 4), Math.Max(0, cellRect.Height - 2));
		}

		/// <summary>How many rows, counted back from the last one, fit in the given height.</summary>
		private int RowsFittingFromEnd(int height, Graphics g)
		{
			int count = 0;
			int used = 0;
			for (int i = rows_.Count - 1; i >= 0; i--)
			{
				used += RowHeight(rows_[i], g);
				if (used > height)
					break;
				count++;
			}
			return count;
		}

		private void UpdateScrollBars()
		{
			if (updateCount_ > 0 || !IsHandleCreated)
				return;
			using (Graphics g = CreateGraphics())
			{
				int vw = SystemInformation.VerticalScrollBarWidth;
				int hh = SystemInformation.HorizontalScrollBarHeight;
				int height = ClientSize.Height - DataTop;
				int totalWidth = TotalColumnsWidth();
				bool needV = false;
				bool needH = false;
				int fit = rows_.Count;
				for (int pass = 0; pass < 2; pass++)
				{
					fit = RowsFittingFromEnd(height - (needH ? hh : 0), g);
					needV = fit < rows_.Count;
					needH = autoSizeMode_ == ColumnAutoSizeMode.None && totalWidth > ClientSize.Width - (needV ? vw : 0);
				}

				vScroll_.Bounds = new Rectangle(ClientSize.Width - vw, 0, vw, Math.Max(0, ClientSize.Height - (needH ? hh : 0)));
				vScroll_.Minimum = 0;
				vScroll_.Maximum = Math.Max(0, rows_.Count - 1);
				vScroll_.LargeChange = Math.Max(1, fit);
				vScroll_.SmallChange = 1;
				vScroll_.Value = Clamp(vScroll_.Value, 0, needV ? MaxScroll(vScroll_) : 0);
				vScroll_.Visible = needV;

				int width = Math.Max(1, ClientSize.Width - (needV ? vw : 0));
				hScroll_.Bounds = new Rectangle(0, ClientSize.Height - hh, width, hh);
				hScroll_.Minimum = 0;
				hScroll_.Maximum = Math.Max(0, totalWidth - 1);
				hScroll_.LargeChange = width;
				hScroll_.SmallChange = 16;
				hScroll_.Value = Clamp(hScroll_.Value, 0, needH ? MaxScroll(hScroll_) : 0);
				hScroll_.Visible = needH;
			}
		}

		/// <summary>Scrolls so that the row is shown.</summary>
		private void EnsureVisible(int rowIndex)
		{
			if (!vScroll_.Visible)
				return;
			if (rowIndex < vScroll_.Value)
			{
				vScroll_.Value = rowIndex;
				return;
			}
			using (Graphics g = CreateGraphics())
			{
				int available = DataBottom - DataTop;
				int used = 0;
				int first = rowIndex;
				// Walk back from the row while the rows still fit.
				while (first >= 0)
				{
					used += RowHeight(rows_[first], g);
					if (used > available)
						break;
					first--;
				}
				first = Math.Min(rowIndex, first + 1);
				if (first > vScroll_.Value)
					vScroll_.Value = Clamp(first, 0, MaxScroll(vScroll_));
			}
		}

		private void ColumnsChanged()
		{
			if (focusedColumn_ != null && columns_.IndexOf(focusedColumn_) < 0)
				focusedColumn_ = null;
			hoveredCell_ = null;
			ResetRowHeights();
			UpdateScrollBars();
			Invalidate();
		}

		internal void OnColumnWidthChanged(Column column)
		{
			ResetRowHeights();
			UpdateScrollBars();
			Invalidate();
			if (ColumnWidthChanged != null)
				ColumnWidthChanged(this, new ColumnEventArgs(column));
		}

		internal void OnColumnVisibleChanged(Column column)
		{
			ColumnsChanged();
			if (ColumnVisibleChanged != null)
				ColumnVisibleChanged(this, new ColumnEventArgs(column));
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBars();
			Invalidate();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			ResetRowHeights();
			UpdateScrollBars();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			UpdateScrollBars();
		}

		#endregion

		#region Hit testing

		/// <summary>What is under a point: the Cell there, or null for headers, the group-by box and empty space.</summary>
		public object GetRenderableFromPoint(Point point)
		{
			int rowIndex;
			Column column;
			if (!HitCell(point, out rowIndex, out column))
				return null;
			return rows_[rowIndex].GetCell(column);
		}

		private bool HitCell(Point point, out int rowIndex, out Column column)
		{
			rowIndex = -1;
			column = null;
			if (point.Y < DataTop || point.Y >= DataBottom || point.X >= DataWidth)
				return false;
			using (Graphics g = CreateGraphics())
			{
				int y = DataTop;
				for (int i = vScroll_.Visible ? vScroll_.Value : 0; i < rows_.Count && y < DataBottom; i++)
				{
					int height = RowHeight(rows_[i], g);
					if (point.Y < y + height)
					{
						rowIndex = i;
						break;
					}
					y += height;
				}
			}
			if (rowIndex < 0)
				return false;
			if (rows_[rowIndex] is GroupRow)
			{
				column = ((GroupRow)rows_[rowIndex]).Column;
				return true;
			}
			foreach (ColumnPlace place in LayoutColumns())
				if (point.X >= place.X && point.X < place.X + place.Width)
				{
					column = place.Column;
					return true;
				}
			return false;
		}

		private Column HeaderAt(Point point, out bool onRightEdge)
		{
			onRightEdge = false;
			if (point.Y < GroupBoxHeight || point.Y >= DataTop)
				return null;
			foreach (ColumnPlace place in LayoutColumns())
			{
				if (point.X >= place.X + place.Width - ResizeMargin && point.X <= place.X + place.Width + ResizeMargin)
				{
					onRightEdge = true;
					return place.Column;
				}
				if (point.X >= place.X && point.X < place.X + place.Width)
					return place.Column;
			}
			return null;
		}

		/// <summary>The places of the grouped columns' labels in the group-by box.</summary>
		private List<KeyValuePair<Rectangle, SortRule>> GroupLabels(Graphics g)
		{
			List<KeyValuePair<Rectangle, SortRule>> labels = new List<KeyValuePair<Rectangle, SortRule>>();
			int x = 6;
			int count = Math.Min(sortGroupCount_, sortRules_.Count);
			for (int i = 0; i < count; i++)
			{
				SortRule rule = sortRules_[i];
				int width = (int)g.MeasureString(rule.Column.HeaderText ?? string.Empty, Font).Width + 16;
				labels.Add(new KeyValuePair<Rectangle, SortRule>(new Rectangle(x, 6 + i * 2, width, GroupBoxHeight - 12), rule));
				x += width + 8;
			}
			return labels;
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			List<ColumnPlace> places = LayoutColumns();
			if (groupByBoxVisible_)
				PaintGroupBox(g);
			PaintHeaders(g, places);

			Rectangle dataArea = new Rectangle(0, DataTop, DataWidth, Math.Max(0, DataBottom - DataTop));
			g.SetClip(dataArea);
			int y = DataTop;
			for (int i = vScroll_.Visible ? vScroll_.Value : 0; i < rows_.Count && y < DataBottom; i++)
			{
				int height = RowHeight(rows_[i], g);
				Rectangle rowRect = new Rectangle(0, y, DataWidth, height);
				if (rowRect.IntersectsWith(e.ClipRectangle))
				{
					if (rows_[i] is GroupRow)
						PaintGroupRow(g, (GroupRow)rows_[i], rowRect);
					else
						PaintRow(g, rows_[i], places, rowRect, dataArea);
				}
				y += height;
			}
			g.ResetClip();
			base.OnPaint(e);
		}

		private void PaintGroupBox(Graphics g)
		{
			Rectangle box = new Rectangle(0, 0, ClientSize.Width, GroupBoxHeight);
			g.FillRectangle(SystemBrushes.ControlDark, box);
			List<KeyValuePair<Rectangle, SortRule>> labels = GroupLabels(g);
			if (labels.Count == 0)
			{
				TextRenderer.DrawText(g, "Drag a column header here to group by that column", GroupByBoxInfoTextFont,
					box, SystemColors.ControlLightLight, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
				return;
			}
			foreach (KeyValuePair<Rectangle, SortRule> label in labels)
			{
				g.FillRectangle(SystemBrushes.Control, label.Key);
				ControlPaint.DrawBorder3D(g, label.Key, Border3DStyle.RaisedInner);
				TextRenderer.DrawText(g, label.Value.Column.HeaderText, Font, label.Key, SystemColors.ControlText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
			}
		}

		private void PaintHeaders(Graphics g, List<ColumnPlace> places)
		{
			Rectangle strip = new Rectangle(0, GroupBoxHeight, DataWidth, HeaderHeight);
			g.FillRectangle(SystemBrushes.Control, strip);
			g.SetClip(strip);
			foreach (ColumnPlace place in places)
			{
				Rectangle rect = new Rectangle(place.X, GroupBoxHeight, place.Width, HeaderHeight);
				ControlPaint.DrawBorder3D(g, rect, Border3DStyle.RaisedInner);
				SortRule rule = sortRules_.Find(place.Column);
				Rectangle textRect = new Rectangle(rect.X + 3, rect.Y, Math.Max(0, rect.Width - (rule != null ? 16 : 6)), rect.Height);
				TextRenderer.DrawText(g, place.Column.HeaderText ?? string.Empty, Font, textRect, SystemColors.ControlText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
				if (rule != null && rect.Width > 16)
				{
					int cx = rect.Right - 9;
					int cy = rect.Y + rect.Height / 2;
					Point[] triangle = rule.Direction == SortDirection.Ascending
						? new[] { new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2) }
						: new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) };
					g.FillPolygon(SystemBrushes.ControlDark, triangle);
				}
			}
			g.ResetClip();
		}

		private void PaintGroupRow(Graphics g, GroupRow row, Rectangle rowRect)
		{
			int indent = row.Level * GroupIndent;
			Cell cell = row.GetCell(null);
			bool focused = row.Index == focusedRow_;
			g.FillRectangle(focused && Focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight, rowRect);
			cell.ContentRectangle = ContentRect(new Rectangle(indent, rowRect.Y, Math.Max(0, rowRect.Width - indent), rowRect.Height));
			CellStyle style = GetInheritedStyleClone(cell);
			cell.PaintContent(g, style);
			g.DrawLine(SystemPens.ControlDark, rowRect.Left, rowRect.Bottom - 1, rowRect.Right, rowRect.Bottom - 1);
			if (focused && ShowFocusRectangle && Focused)
				ControlPaint.DrawFocusRectangle(g, rowRect);
		}

		private void PaintRow(Graphics g, Row row, List<ColumnPlace> places, Rectangle rowRect, Rectangle dataArea)
		{
			bool selected = IsRowSelected(row);
			bool showSelection = selected && (Focused || ShowSelectionAlways);
			Column focusedColumn = FocusedCellColumn;
			foreach (ColumnPlace place in places)
			{
				Rectangle rect = new Rectangle(place.X, rowRect.Y, place.Width, rowRect.Height);
				if (rect.Right < 0 || rect.Left > dataArea.Right)
					continue;
				Cell cell = row.GetCell(place.Column);
				CellStyle style = GetInheritedStyleClone(cell);
				if (ModifyCellStyle != null)
					ModifyCellStyle(this, new ModifyCellStyleEventArgs(cell, style));

				g.SetClip(Rectangle.Intersect(rect, dataArea));
				if (cell is RowHeaderCell)
				{
					g.FillRectangle(SystemBrushes.Control, rect);
					ControlPaint.DrawBorder3D(g, rect, Border3DStyle.RaisedInner);
				}
				else
				{
					Color back = style.BackgroundColor;
					if (showSelection)
						back = Focused ? SystemColors.Highlight : SystemColors.Control;
					using (SolidBrush brush = new SolidBrush(back))
						g.FillRectangle(brush, rect);
				}
				cell.ContentRectangle = ContentRect(rect);
				ICellContentViewer viewer = GetViewer(style);
				try
				{
					if (viewer != null)
						viewer.Paint(cell, g);
					else
						cell.PaintContent(g, style);
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message, "BoundGridControl.Paint");
				}
				g.DrawLine(SystemPens.ControlLight, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
				g.DrawLine(SystemPens.ControlLight, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
				if (ShowFocusRectangle && Focused && row.Index == focusedRow_ && !FullRowFocus && place.Column == focusedColumn)
					ControlPaint.DrawFocusRectangle(g, rect);
			}
			g.SetClip(dataArea);
			if (ShowFocusRectangle && Focused && row.Index == focusedRow_ && FullRowFocus)
				ControlPaint.DrawFocusRectangle(g, rowRect);
		}

		#endregion

		#region Mouse and keyboard

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (!Focused)
					Focus();
				MouseDownLeft(e.Location);
			}
			// The real grid's column header strip is a control of its own: a right press there
			// raises no MouseDown of the grid.
			else if (e.Button == MouseButtons.Right && e.Y >= GroupBoxHeight && e.Y < DataTop)
				return;
			base.OnMouseDown(e);
		}

		private void MouseDownLeft(Point point)
		{
			if (groupByBoxVisible_ && point.Y < GroupBoxHeight)
			{
				using (Graphics g = CreateGraphics())
					foreach (KeyValuePair<Rectangle, SortRule> label in GroupLabels(g))
						if (label.Key.Contains(point))
						{
							// A click on a grouped column's label ends the grouping by it.
							sortGroupCount_--;
							sortRules_.Remove(label.Value);
							OnSortRuleChanged();
							return;
						}
				return;
			}
			bool onEdge;
			Column header = HeaderAt(point, out onEdge);
			if (header != null)
			{
				if (onEdge && header.AllowResizing && autoSizeMode_ == ColumnAutoSizeMode.None)
				{
					resizeColumn_ = header;
					resizeStartX_ = point.X;
					resizeStartWidth_ = header.Width;
				}
				else
				{
					pressedHeader_ = header;
					pressPoint_ = point;
					headerDragging_ = false;
				}
				return;
			}

			int rowIndex;
			Column column;
			if (!HitCell(point, out rowIndex, out column))
				return;
			Row row = rows_[rowIndex];
			GroupRow group = row as GroupRow;
			if (group != null && point.X < group.Level * GroupIndent + 16)
			{
				ToggleGroup(group);
				return;
			}
			Keys modifiers = ModifierKeys;
			SetFocus(rowIndex, column, true);
			SelectAfterUserFocus((modifiers & Keys.Shift) != 0, (modifiers & Keys.Control) != 0);

			Cell cell = row.GetCell(column);
			if (cell is CheckBoxCell && GetInheritedStyleClone(cell).AllowEdit)
				ToggleCheck((CheckBoxCell)cell);
		}

		/// <summary>The user changed a check box: ModifyCellDisplayValue sees the old value, then the new one is written to the item.</summary>
		private void ToggleCheck(CheckBoxCell cell)
		{
			bool value = !cell.IsChecked;
			if (ModifyCellDisplayValue != null)
				ModifyCellDisplayValue(this, new CellDataEventArgs(cell));
			cell.Column.SetDataValue(cell.Row.DataSourceItem, value);
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (resizeColumn_ != null)
			{
				resizeColumn_.Width = Math.Max(resizeColumn_.MinimumWidth, resizeStartWidth_ + e.X - resizeStartX_);
			}
			else if (pressedHeader_ != null)
			{
				if (groupByBoxVisible_ && (Math.Abs(e.X - pressPoint_.X) > 4 || Math.Abs(e.Y - pressPoint_.Y) > 4))
					headerDragging_ = true;
			}
			else
			{
				bool onEdge;
				Column header = HeaderAt(e.Location, out onEdge);
				Cursor = header != null && onEdge && header.AllowResizing && autoSizeMode_ == ColumnAutoSizeMode.None
					? Cursors.VSplit : Cursors.Default;
				Cell hovered = GetRenderableFromPoint(e.Location) as Cell;
				if (hovered != hoveredCell_)
				{
					hoveredCell_ = hovered;
					Invalidate();
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (pressedHeader_ != null)
			{
				Column header = pressedHeader_;
				pressedHeader_ = null;
				if (headerDragging_)
				{
					headerDragging_ = false;
					if (e.Y >= 0 && e.Y < GroupBoxHeight)
						GroupBy(header);
				}
				else if (e.Button == MouseButtons.Left)
				{
					SortBy(header, (ModifierKeys & Keys.Shift) != 0);
				}
			}
			resizeColumn_ = null;
			base.OnMouseUp(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (hoveredCell_ != null)
			{
				hoveredCell_ = null;
				Invalidate();
			}
			base.OnMouseLeave(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			if (focusedRow_ >= 0 && focusedRow_ < rows_.Count && rows_[focusedRow_] is GroupRow)
				ToggleGroup((GroupRow)rows_[focusedRow_]);
			base.OnDoubleClick(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (vScroll_.Visible)
				VerticalScrollBarValue = vScroll_.Value - e.Delta / 120 * SystemInformation.MouseWheelScrollLines;
			base.OnMouseWheel(e);
		}

		/// <summary>A header click sorts by the column (again: the other way); with Shift the column is added to the sorting.</summary>
		private void SortBy(Column column, bool add)
		{
			if (!AllowColumnSorting || !column.AllowSorting)
				return;
			SortRule rule = sortRules_.Find(column);
			BeginUpdate();
			if (!add)
			{
				// Grouping rules stay; the other rules give way to this column.
				for (int i = sortRules_.Count - 1; i >= Math.Min(sortGroupCount_, sortRules_.Count); i--)
					if (sortRules_[i] != rule)
						sortRules_.RemoveAt(i);
			}
			if (rule != null)
				rule.Direction = rule.Direction == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
			else
				sortRules_.Add(rule = new SortRule(column, SortDirection.Ascending));
			rowsDirty_ = true;
			EndUpdate();
			OnSortRuleChanged();
		}

		/// <summary>A header dropped on the group-by box groups the rows by that column, after the groups already there.</summary>
		private void GroupBy(Column column)
		{
			SortRule rule = sortRules_.Find(column);
			int groups = Math.Min(sortGroupCount_, sortRules_.Count);
			if (rule != null && sortRules_.IndexOf(rule) < groups)
				return;
			BeginUpdate();
			if (rule != null)
				sortRules_.Remove(rule);
			else
				rule = new SortRule(column, SortDirection.Ascending);
			sortRules_.Insert(groups, rule);
			sortGroupCount_ = groups + 1;
			rowsDirty_ = true;
			EndUpdate();
			OnSortRuleChanged();
		}

		private void OnSortRuleChanged()
		{
			if (SortRuleChanged != null)
				SortRuleChanged(this, new SortRuleEventArgs());
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Home:
				case Keys.End:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled || rows_.Count == 0)
				return;
			int row = focusedRow_;
			int page = Math.Max(1, vScroll_.LargeChange - 1);
			switch (e.KeyCode)
			{
				case Keys.Up: row = Math.Max(0, row - 1); break;
				case Keys.Down: row = Math.Min(rows_.Count - 1, row + 1); break;
				case Keys.PageUp: row = Math.Max(0, row - page); break;
				case Keys.PageDown: row = Math.Min(rows_.Count - 1, row + page); break;
				case Keys.Home: row = 0; break;
				case Keys.End: row = rows_.Count - 1; break;
				case Keys.Left:
				case Keys.Right:
					MoveFocusSideways(e.KeyCode == Keys.Right);
					e.Handled = true;
					return;
				case Keys.Space:
					Cell cell = FocusedCell;
					if (cell is CheckBoxCell && GetInheritedStyleClone(cell).AllowEdit)
						ToggleCheck((CheckBoxCell)cell);
					e.Handled = true;
					return;
				case Keys.A:
					if (e.Control)
					{
						selection_.Clear();
						foreach (object item in items_)
							selection_.Add(KeyOf(item));
						Invalidate();
						OnSelectionChanged();
						e.Handled = true;
					}
					return;
				default:
					return;
			}
			if (row < 0)
				row = 0;
			SetFocus(row, focusedColumn_, true);
			if (!e.Control)
				SelectAfterUserFocus(e.Shift, false);
			e.Handled = true;
		}

		private void MoveFocusSideways(bool right)
		{
			if (focusedRow_ >= 0 && rows_[focusedRow_] is GroupRow)
			{
				GroupRow group = (GroupRow)rows_[focusedRow_];
				if (IsGroupExpanded(group) != right)
					ToggleGroup(group);
				return;
			}
			List<ColumnPlace> places = LayoutColumns();
			int index = places.FindIndex(p => p.Column == FocusedCellColumn);
			index = Math.Max(0, Math.Min(places.Count - 1, index + (right ? 1 : -1)));
			if (index < places.Count)
				SetFocus(Math.Max(0, focusedRow_), places[index].Column, true);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		#endregion
	}
}

// Stand-in for GlacialComponents.Controls.GlacialTreeList.GlacialTreeList, the commercial tree-list
// control (not served). A self-painted WinForms tree with columns: expandable nodes, check boxes in a
// column (two or three states), images from an ImageList, a focused node and a (multi) selection,
// alternating row colours, column resizing, header clicks that sort, and the After* events the program
// handles. Register only keeps the code it is given. Only the members the program uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using GlacialComponents.Controls.GTLCommon;

namespace GlacialComponents.Controls.GlacialTreeList
{
	public class GlacialTreeList : Control
	{
		internal const int TextPadding = 3;
		private const int Indent = 16;
		private const int GlyphSize = 16;
		private const int ResizeMargin = 4;

		private readonly GTLColumnCollection columns_;
		private readonly GTLTreeNodeCollection nodes_;
		private readonly VScrollBar vScroll_ = new VScrollBar();
		private readonly HScrollBar hScroll_ = new HScrollBar();

		private List<GTLTreeNode> visible_;
		private int changeCount_;
		private GTLTreeNode focused_;
		private GTLTreeNode anchor_;
		private GTLTreeNode hot_;
		private int itemHeight_ = 18;

		private GTLColumn resizeColumn_;
		private int resizeStartX_;
		private int resizeStartWidth_;
		private GTLColumn pressedColumn_;

		public GlacialTreeList()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			columns_ = new GTLColumnCollection(this);
			nodes_ = new GTLTreeNodeCollection(this, null);
			ImageIndex = -1;
			AlternateBackground = Color.WhiteSmoke;
			HorizontalGridLineSize = 1;
			VerticalGridLineSize = 1;
			GridLineStyle = DashStyle.Solid;
			HotTrackingColor = SystemColors.HotTrack;
			SelectionColor = SystemColors.Highlight;
			SelectedTextColor = SystemColors.HighlightText;
			UnfocusedSelectionColor = SystemColors.Control;
			UnfocusedSelectionTextColor = SystemColors.ControlText;
			vScroll_.Visible = false;
			hScroll_.Visible = false;
			vScroll_.ValueChanged += delegate { Invalidate(); };
			hScroll_.ValueChanged += delegate { Invalidate(); };
			Controls.Add(vScroll_);
			Controls.Add(hScroll_);
		}

		#region Events

		public event GTLCheckChangeEventHandler AfterCheck;
		public event GTSelectionChangedEventHandler AfterSelect;
		public event GTLEventHandler AfterExpand;
		public event GTLEventHandler AfterCollapse;
		public event GTLEventHandler ColumnClicked;

		#endregion

		#region Properties

		/// <summary>Keeps the registration code; the stand-in checks nothing.</summary>
		public void Register(string registrationCode)
		{
			RegistrationCode = registrationCode;
		}

		internal string RegistrationCode { get; private set; }

		public GTLColumnCollection Columns
		{
			get { return columns_; }
		}

		/// <summary>The top-level nodes.</summary>
		public GTLTreeNodeCollection Nodes
		{
			get { return nodes_; }
		}

		public ImageList ImageList { get; set; }

		/// <summary>Image index for nodes whose own ImageIndex is -1.</summary>
		public int ImageIndex { get; set; }

		public ImageList CheckBoxImageList { get; set; }
		public ImageList PlusMinusImageList { get; set; }

		public bool AlternatingColors { get; set; }
		public Color AlternateBackground { get; set; }
		public int HorizontalGridLineSize { get; set; }
		public int VerticalGridLineSize { get; set; }
		public DashStyle GridLineStyle { get; set; }
		public bool HotNodeTracking { get; set; }
		public Color HotTrackingColor { get; set; }
		public Color SelectionColor { get; set; }
		public Color SelectedTextColor { get; set; }
		public Color UnfocusedSelectionColor { get; set; }
		public Color UnfocusedSelectionTextColor { get; set; }
		public GTLShadedColumnModes ShadedColumnMode { get; set; }
		public bool FastFind { get; set; }
		public bool OptimizeForHighNodeCount { get; set; }
		public bool MultiSelect { get; set; }
		public bool DoubleClickTogglesExpandState { get; set; }

		/// <summary>Keep the last column filling the width left by the others (see DoSnapLastColumn).</summary>
		public bool SnapLastColumn { get; set; }

		public int ItemHeight
		{
			get { return itemHeight_; }
			set
			{
				itemHeight_ = Math.Max(1, value);
				UpdateScrollBars();
				Invalidate();
			}
		}

		#endregion

		#region Nodes, focus, selection

		/// <summary>
		/// The focused node. Setting it selects only that node, opens its parents and shows it; a change
		/// raises AfterSelect.
		/// </summary>
		public GTLTreeNode FocusedNode
		{
			get { return focused_; }
			set
			{
				UnselectAll();
				if (value != null)
				{
					for (GTLTreeNode parent = value.ParentNode; parent != null; parent = parent.ParentNode)
						parent.Expand();
					value.SetSelected(true);
				}
				SetFocused(value);
			}
		}

		/// <summary>The selected nodes in tree order (a copy).</summary>
		public List<GTLTreeNode> SelectedNodes
		{
			get
			{
				List<GTLTreeNode> result = new List<GTLTreeNode>();
				CollectSelected(nodes_, result);
				return result;
			}
		}

		private static void CollectSelected(GTLTreeNodeCollection nodes, List<GTLTreeNode> result)
		{
			foreach (GTLTreeNode node in nodes)
			{
				if (node.Selected)
					result.Add(node);
				CollectSelected(node.Nodes, result);
			}
		}

		internal void UnselectAll()
		{
			foreach (GTLTreeNode node in SelectedNodes)
				node.SetSelected(false);
			Invalidate();
		}

		private void SetFocused(GTLTreeNode node)
		{
			if (node != null)
				EnsureVisible(node);
			Invalidate();
			if (focused_ == node)
				return;
			focused_ = node;
			if (AfterSelect != null)
				AfterSelect(this, new GTSelectionChangedEventArgs(node));
		}

		/// <summary>Stops repainting while many nodes are added.</summary>
		public void BeginNodeListChange()
		{
			changeCount_++;
		}

		public void EndNodeListChange()
		{
			if (changeCount_ > 0)
				changeCount_--;
			if (changeCount_ == 0)
				OnNodesChanged();
		}

		public void ExpandAll()
		{
			BeginNodeListChange();
			ExpandAll(nodes_);
			EndNodeListChange();
		}

		private static void ExpandAll(GTLTreeNodeCollection nodes)
		{
			// The expand handler may replace the children, so they are walked after it ran.
			for (int i = 0; i < nodes.Count; i++)
			{
				GTLTreeNode node = nodes[i];
				if (node.Nodes.Count > 0)
				{
					node.Expand();
					ExpandAll(node.Nodes);
				}
			}
		}

		public void CollapseAll()
		{
			BeginNodeListChange();
			CollapseAll(nodes_);
			EndNodeListChange();
		}

		private static void CollapseAll(GTLTreeNodeCollection nodes)
		{
			foreach (GTLTreeNode node in nodes)
			{
				CollapseAll(node.Nodes);
				node.Collapse();
			}
		}

		/// <summary>The node on the row at a point of the control, or null.</summary>
		public GTLTreeNode GetNodeAt(int x, int y)
		{
			if (y < HeaderHeight || y >= DataBottom || x >= DataWidth)
				return null;
			int index = FirstRow + (y - HeaderHeight) / itemHeight_;
			List<GTLTreeNode> visible = VisibleNodes;
			return index < visible.Count ? visible[index] : null;
		}

		/// <summary>Widens the last column to fill the width the other columns leave.</summary>
		public void DoSnapLastColumn()
		{
			if (columns_.Count == 0)
				return;
			UpdateScrollBars();
			int others = 0;
			for (int i = 0; i < columns_.Count - 1; i++)
				others += columns_[i].Width;
			int width = DataWidth - others;
			if (width > 0)
				columns_[columns_.Count - 1].Width = width;
		}

		internal void OnNodesChanged()
		{
			visible_ = null;
			if (changeCount_ > 0)
				return;
			UpdateScrollBars();
			Invalidate();
		}

		internal void OnNodeRemoved(GTLTreeNode node)
		{
			for (GTLTreeNode n = focused_; n != null; n = n.ParentNode)
				if (n == node)
				{
					focused_ = null;
					break;
				}
			if (anchor_ == node)
				anchor_ = null;
			if (hot_ == node)
				hot_ = null;
		}

		internal void OnNodeExpandedChanged(GTLTreeNode node)
		{
			visible_ = null;
			if (node.IsExpanded)
			{
				if (AfterExpand != null)
					AfterExpand(this, new GTLEventArgs(node));
			}
			else
			{
				// Focus inside a closed branch moves up to the branch.
				for (GTLTreeNode n = focused_ != null ? focused_.ParentNode : null; n != null; n = n.ParentNode)
					if (n == node)
					{
						focused_ = node;
						break;
					}
				if (AfterCollapse != null)
					AfterCollapse(this, new GTLEventArgs(node));
			}
			OnNodesChanged();
		}

		internal void OnNodeChecked(GTLTreeNode node)
		{
			Invalidate();
			if (AfterCheck != null)
				AfterCheck(this, new GTLCheckChangeEventArgs(node));
		}

		/// <summary>The nodes shown as rows: the top level and the children of expanded nodes, in order.</summary>
		private List<GTLTreeNode> VisibleNodes
		{
			get
			{
				if (visible_ == null)
				{
					visible_ = new List<GTLTreeNode>();
					AddVisible(nodes_, visible_);
				}
				return visible_;
			}
		}

		private static void AddVisible(GTLTreeNodeCollection nodes, List<GTLTreeNode> result)
		{
			foreach (GTLTreeNode node in nodes)
			{
				result.Add(node);
				if (node.IsExpanded)
					AddVisible(node.Nodes, result);
			}
		}

		#endregion

		#region Layout

		private int HeaderHeight
		{
			get { return Font.Height + 8; }
		}

		private int DataWidth
		{
			get { return ClientSize.Width - (vScroll_.Visible ? vScroll_.Width : 0); }
		}

		private int DataBottom
		{
			get { return ClientSize.Height - (hScroll_.Visible ? hScroll_.Height : 0); }
		}

		private int FirstRow
		{
			get { return vScroll_.Visible ? vScroll_.Value : 0; }
		}

		private int ScrollX
		{
			get { return hScroll_.Visible ? hScroll_.Value : 0; }
		}

		private int TotalColumnsWidth()
		{
			int width = 0;
			foreach (GTLColumn column in columns_)
				width += column.Width;
			return width;
		}

		internal void OnColumnWidthChanged()
		{
			UpdateScrollBars();
			Invalidate();
		}

		/// <summary>Font of a sub-item: its own, else its column's, else the tree's.</summary>
		internal Font FontOf(GTLSubItem item, int column)
		{
			if (item.Font != null)
				return item.Font;
			if (column >= 0 && column < columns_.Count && columns_[column].Font != null)
				return columns_[column].Font;
			return Font;
		}

		/// <summary>Pixels before a node's text in the first column: indent, expand glyph, check box and image.</summary>
		internal int TextOffset(GTLTreeNode node)
		{
			int offset = node.Level * Indent + GlyphSize;
			if (columns_.Count > 0 && columns_[0].CheckBoxes)
				offset += GlyphSize;
			if (ImageList != null && ImageIndexOf(node) >= 0)
				offset += ImageList.ImageSize.Width + 2;
			return offset;
		}

		private int ImageIndexOf(GTLTreeNode node)
		{
			int index = node.ImageIndex >= 0 ? node.ImageIndex : ImageIndex;
			if ((node.Selected || node == focused_) && node.SelectedImageIndex >= 0)
				index = node.SelectedImageIndex;
			return index;
		}

		private void UpdateScrollBars()
		{
			if (!IsHandleCreated || changeCount_ > 0)
				return;
			int vw = SystemInformation.VerticalScrollBarWidth;
			int hh = SystemInformation.HorizontalScrollBarHeight;
			int count = VisibleNodes.Count;
			int totalWidth = TotalColumnsWidth();
			bool needV = false;
			bool needH = false;
			int fit = 0;
			for (int pass = 0; pass < 2; pass++)
			{
				fit = Math.Max(1, (ClientSize.Height - HeaderHeight - (needH ? hh : 0)) / itemHeight_);
				needV = count > fit;
				needH = totalWidth > ClientSize.Width - (needV ? vw : 0);
			}
			vScroll_.Bounds = new Rectangle(ClientSize.Width - vw, 0, vw, Math.Max(0, ClientSize.Height - (needH ? hh : 0)));
			vScroll_.Minimum = 0;
			vScroll_.Maximum = Math.Max(0, count - 1);
			vScroll_.LargeChange = fit;
			vScroll_.SmallChange = 1;
			vScroll_.Value = Math.Max(0, Math.Min(vScroll_.Value, needV ? count - fit : 0));
			vScroll_.Visible = needV;

			int width = Math.Max(1, ClientSize.Width - (needV ? vw : 0));
			hScroll_.Bounds = new Rectangle(0, ClientSize.Height - hh, width, hh);
			hScroll_.Minimum = 0;
			hScroll_.Maximum = Math.Max(0, totalWidth - 1);
			hScroll_.LargeChange = width;
			hScroll_.SmallChange = 16;
			hScroll_.Value = Math.Max(0, Math.Min(hScroll_.Value, needH ? totalWidth - width : 0));
			hScroll_.Visible = needH;
		}

		private void EnsureVisible(GTLTreeNode node)
		{
			if (!vScroll_.Visible)
				return;
			int index = VisibleNodes.IndexOf(node);
			if (index < 0)
				return;
			int fit = vScroll_.LargeChange;
			if (index < vScroll_.Value)
				vScroll_.Value = index;
			else if (index >= vScroll_.Value + fit)
				vScroll_.Value = Math.Min(index - fit + 1, Math.Max(0, vScroll_.Maximum - fit + 1));
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (SnapLastColumn)
				DoSnapLastColumn();
			UpdateScrollBars();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			UpdateScrollBars();
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			PaintHeader(g);
			Rectangle dataArea = new Rectangle(0, HeaderHeight, DataWidth, Math.Max(0, DataBottom - HeaderHeight));
			g.SetClip(dataArea);
			List<GTLTreeNode> visible = VisibleNodes;
			int y = HeaderHeight;
			for (int i = FirstRow; i < visible.Count && y < DataBottom; i++)
			{
				PaintNode(g, visible[i], i, new Rectangle(0, y, DataWidth, itemHeight_));
				y += itemHeight_;
			}
			g.ResetClip();
			base.OnPaint(e);
		}

		private void PaintHeader(Graphics g)
		{
			Rectangle strip = new Rectangle(0, 0, DataWidth, HeaderHeight);
			g.FillRectangle(SystemBrushes.Control, strip);
			g.SetClip(strip);
			int x = -ScrollX;
			foreach (GTLColumn column in columns_)
			{
				Rectangle rect = new Rectangle(x, 0, column.Width, HeaderHeight);
				ControlPaint.DrawBorder3D(g, rect, Border3DStyle.RaisedInner);
				bool sorted = column.SortType != SortTypes.None && column.SortDirection != GSortDirectionTypes.None;
				Rectangle textRect = new Rectangle(rect.X + TextPadding, rect.Y, Math.Max(0, rect.Width - (sorted ? 16 : 2 * TextPadding)), rect.Height);
				TextRenderer.DrawText(g, column.Text, Font, textRect, SystemColors.ControlText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
				if (sorted && rect.Width > 16)
				{
					int cx = rect.Right - 9;
					int cy = rect.Y + rect.Height / 2;
					Point[] triangle = column.SortDirection == GSortDirectionTypes.Ascending
						? new[] { new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2) }
						: new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) };
					g.FillPolygon(SystemBrushes.ControlDark, triangle);
				}
				x += column.Width;
			}
			g.ResetClip();
		}

		private void PaintNode(Graphics g, GTLTreeNode node, int row, Rectangle rowRect)
		{
			Color back = !node.BackColor.IsEmpty ? node.BackColor
				: AlternatingColors && row % 2 == 1 ? AlternateBackground : BackColor;
			Color fore = ForeColor;
			if (node.Selected)
			{
				back = Focused ? SelectionColor : UnfocusedSelectionColor;
				fore = Focused ? SelectedTextColor : UnfocusedSelectionTextColor;
			}
			else if (HotNodeTracking && node == hot_)
			{
				fore = HotTrackingColor;
			}
			using (SolidBrush brush = new SolidBrush(back))
				g.FillRectangle(brush, rowRect);

			int x = -ScrollX;
			for (int c = 0; c < columns_.Count; )
			{
				GTLSubItem item = c < node.SubItems.Count ? node.SubItems[c] : null;
				int span = item != null ? Math.Max(1, item.Span) : 1;
				int width = 0;
				for (int k = c; k < Math.Min(columns_.Count, c + span); k++)
					width += columns_[k].Width;
				Rectangle cell = new Rectangle(x, rowRect.Y, width, rowRect.Height);
				int textX = cell.X + TextPadding;
				if (c == 0)
					textX = PaintNodeParts(g, node, cell) + TextPadding;
				if (item != null)
				{
					Rectangle textRect = new Rectangle(textX, cell.Y, Math.Max(0, cell.Right - textX - TextPadding), cell.Height);
					TextRenderer.DrawText(g, item.Text, FontOf(item, c), textRect, fore,
						TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis |
						TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
				}
				if (VerticalGridLineSize > 0)
					using (Pen pen = new Pen(SystemColors.ControlLight, VerticalGridLineSize) { DashStyle = GridLineStyle })
						g.DrawLine(pen, cell.Right - 1, cell.Top, cell.Right - 1, cell.Bottom - 1);
				x += width;
				c += span;
			}
			if (HorizontalGridLineSize > 0)
				using (Pen pen = new Pen(SystemColors.ControlLight, HorizontalGridLineSize) { DashStyle = GridLineStyle })
					g.DrawLine(pen, rowRect.Left, rowRect.Bottom - 1, rowRect.Right, rowRect.Bottom - 1);
			if (node == focused_ && Focused)
				ControlPaint.DrawFocusRectangle(g, rowRect);
		}

		/// <summary>Paints the expand glyph, check box and image of the first column; returns where the text starts.</summary>
		private int PaintNodeParts(Graphics g, GTLTreeNode node, Rectangle cell)
		{
			int x = cell.X + node.Level * Indent;
			int cy = cell.Y + cell.Height / 2;
			if (node.Nodes.Count > 0)
			{
				Rectangle box = new Rectangle(x + 3, cy - 4, 8, 8);
				g.FillRectangle(SystemBrushes.Window, box);
				g.DrawRectangle(SystemPens.ControlDark, box);
				g.DrawLine(SystemPens.ControlText, box.X + 2, cy, box.Right - 2, cy);
				if (!node.IsExpanded)
					g.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
			}
			x += GlyphSize;
			if (columns_.Count > 0 && columns_[0].CheckBoxes)
			{
				Rectangle check = new Rectangle(x + 1, cy - 6, 13, 13);
				if (node.CheckState == CheckState.Indeterminate)
					ControlPaint.DrawMixedCheckBox(g, check, ButtonState.Checked | ButtonState.Flat);
				else
					ControlPaint.DrawCheckBox(g, check, (node.Checked ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat);
				x += GlyphSize;
			}
			int image = ImageIndexOf(node);
			if (ImageList != null && image >= 0)
			{
				if (image < ImageList.Images.Count)
					ImageList.Draw(g, x, cy - ImageList.ImageSize.Height / 2, image);
				x += ImageList.ImageSize.Width + 2;
			}
			return x;
		}

		#endregion

		#region Mouse and keyboard

		private GTLColumn HeaderAt(Point point, out bool onRightEdge)
		{
			onRightEdge = false;
			if (point.Y < 0 || point.Y >= HeaderHeight)
				return null;
			int x = -ScrollX;
			foreach (GTLColumn column in columns_)
			{
				if (Math.Abs(point.X - (x + column.Width)) <= ResizeMargin)
				{
					onRightEdge = true;
					return column;
				}
				if (point.X >= x && point.X < x + column.Width)
					return column;
				x += column.Width;
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused)
				Focus();
			bool onEdge;
			GTLColumn header = HeaderAt(e.Location, out onEdge);
			if (header != null)
			{
				if (e.Button == MouseButtons.Left)
				{
					if (onEdge)
					{
						resizeColumn_ = header;
						resizeStartX_ = e.X;
						resizeStartWidth_ = header.Width;
					}
					else
					{
						pressedColumn_ = header;
					}
				}
			}
			else
			{
				GTLTreeNode node = GetNodeAt(e.X, e.Y);
				if (node != null)
					NodeMouseDown(node, e);
			}
			base.OnMouseDown(e);
		}

		private void NodeMouseDown(GTLTreeNode node, MouseEventArgs e)
		{
			int x = e.X + ScrollX - node.Level * Indent;
			if (e.Button == MouseButtons.Left && x >= 0 && x < GlyphSize && node.Nodes.Count > 0)
			{
				if (node.IsExpanded)
					node.Collapse();
				else
					node.Expand();
				return;
			}
			bool onCheck = columns_.Count > 0 && columns_[0].CheckBoxes && x >= GlyphSize && x < 2 * GlyphSize;
			if (e.Button == MouseButtons.Right && node.Selected)
			{
				SetFocused(node);
				return;
			}
			Keys modifiers = ModifierKeys;
			if (MultiSelect && (modifiers & Keys.Control) != 0)
			{
				node.Selected = !node.Selected;
				anchor_ = node;
			}
			else if (MultiSelect && (modifiers & Keys.Shift) != 0 && anchor_ != null)
			{
				SelectRange(anchor_, node);
			}
			else
			{
				UnselectAll();
				node.SetSelected(true);
				anchor_ = node;
			}
			SetFocused(node);
			if (onCheck && e.Button == MouseButtons.Left)
				ToggleCheck(node);
		}

		private void SelectRange(GTLTreeNode from, GTLTreeNode to)
		{
			List<GTLTreeNode> visible = VisibleNodes;
			int a = visible.IndexOf(from);
			int b = visible.IndexOf(to);
			UnselectAll();
			if (a < 0 || b < 0)
			{
				to.SetSelected(true);
				return;
			}
			for (int i = Math.Min(a, b); i <= Math.Max(a, b); i++)
				visible[i].SetSelected(true);
		}

		/// <summary>A user click on a check box: two-state toggles; three-state goes unchecked, checked, indeterminate.</summary>
		private void ToggleCheck(GTLTreeNode node)
		{
			if (columns_[0].CheckBoxStyle == GTLCheckBoxTypes.ThreeState)
			{
				switch (node.CheckState)
				{
					case CheckState.Unchecked: node.CheckState = CheckState.Checked; break;
					case CheckState.Checked: node.CheckState = CheckState.Indeterminate; break;
					default: node.CheckState = CheckState.Unchecked; break;
				}
			}
			else
			{
				node.Checked = !node.Checked;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (resizeColumn_ != null)
			{
				resizeColumn_.Width = Math.Max(GlyphSize, resizeStartWidth_ + e.X - resizeStartX_);
			}
			else
			{
				bool onEdge;
				GTLColumn header = HeaderAt(e.Location, out onEdge);
				Cursor = header != null && onEdge ? Cursors.VSplit : Cursors.Default;
				GTLTreeNode hot = GetNodeAt(e.X, e.Y);
				if (hot != hot_)
				{
					hot_ = hot;
					if (HotNodeTracking)
						Invalidate();
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (pressedColumn_ != null)
			{
				bool onEdge;
				if (HeaderAt(e.Location, out onEdge) == pressedColumn_)
					ClickColumn(pressedColumn_);
				pressedColumn_ = null;
			}
			resizeColumn_ = null;
			base.OnMouseUp(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (hot_ != null)
			{
				hot_ = null;
				if (HotNodeTracking)
					Invalidate();
			}
			base.OnMouseLeave(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			if (DoubleClickTogglesExpandState && focused_ != null && focused_.Nodes.Count > 0)
			{
				if (focused_.IsExpanded)
					focused_.Collapse();
				else
					focused_.Expand();
			}
			base.OnDoubleClick(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (vScroll_.Visible)
			{
				int value = vScroll_.Value - e.Delta / 120 * SystemInformation.MouseWheelScrollLines;
				vScroll_.Value = Math.Max(0, Math.Min(value, vScroll_.Maximum - vScroll_.LargeChange + 1));
			}
			base.OnMouseWheel(e);
		}

		/// <summary>Raises ColumnClicked; unless cancelled, a sortable column sorts the rows (again: the other way).</summary>
		private void ClickColumn(GTLColumn column)
		{
			int index = columns_.IndexOf(column);
			GTLEventArgs args = new GTLEventArgs(index);
			if (ColumnClicked != null)
				ColumnClicked(this, args);
			if (args.Cancel || column.SortType == SortTypes.None)
				return;
			foreach (GTLColumn other in columns_)
				if (other != column)
					other.SortDirection = GSortDirectionTypes.None;
			column.SortDirection = column.SortDirection == GSortDirectionTypes.Ascending
				? GSortDirectionTypes.Descending : GSortDirectionTypes.Ascending;
			int sign = column.SortDirection == GSortDirectionTypes.Ascending ? 1 : -1;
			bool numbers = column.ItemComparerType == ItemComparerTypes.NumberString;
			Comparison<GTLTreeNode> comparison = (a, b) => sign * CompareTexts(TextOf(a, index), TextOf(b, index), numbers);
			SortNodes(nodes_, comparison);
			OnNodesChanged();
		}

		private static string TextOf(GTLTreeNode node, int column)
		{
			return column < node.SubItems.Count ? node.SubItems[column].Text : string.Empty;
		}

		private static int CompareTexts(string a, string b, bool numbers)
		{
			double x;
			double y;
			if (numbers && double.TryParse(a, NumberStyles.Any, CultureInfo.CurrentCulture, out x)
				&& double.TryParse(b, NumberStyles.Any, CultureInfo.CurrentCulture, out y))
				return x.CompareTo(y);
			return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
		}

		private static void SortNodes(GTLTreeNodeCollection nodes, Comparison<GTLTreeNode> comparison)
		{
			nodes.Sort(comparison);
			foreach (GTLTreeNode node in nodes)
				SortNodes(node.Nodes, comparison);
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
			List<GTLTreeNode> visible = VisibleNodes;
			if (e.Handled || visible.Count == 0)
				return;
			int index = focused_ != null ? visible.IndexOf(focused_) : -1;
			int page = Math.Max(1, vScroll_.LargeChange - 1);
			switch (e.KeyCode)
			{
				case Keys.Up: index = Math.Max(0, index - 1); break;
				case Keys.Down: index = Math.Min(visible.Count - 1, index + 1); break;
				case Keys.PageUp: index = Math.Max(0, index - page); break;
				case Keys.PageDown: index = Math.Min(visible.Count - 1, index + page); break;
				case Keys.Home: index = 0; break;
				case Keys.End: index = visible.Count - 1; break;
				case Keys.Left:
					if (focused_ == null)
						return;
					if (focused_.IsExpanded)
						focused_.Collapse();
					else if (focused_.ParentNode != null)
						FocusedNode = focused_.ParentNode;
					e.Handled = true;
					return;
				case Keys.Right:
					if (focused_ == null || focused_.Nodes.Count == 0)
						return;
					if (!focused_.IsExpanded)
						focused_.Expand();
					else
						FocusedNode = focused_.Nodes[0];
					e.Handled = true;
					return;
				case Keys.Space:
					if (focused_ != null && columns_.Count > 0 && columns_[0].CheckBoxes)
						ToggleCheck(focused_);
					e.Handled = true;
					return;
				default:
					return;
			}
			GTLTreeNode target = visible[Math.Max(0, index)];
			if (MultiSelect && e.Shift && anchor_ != null)
			{
				SelectRange(anchor_, target);
				SetFocused(target);
			}
			else
			{
				anchor_ = target;
				FocusedNode = target;
			}
			e.Handled = true;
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

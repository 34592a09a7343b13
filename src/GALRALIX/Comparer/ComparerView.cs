/*
 * Paints two trees side by side in a ListView, one row per TreeLine: the left item, a middle
 * column of difference text, and the right item, each row tinted by its comparison result. Lines
 * holds every row in tree order. GetVisibleLines copies into visibleLines_ the rows not hidden
 * under collapsed ones, and the painting, mouse, keyboard and scroll code all index that list. A
 * child VScrollBar replaces the ListView's own scrolling, and its Value is the index of the first
 * row on screen. Painting runs through OnPaint or, under Mono, OnDrawItem, and both end in
 * DrawComparerLine. After any change to the visible set, GetVisibleLines must run before
 * ScrollUpdate, because ScrollUpdate sizes the bar from that set and then repaints.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using GALRALIX.Comparer.Logic;

namespace GALRALIX.Comparer
{
	/// <summary>
	/// The base ListView supplies the column headers and, with OwnerDraw and one blank item per
	/// visible row, the item area that Mono paints through; this class keeps the rows, the
	/// selection and the scrolling itself.
	/// </summary>
	public class ComparerView : System.Windows.Forms.ListView
	{
		/// <summary>
		/// Rows moved per unit of wheel Delta: a notch of 120 gives 120 × 0.02 = 2.4, truncated to
		/// 2 rows.
		/// </summary>
		private const float wheelScrollingSpeed_ = 0.02f;
		/// <summary>
		/// Share of the client width given to the left column whenever the width changes; at 600
		/// pixels that is 198.
		/// </summary>
		private const float leftTreeHeaderWidth_ = 0.33f;
        /// <summary>
        /// Share of the client width for the middle column; at 600 pixels that is 102, and the
        /// right column gets the rest of Width.
        /// </summary>
        private const float differenceHeaderWidth_ = 0.17f;
        /// <summary>
        /// Pixels of indent per tree depth; connector lines run through the middle of each indent
        /// cell, 9 pixels in.
        /// </summary>
        private const int separationWidth_ = 18;
        /// <summary>
        /// Height taken for the column header; mouse hit rows start right below it, while painted
        /// rows start 4 pixels lower.
        /// </summary>
        private int headerHeight_ = 16;
        /// <summary>
        /// Replaced by Font.Height + 5 in OnFontChanged; every row position and row count divides
        /// by it, so it must stay above zero.
        /// </summary>
        private int rowHeight_ = 18;
        /// <summary>
        /// Tint for rows present on one side only (LeftOne or RightOne); setting any of the three
        /// colours repaints through ScrollUpdate.
        /// </summary>
        private Color newNodeColor_ = Color.YellowGreen;
        private Color emptyNodeColor_ = Color.WhiteSmoke;
        private Color changedNodeColor_ = Color.LightBlue;
        /// <summary>
        /// These brushes and pens are static, so every instance shares them; the 50% gray hatch
        /// makes the tree connectors look dotted.
        /// </summary>
        private static System.Drawing.Brush blackBrush_ = new SolidBrush(Color.Black);
        private static HatchBrush brushForLines_ = new HatchBrush(HatchStyle.Percent50, Color.Gray, Color.White);
        private static Pen blackPen_ = new Pen (ComparerView.blackBrush_ );
        private static Pen penForLines_ = new Pen(ComparerView.brushForLines_ );
        /// <summary>
        /// Re-entry guard for OnSizeChanged, set while that method toggles Scrollable.
        /// </summary>
        private bool isHeaderFixed = false;
        /// <summary>
        /// Width at the last column layout; OnResize recomputes the column widths only when Width
        /// differs from it.
        /// </summary>
        private int lastWidth_;
        private ColumnHeader leftTreeHeader_;
        private ColumnHeader differenceHeader_;
        private ColumnHeader rightTreeHeader_;
        private ImageList imageListPlusMinus_;
        private VScrollBar vScrollBar_;
        /// <summary>
        /// Every row in tree order, with depth carried by each TreeLine's Deep; visibleLines_ below
        /// is the subset not hidden under a collapsed row, rebuilt by GetVisibleLines.
        /// </summary>
        private Lines lines_ = new Lines();
        private Lines visibleLines_ = new Lines();
        /// <summary>
        /// Index into visibleLines_, with -1 meaning none; it is not adjusted when rows are hidden,
        /// so every reader bound-checks it.
        /// </summary>
        private int selectedLineNumber_ = -1;
        /// <summary>
        /// Set by OnMouseDown on a press whose Clicks is above one, and cleared by the next
        /// OnMouseUp, which raises DoubleClick.
        /// </summary>
        private bool doubleClicked_ = false;

        public ComparerView()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // UserPaint routes painting through OnPaint, and double buffering with
            // AllPaintingInWmPaint keeps the full-area background fill from flickering;
            // ResizeRedraw repaints on every size change.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            // Taken after the designer sets the size, so the designer's column widths stay until
            // the width actually changes.
            lastWidth_ = Width;
            Refresh();
        }
        public Color NewNodeColor
        {
            get {return this.newNodeColor_;}
            set 
            {
                this.newNodeColor_ = value;
                // ScrollUpdate ends in Invalidate, so the new colour shows on the next paint.
                this.ScrollUpdate();
            }
        }
        public Color EmptyNodeColor
        {
            get {return this.emptyNodeColor_;}
            set
            {
                this.emptyNodeColor_ = value;
                this.ScrollUpdate();
            }
        }
        public Color ChangedNodeColor
        {
            get {return this.changedNodeColor_;}
            set
            {
                this.changedNodeColor_ = value;
                this.ScrollUpdate();
            }
        }
        /// <summary>
        /// The three headers are read-only here; OnResize overwrites their widths whenever the
        /// control's width changes.
        /// </summary>
        public ColumnHeader LeftTreeHeader
        {
            get {return this.leftTreeHeader_;}
        }
        public ColumnHeader DifferenceHeader
        {
            get {return this.differenceHeader_;}
        }
        public ColumnHeader RightTreeHeader
        {
            get {return this.rightTreeHeader_;}
        }
        public ImageList ImageListPlusMinus
        {
            get {return this.imageListPlusMinus_;}
            set {this.imageListPlusMinus_ = value;}
        }

        /// <summary>
        /// Expands every row, including rows now hidden, and rebuilds the visible set before
        /// ScrollUpdate so that the scroll range counts the newly shown rows.
        /// </summary>
        public void ExpandAll()
        {
            foreach (TreeLine ln in this.lines_)
                ln.Expand();
            this.GetVisibleLines();
            this.ScrollUpdate();

        }
        /// <summary>
        /// After this only rows not lying under a shallower row stay visible; SelectedLineNumber is
        /// left as it was and may exceed the new count, which SelectedLine and OnKeyDown check for.
        /// </summary>
        public void CollapseAll()
        {
            foreach (TreeLine ln in this.lines_)
                ln.Collapse();
            this.GetVisibleLines();
            this.ScrollUpdate();
        }

        /// <summary>
        /// Assigning rows runs UpdateLines, which builds each item's connector data (NextExist,
        /// Deeps) from the rows visible at that moment, and then ScrollUpdate.
        /// </summary>
        public Lines Lines
        {
            get {return this.lines_;}
            set 
            {
                this.lines_ = value;
                this.UpdateLines();
                this.ScrollUpdate();
            }
        }

        /// <summary>
        /// Returns null when nothing is selected, or when collapsing has left the index past the
        /// visible rows.
        /// </summary>
        public TreeLine SelectedLine
        {
            get
            {
                if (this.SelectedLineNumber != -1 && this.SelectedLineNumber < this.visibleLines_.Count)
                    return this.visibleLines_[this.SelectedLineNumber];
                return null;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown (e);


            if (e.Y <= this.headerHeight_)
                return;
            // Full rows that fit below the header; for example, client height 200, header 16 and
            // row 18 give 184 / 18 = 10.
            int visibleRows = (this.ClientRectangle.Height - this.headerHeight_) / this.rowHeight_;
            // Screen row under the pointer: y = 60 gives (60 − 16) / 18 = 2, the third row shown.
            int visibleLine = (e.Y - this.headerHeight_) / this.rowHeight_;

            // A hidden scroll bar may still hold an old offset; zeroing it makes screen rows equal
            // list indexes.
            if (!this.vScrollBar_.Visible)
                this.vScrollBar_.Value = 0;

            // vLine keeps the screen row for hit-testing the plus/minus boxes, and visibleLine
            // becomes the index into visibleLines_.
            int vLine = visibleLine;
            visibleLine = visibleLine + this.vScrollBar_.Value;
            // Clicks below the last row change nothing, neither the selection nor any open state.
            if (visibleLine >= this.visibleLines_.Count)
                return;

            // A click on the partly shown row just under the last full one scrolls down by one so
            // that row comes fully into view; with 10 full rows and Value 3 that is index 13, and
            // Value becomes 4.
            if (visibleRows + this.vScrollBar_.Value == visibleLine)
            {

                this.vScrollBar_.Value = this.vScrollBar_.Value + 1;
                this.ScrollUpdate();
            }
            

            TreeLine line = this.visibleLines_[visibleLine];

            // Buttons other than the left one only select; they neither toggle nor count toward a
            // double click.
            if (e.Button != MouseButtons.Left)
            {
                this.SelectedLineNumber = visibleLine;
                this.Invalidate();
                return;
            }

            

            // The right tree's boxes are measured from the right column's left edge. Both sides
            // are checked, and a hit on either toggles the row they share.
            int startPosition = this.leftTreeHeader_.Width + this.differenceHeader_.Width;
            
            CheckPlusMinus(line.RightItem, vLine, e, startPosition);

            CheckPlusMinus(line.LeftItem, vLine, e, 0);
            

            // A second click is forwarded as a double-click after any toggle has been handled, on
            // its release: Mono counts a press whose release went to the window that the
            // double-click opened into the clicks of the next press.
            this.doubleClicked_ = e.Clicks > 1;

            // A toggle only adds or removes rows below the clicked one, so visibleLine still names
            // the same row when it is selected here.
            this.SelectedLineNumber = visibleLine;
            this.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.doubleClicked_)
            {
                this.doubleClicked_ = false;
                base.OnDoubleClick(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);


            Graphics g = e.Graphics;
            int startLine = 0;
            // Value is used only while the bar is shown; a hidden bar means the list starts at row
            // 0.
            if (this.vScrollBar_.Visible)
                startLine = this.vScrollBar_.Value;

            this.SuspendLayout();

            // The whole client area is filled first, and each row then overwrites only its own
            // strip.
            using (System.Drawing.Brush backBrush = new SolidBrush(SystemColors.Window))
                g.FillRectangle(backBrush, this.ClientRectangle);

            // Unlike OnMouseDown, this count does not subtract the header, so the partly visible
            // row at the bottom is painted too.
            int visibleRows = (this.ClientRectangle.Height ) / this.rowHeight_;

            for (int line = startLine; line < startLine + visibleRows && line < this.visibleLines_.Count; line++)
            {
                // DrawComparerLine takes the screen row for position, while the selection test
                // compares the absolute index.
                this.DrawComparerLine(g, line - startLine, (line == this.SelectedLineNumber), this.visibleLines_[line]);
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Mono's ListView covers OnPaint with an item area of its own that paints only items; each
        /// item there paints the rows of this view that lie under it.
        /// </summary>
        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            base.OnDrawItem(e);
            // Each item redraws every row whose strip meets its bounds, using the same strip
            // geometry as DrawComparerLine; for every item painted, the scan runs over all rows
            // from the first one shown.
            int startLine = this.vScrollBar_.Visible ? this.vScrollBar_.Value : 0;
            for (int line = startLine; line < this.visibleLines_.Count; line++)
                if (e.Bounds.IntersectsWith(new Rectangle(0, (line - startLine) * this.rowHeight_ + this.headerHeight_ + 4, this.Width, this.rowHeight_)))
                    this.DrawComparerLine(e.Graphics, line - startLine, (line == this.SelectedLineNumber), this.visibleLines_[line]);
        }

        /// <summary>
        /// With OwnerDraw set the column headers keep their own drawing.
        /// </summary>
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            base.OnDrawColumnHeader(e);
            e.DrawDefault = true;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged (e);

            // A 13-pixel font gives 18-pixel rows, the starting value.
            this.rowHeight_ = this.Font.Height + 5;
            // The items (see GetVisibleLines) are as high as the rows, so that they reach as far
            // down as the rows they paint.
            this.SmallImageList = new ImageList();
            // The image is 1 pixel wide, so the list reserves almost no width for it; only its
            // height matters.
            this.SmallImageList.ImageSize = new Size(1, this.rowHeight_);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // While the guard is set, a nested size change skips the whole handler, including the
            // base call.
            if(!this.isHeaderFixed)
            {
                this.isHeaderFixed = true;
                bool recentState = Scrollable;
            
                // Enable scrolling to fix header. It looks strange but pay attention that OnSizeChanged calls
                // only after screen updating...
                Scrollable = true;
                base.OnSizeChanged(e);
                // The previous value is restored, so the ListView's own scrolling stays off as set
                // in InitializeComponent.
                Scrollable = recentState;

                this.isHeaderFixed = false;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize (e);

            // Columns are re-split only on a width change; for example, a width and client width
            // of 600 give 198, 102 and 600 − 198 − 102 = 300.
            if (this.lastWidth_ != this.Width)
            {
                this.leftTreeHeader_.Width = (int)(leftTreeHeaderWidth_ * this.ClientRectangle.Width);
                this.differenceHeader_.Width = (int)(differenceHeaderWidth_ * this.ClientRectangle.Width);
                // The right column takes the remainder of Width, not of ClientRectangle.Width, so
                // rounding losses land there.
                this.rightTreeHeader_.Width = this.Width - this.leftTreeHeader_.Width - this.differenceHeader_.Width;
                this.lastWidth_ = this.Width;
            }
            // This runs on every resize, because a height change alters how many rows fit and
            // whether the bar is needed.
            this.ScrollUpdate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel (e);

            // Wheel input is ignored while everything fits and the bar is hidden.
            if (e.Delta != 0 && this.vScrollBar_.Visible)
            {
                // A positive Delta lowers Value and scrolls up; a Delta of −120 moves down by 2
                // rows.
                int newPos = this.vScrollBar_.Value - (int)(e.Delta * ComparerView.wheelScrollingSpeed_);
                if (newPos < 0) 
                    newPos = 0;
                // The upper limit is the highest Value a user can reach by dragging the bar: with
                // 50 rows, Maximum 49 and LargeChange 10, it is 40, which leaves the last ten rows
                // on screen.
                if (newPos > this.vScrollBar_.Maximum - this.vScrollBar_.LargeChange + 1)
                    newPos = this.vScrollBar_.Maximum - this.vScrollBar_.LargeChange + 1;
                this.vScrollBar_.Value = newPos;
                this.Invalidate();
            }
        }
        
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown (e);

            // Up and Down only move the selection, while Left and Right first close or open the
            // selected row; each path ends in ScrollUpdate, which scrolls the selection into view.
            switch(e.KeyCode)
            {
                case Keys.Left:
                    // With nothing selected, or an index made stale by collapsing, Left does
                    // nothing.
                    if (this.SelectedLineNumber < 0 || this.SelectedLineNumber >= this.visibleLines_.Count)
                        break;
                    // закрываем ноду на которой находимся, если надо
                    if (this.visibleLines_[this.SelectedLineNumber].IsExpand)
                    {
                        this.visibleLines_[this.SelectedLineNumber].InvertState();
                        this.GetVisibleLines();
                        this.ScrollUpdate();
                    }
                    else
                    {
                        // The row is already collapsed or has no children, so the selection climbs
                        // to the parent row instead.
                        this.SelectedLineNumber = this.GetNearestLineUp(this.SelectedLineNumber);
                        this.ScrollUpdate();
                    }
                    break;
                case Keys.Right:
                    if (this.SelectedLineNumber < 0 || this.SelectedLineNumber >= this.visibleLines_.Count)
                        break;
                    // открываем ноду на которой находимся, если надо
                    if (this.visibleLines_[this.SelectedLineNumber].IsCollapse)
                    {
                        this.visibleLines_[this.SelectedLineNumber].InvertState();
                        this.GetVisibleLines();
                        this.ScrollUpdate();
                    }
                    else // или переходим на следующую
                    {
                        // The selection stops at the last row.
                        if (this.SelectedLineNumber < this.visibleLines_.Count - 1)
                        {
                            this.SelectedLineNumber++;
                            this.ScrollUpdate();
                        }
                    }
                    break;
                case Keys.Up:
                    // With no selection (-1), Up does nothing, while Down below selects the first
                    // row.
                    if (this.SelectedLineNumber > 0)
                    {
                        this.SelectedLineNumber--;
                        this.ScrollUpdate();
                    }
                    break;
                case Keys.Down:
                    if (this.SelectedLineNumber < this.visibleLines_.Count - 1)
                    {
                        this.SelectedLineNumber++;
                        this.ScrollUpdate();
                    }
                    break;
            }
        }

        /// <summary>
        /// Walks up past rows at the starting depth or deeper, stopping on the parent; row 0 is
        /// the lower bound.
        /// </summary>
        private int GetNearestLineUp(int currentLine)
        {
            if (currentLine == 0)
                return 0;

            // Example: with depths 0,1,2,2,1 and a start at index 3 (depth 2), the walk passes
            // index 2 at the same depth and stops at index 1, depth 1.
            int deep = this.visibleLines_[currentLine].Deep;

            currentLine--;
            // Index 0 ends the walk without a depth check, so it is returned even when no
            // shallower row exists.
            while (currentLine > 0 && deep <= this.visibleLines_[currentLine].Deep)
                currentLine --;

            return currentLine;
        }


        /// <summary>
        /// Hit-tests the plus/minus box on one side of a screen row and toggles the owning row on a
        /// hit, returning true; OnMouseDown ignores the result.
        /// </summary>
        private bool CheckPlusMinus(TreeItem item, int visibleLine, MouseEventArgs e, int startPosition)
        {
            // Rows in State.None draw no box, so they are never hit.
            if (item.ItemState != TreeItem.State.None)
            {
                // The box mirrors DrawPlusMinus's placement inside the depth's indent cell, grown
                // by one pixel, but is sized from StateImageList; for example, depth 2 and a 9×9
                // image on the left side give x = 36 + 4 + 1 = 41 and width 10.
                Rectangle plusminus = new Rectangle (( item.Ovner.Deep) * ComparerView.separationWidth_ + (ComparerView.separationWidth_ - (int)this.StateImageList.ImageSize.Width) / 2 + 1 + startPosition , 
                    this.headerHeight_ + visibleLine * rowHeight_ + (rowHeight_ - (int)this.StateImageList.ImageSize.Height) / 2 + 1,
                    this.StateImageList.ImageSize.Width + 1, 
                    this.StateImageList.ImageSize.Height + 1);

                if (plusminus.Contains(e.X, e.Y))
                {
                    item.Ovner.InvertState();
                    // Rebuilding the visible rows before ScrollUpdate keeps the scroll range in
                    // step with the toggle.
                    this.GetVisibleLines();
                    this.ScrollUpdate();
                    return true;
                }
            }
            return false;

        }

		private void DrawDifference(Graphics graph, Rectangle rect, System.Drawing.Brush brushToFillBackground, TreeLine line)
		{
			// Clipping to the column stops long difference text from spilling into the right tree.
			graph.SetClip(rect, System.Drawing.Drawing2D.CombineMode.Replace);
			if(brushToFillBackground != null)
				graph.FillRectangle(brushToFillBackground, rect);
            // The text is left-aligned and centred vertically in the row.
            graph.DrawString(line.MiddleText, this.Font, new SolidBrush(Color.Black), rect.X, (rect.Y + (rect.Height - this.Font.Height) / 2));
        }

        /// <summary>
        /// Paints one side of a row in layers: background, connector lines, plus/minus box, icon,
        /// then text at the x that DrawImage returns; later layers cover earlier ones.
        /// </summary>
        private void DrawTreeItem(Graphics graph, Rectangle rect, bool isSelected, System.Drawing.Brush brushToFillBackground, TreeItem item, int lineNumber)
        {
			// Replace-mode clipping confines this side's drawing to its column and discards the
			// clip left by the previous column.
			graph.SetClip(rect, System.Drawing.Drawing2D.CombineMode.Replace);
			if(brushToFillBackground != null)
				graph.FillRectangle(brushToFillBackground, rect);

			this.DrawVerticalRelations(graph, item, rect);
			this.DrawHorizontalRelations(graph, item, rect);
			this.DrawPlusMinus(graph, item, rect);
			int textX = this.DrawImage(graph, item, rect);
			this.DrawText(graph, item, rect, isSelected, textX);

        }

		private int DrawImage(Graphics graph, TreeItem item, Rectangle rect)
		{
			// Without an icon, the text starts one indent past the item's depth cell; depth 1 at x
			// 0 gives 36.
			int textX = rect.X + (item.Ovner.Deep + 1) * ComparerView.separationWidth_;
			// Placeholders get no icon, and an out-of-range ImageIndex skips the icon instead of
			// throwing.
			if (!item.IsNull && item.ImageIndex < this.StateImageList.Images.Count)
			{
                Image img = this.StateImageList.Images[item.ImageIndex];
                    
                graph.DrawImage(img, rect.X + (item.Ovner.Deep + 1) * ComparerView.separationWidth_, rect.Y + (rect.Height - img.Height) / 2); 
                // A 16-pixel icon at depth 1 moves the text to 52.
                textX = rect.X + (item.Ovner.Deep + 1) * ComparerView.separationWidth_ + img.Width;
            }
            return textX;
		}

		private void DrawText(Graphics graph, TreeItem item, Rectangle rect, bool isSelected, int textX)
		{
			// Top of the text, centred in the row by font height.
			int Y = rect.Y + (rect.Height - this.Font.Height) / 2;
			// A selected row highlights both sides, each with a box measured to the text alone
			// rather than the whole column.
			if (isSelected)
			{
				SizeF sz = graph.MeasureString(item.Text, this.Font);
                Rectangle selBounds = new Rectangle(textX, Y, (int)sz.Width, (int)sz.Height);
				graph.FillRectangle(SystemBrushes.HotTrack, selBounds);
				graph.DrawRectangle(ComparerView.penForLines_, selBounds);
				graph.DrawString(item.Text, this.Font, SystemBrushes.HighlightText, textX, Y);
			}
			else
				graph.DrawString(item.Text, this.Font, blackBrush_, textX, Y);
		}

		private void DrawPlusMinus(Graphics graph, TreeItem item, Rectangle rect)
        {
			// Expanded rows use image 0 and collapsed rows image 1 of ImageListPlusMinus, which
			// must be set before any such row is painted; rows in State.None draw no box.
			int imageIndex = 0; 
			switch (item.ItemState)
			{
				case TreeItem.State.Expanded:
					imageIndex = 0;
					break;
				case TreeItem.State.Collapsed:
					imageIndex = 1;
					break;
				default:
					return;
			}
			
            Image plusMinus = this.imageListPlusMinus_.Images[imageIndex];
            // The box is centred horizontally in the item's own indent cell and vertically in the
            // row, offset by one pixel; CheckPlusMinus hit-tests the same spot.
            graph.DrawImage(plusMinus, rect.X + item.Ovner.Deep * ComparerView.separationWidth_ + (ComparerView.separationWidth_ - plusMinus.Width) / 2 + 1, rect.Y + (rect.Height - plusMinus.Height) / 2 + 1);
        }

		private void DrawHorizontalRelations(Graphics graph, TreeItem item, Rectangle rect)
		{
			// A short stub runs from the middle of the item's indent cell (depth × 18 + 9) to the
			// start of the next cell, where the icon begins; placeholders get none.
			if (!item.IsNull)
				graph.DrawLine(ComparerView.penForLines_, 
					rect.X + (item.Ovner.Deep + 1) * ComparerView.separationWidth_ - 9, rect.Y + rect.Height / 2,  
					rect.X + (item.Ovner.Deep + 1) * ComparerView.separationWidth_, rect.Y + rect.Height / 2);
        }

        private void DrawVerticalRelations(Graphics graph, TreeItem item, Rectangle rect)
        {
			// Each shallower depth found in Deeps gets a full-height line at the middle of its
			// cell, carrying an ancestor's branch down to a later sibling; for example, depth 2
			// with Deeps {0} draws only at x 9.
			for (int i = 0; i < item.Ovner.Deep; i++ )
				if (item.Deeps.Contains(i))
					graph.DrawLine(ComparerView.penForLines_, rect.X + i * ComparerView.separationWidth_ + 9, rect.Y, rect.X + i * ComparerView.separationWidth_ + 9, rect.Y + rect.Height - 1);

			if (!item.IsNull)
			{
				// When a later sibling follows, the line runs through the whole row; otherwise it
				// stops at mid-height and meets the stub to form a corner.
				if (item.NextExist)
					graph.DrawLine(ComparerView.penForLines_, rect.X + item.Ovner.Deep * ComparerView.separationWidth_ + 9, rect.Y, rect.X + item.Ovner.Deep * ComparerView.separationWidth_ + 9, rect.Y + rect.Height - 1);
				else
					graph.DrawLine(ComparerView.penForLines_, rect.X + item.Ovner.Deep * ComparerView.separationWidth_ + 9, rect.Y, rect.X + item.Ovner.Deep * ComparerView.separationWidth_ + 9, rect.Y + rect.Height / 2);
			}
			else
			{
				// A placeholder draws no branch of its own, only a pass-through line when a real
				// sibling follows at its depth.
				if (item.Deeps.Contains(item.Ovner.Deep))
					graph.DrawLine(ComparerView.penForLines_, rect.X + item.Ovner.Deep * ComparerView.separationWidth_ + 9, rect.Y, rect.X + item.Ovner.Deep * ComparerView.separationWidth_ + 9, rect.Y + rect.Height - 1);
			}

        }
        
        /// <summary>
        /// Rows sit 4 pixels below the header, so screen row 2 with header 16 and row 18 starts at
        /// y 56; the right rectangle reaches the client's right edge whatever the right header's
        /// width.
        /// </summary>
        private void DrawComparerLine(Graphics graph, int lineNum, bool isSelected, TreeLine line)
        {
            Rectangle leftRect = new Rectangle(0, lineNum * this.rowHeight_ + this.headerHeight_ + 4, this.leftTreeHeader_.Width, this.rowHeight_);
            Rectangle rightRect = new Rectangle(this.leftTreeHeader_.Width + this.differenceHeader_.Width, lineNum * this.rowHeight_ + this.headerHeight_ + 4, this.ClientRectangle.Width - 
                (this.leftTreeHeader_.Width + this.differenceHeader_.Width), this.rowHeight_);
            Rectangle middleRect = new Rectangle(this.leftTreeHeader_.Width, lineNum * this.rowHeight_ + this.headerHeight_ + 4, this.differenceHeader_.Width, this.rowHeight_);



            // Brushes are made for each row from the current colours and disposed at the end, so a
            // colour change needs no cached brush rebuilt.
            System.Drawing.Brush brushForNewItems = new SolidBrush(this.newNodeColor_);
            System.Drawing.Brush brushForEmptyItems = new SolidBrush(this.emptyNodeColor_);
            System.Drawing.Brush brushForChangedItems = new SolidBrush(this.changedNodeColor_);
         
            // LeftOne and RightOne share the new-node colour, Equal uses the empty colour and
            // Different the changed colour; any other result leaves the row blank.
            switch (line.ComparingResult)
            {
                case TreeLine.Comparing.RightOne:
                    DrawTreeItem(graph, leftRect, isSelected, brushForNewItems, line.LeftItem, lineNum);
                    DrawTreeItem(graph, rightRect, isSelected, brushForNewItems, line.RightItem, lineNum);
					this.DrawDifference(graph, middleRect, brushForNewItems, line);
                    break;
                case TreeLine.Comparing.LeftOne:
                    DrawTreeItem(graph, leftRect, isSelected, brushForNewItems, line.LeftItem, lineNum);
                    DrawTreeItem(graph, rightRect, isSelected, brushForNewItems, line.RightItem, lineNum);
					this.DrawDifference(graph, middleRect, brushForNewItems, line);
                    break;
                case TreeLine.Comparing.Equal:
                    DrawTreeItem(graph, leftRect, isSelected, brushForEmptyItems, line.LeftItem, lineNum);
                    DrawTreeItem(graph, rightRect, isSelected, brushForEmptyItems, line.RightItem, lineNum);
					this.DrawDifference(graph, middleRect, brushForEmptyItems, line);
                    break;
                case TreeLine.Comparing.Different:
                    DrawTreeItem(graph, leftRect, isSelected, brushForChangedItems, line.LeftItem, lineNum);
                    DrawTreeItem(graph, rightRect, isSelected, brushForChangedItems, line.RightItem, lineNum);
					this.DrawDifference(graph, middleRect, brushForChangedItems, line);
                    break;
            }

            brushForNewItems.Dispose();
            brushForEmptyItems.Dispose();
			brushForChangedItems.Dispose();
        }

        /// <summary>
        /// Rows under a collapsed row are skipped. For example, with depths 0 (collapsed),1,2,0,
        /// index 0 is added, indexes 1 and 2 are passed while deeper, and one step back lets the
        /// loop's increment land on index 3.
        /// </summary>
        private void GetVisibleLines()
        {
            this.visibleLines_.Clear();

            for (int i = 0; i < this.lines_.Count; i++)
            {
                TreeLine line = this.lines_[i];
                this.visibleLines_.Add(line);
                if (line.IsCollapse)
                {
                    i++;
                    while (i < this.lines_.Count && line.Deep < this.lines_[i].Deep )
                        i++;
                    // At the end of the list there is no step back, and the loop simply exits.
                    if (i < this.lines_.Count)
                        i--;
                }
            }

            // One owner-drawn item a visible line, for Mono's item area (see OnDrawItem).
            this.Items.Clear();
            ListViewItem[] items = new ListViewItem[this.visibleLines_.Count];
            for (int i = 0; i < items.Length; i++)
                items[i] = new ListViewItem();
            this.Items.AddRange(items);
        }
        /// <summary>
        /// Raises SelectedIndexChanged only when the value actually changes; it makes no range
        /// check.
        /// </summary>
        private int SelectedLineNumber
        {
            get { return this.selectedLineNumber_;}
            set 
            {
                if (this.selectedLineNumber_ != value)
                {
                    this.selectedLineNumber_ = value;
                    this.OnSelectedIndexChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Shows the bar only when there are more rows than fit, scrolls just far enough to keep
        /// the selection in view, and repaints.
        /// </summary>
        private void ScrollUpdate()
        {
            // One row's worth of height is taken off for the header: a height of 200 and rows of
            // 18 give 11 − 1 = 10.
            int visibleRows = (this.Height) / this.rowHeight_ - 1;
            if (visibleRows < this.visibleLines_.Count)
            {
                this.vScrollBar_.Visible = true;

                this.vScrollBar_.Height = this.ClientRectangle.Height - this.headerHeight_;
                this.vScrollBar_.Top = this.headerHeight_;
                this.vScrollBar_.Left = this.ClientRectangle.Width - this.vScrollBar_.Width;


                this.vScrollBar_.Minimum = 0;
                // Maximum is the last row index, never below 0.
                this.vScrollBar_.Maximum = this.visibleLines_.Count - 1 > 0 ? this.visibleLines_.Count - 1 : 0;
                // LargeChange equals the rows that fit, so the thumb spans one screen and the
                // furthest Value a user can reach is Maximum − LargeChange + 1.
                this.vScrollBar_.LargeChange = visibleRows > 0 ? visibleRows : 0;
                this.vScrollBar_.SmallChange = 1;

                // Steps down until the selected row is the last one shown; with 10 rows fitting,
                // selection 25 and Value 0, Value ends at 16.
                while (this.vScrollBar_.Value + visibleRows < this.SelectedLineNumber + 1 && this.vScrollBar_.Value < this.vScrollBar_.Maximum)
                    this.vScrollBar_.Value++;

                // Steps up until the selected row is the first one shown; with no selection (-1),
                // this returns the view to the top.
                while (this.vScrollBar_.Value > this.SelectedLineNumber && this.vScrollBar_.Value > 0)
                    this.vScrollBar_.Value--;

            }
            else
            {
                // A hidden bar keeps its Value, and the painting and mouse code treat it as 0
                // while it is hidden.
                this.vScrollBar_.Visible = false;
            }
            this.Invalidate();
        }

        /// <summary>
        /// Builds connector data from the rows visible when it is called, so rows hidden under
        /// collapsed ones at that moment get none from this call; NextExist is only ever set, and
        /// Deeps is a Set, so repeated calls add nothing twice.
        /// </summary>
        private void UpdateLines()
        {

            this.GetVisibleLines();

            // For each row, later rows of the same or greater depth are scanned until a shallower
            // row ends the sibling group; a real item at exactly the same depth means a later
            // sibling exists on that side.
            for (int i = 0; i < this.visibleLines_.Count - 1; i ++)
            {
                    int j = i + 1;
                    while (j < this.visibleLines_.Count && this.visibleLines_[i].Deep <= this.visibleLines_[j].Deep) 
                    {
                        if (!this.visibleLines_[j].LeftItem.IsNull && this.visibleLines_[i].Deep == this.visibleLines_[j].Deep )
                        {
                            this.visibleLines_[i].LeftItem.NextExist = true;
                            break;
                        }
                        j++;
                    }
                    // The right side is scanned separately, since a placeholder may stand on one
                    // side only.
                    j = i + 1;
                    while (j < this.visibleLines_.Count && this.visibleLines_[i].Deep <= this.visibleLines_[j].Deep) 
                    {
                        if (!this.visibleLines_[j].RightItem.IsNull && this.visibleLines_[i].Deep == this.visibleLines_[j].Deep)
                        {
                            this.visibleLines_[i].RightItem.NextExist = true;
                            break;
                        }
                        j++;
                    }
            }

            // For every later sibling j of row i that has a real item on a side, rows i to j − 1
            // record that depth in Deeps for that side, so a vertical line runs from i down to j;
            // for example, depths 0,1,2,1 make rows 1 and 2 record depth 1, and row 2 draws that
            // line at x 27.
            for (int i = 0; i < this.visibleLines_.Count - 1; i ++)
            {
                for (int j = i+1; j < this.visibleLines_.Count && this.visibleLines_[i].Deep <= this.visibleLines_[j].Deep; j++)
                {
                    if (this.visibleLines_[i].Deep == this.visibleLines_[j].Deep)
                    {

                        if (!this.visibleLines_[j].LeftItem.IsNull)
                        {
                            for(int k = i; k < j; k++)
                                this.visibleLines_[k].LeftItem.Deeps.Add(this.visibleLines_[j].Deep);
                        }
                        if (!this.visibleLines_[j].RightItem.IsNull)
                        {
                            for(int k = i; k < j; k++)
                                this.visibleLines_[k].RightItem.Deeps.Add(this.visibleLines_[j].Deep);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Designer setup: turning Scrollable off hands scrolling to vScrollBar_, turning OwnerDraw
        /// on makes the ListView call OnDrawItem and OnDrawColumnHeader, and Details view shows the
        /// three headers.
        /// </summary>
        private void InitializeComponent()
		{
            this.vScrollBar_ = new System.Windows.Forms.VScrollBar();
            this.leftTreeHeader_ = new System.Windows.Forms.ColumnHeader();
            this.differenceHeader_ = new System.Windows.Forms.ColumnHeader();
            this.rightTreeHeader_ = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // vScrollBar_
            // 
            this.vScrollBar_.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.vScrollBar_.CausesValidation = false;
            this.vScrollBar_.Location = new System.Drawing.Point(57, 69);
            this.vScrollBar_.Name = "vScrollBar_";
            this.vScrollBar_.Size = new System.Drawing.Size(16, 120);
            this.vScrollBar_.TabIndex = 0;
            this.vScrollBar_.Visible = false;
            this.vScrollBar_.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
            // 
            // leftTreeHeader_
            // 
            this.leftTreeHeader_.Text = "The first case";
            this.leftTreeHeader_.Width = 184;
            // 
            // differenceHeader_
            // 
            this.differenceHeader_.Text = "Differences";
            this.differenceHeader_.Width = 63;
            // 
            // rightTreeHeader_
            // 
            this.rightTreeHeader_.Text = "The second case";
            this.rightTreeHeader_.Width = 200;
            // 
            // ComparerView
            // 
            this.Columns.AddRange(new System.Windows.Forms.ColumnHeader [] {this.leftTreeHeader_,
                                                                            this.differenceHeader_,
                                                                            this.rightTreeHeader_});
            this.Controls.Add(this.vScrollBar_);
            this.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.MultiSelect = false;
            this.OwnerDraw = true;
            this.Scrollable = false;
            this.Size = new System.Drawing.Size(100, 100);
            this.View = System.Windows.Forms.View.Details;
            this.ResumeLayout(false);

		}

        /// <summary>
        /// Every change of Value repaints, including each single step of ScrollUpdate's loops.
        /// </summary>
        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            this.Invalidate();
        }


    }
}

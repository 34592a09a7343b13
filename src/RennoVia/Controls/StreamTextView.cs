using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using Model.Data.Utils;
using ConstEncoding = SessionsWrapper.ConstEncoding;
using Encoding = System.Text.Encoding;

namespace RennoVia.Controls
{
	/// <summary>
	/// Shows the bytes of a stream as text in a chosen encoding, with a byte selection, search hits
	/// and a context menu. The stream is read through <see cref="Reader"/> only for the lines on
	/// screen. <see cref="StreamHexView"/> shows the same stream as hex.
	/// </summary>
	/// <remarks>
	/// Built-in context menu items (callers use them by index): 0 Copy, 1 Copy as hex, 2 Select
	/// all, 3 -, 4 Go to, 5 Encoding, 6 Clear selection, 7 -.
	/// </remarks>
	public class StreamTextView : UserControl
	{
		public delegate void ScrollBarValueChangedDelegate(long newValue);
		public delegate void SelectionChangedDelegate(Selection selection);
		public delegate void EncodingChangedDelegate(object sender, string encoding);

		/// <summary>Raised when the first visible line changes.</summary>
		public event ScrollBarValueChangedDelegate VScrollBarChanged;
		/// <summary>Raised when the horizontal offset (pixels) changes.</summary>
		public event ScrollBarValueChangedDelegate HScrollBarChanged;
		/// <summary>Raised when the selected bytes change.</summary>
		public event SelectionChangedDelegate SelectionChanged;
		/// <summary>Raised when the user picks another encoding; gives its display name.</summary>
		public event EncodingChangedDelegate EncodingChanged;

		/// <summary>Longest text line in characters before it is wrapped.</summary>
		private const int MaxTextLineChars = 256;

		#region Protected state (used by derived views)
		protected ContextMenu contextMenu;
		protected Size charSize = new Size(8, 13);
		protected int charsInLine = 1;
		protected int visibleLinesCount = 1;
		protected long linesCount = 0;
		protected long firstVisibleLine = 0;
		protected long lastVisibleLine = 0;
		protected long firstVisibleByte = 0;
		protected long lastVisibleByte = -1;
		protected int bytesInLine = 16;
		protected long firstSelectedByte = -1;
		protected long lastSelectedByte = -1;
		protected long firstSelectedLine = -1;
		protected long lastSelectedLine = -1;
		protected bool isNowSelect = false;
		protected CurrentSelection nowSelectType = CurrentSelection.None;

		protected Brush charBrush;
		protected Brush backBrush;
		protected Brush selectionCharBrush;
		protected Brush selectionBackBrush;
		protected Brush positionCharBrush;
		protected Brush positionBackBrush;
		protected Brush highlightBackBrush;
		#endregion

		private ConstEncoding reader;
		private LongScrollBar vScrollBar;
		private HScrollBar hScrollBar;

		private Color charColor = SystemColors.WindowText;
		private Color selectionCharColor = SystemColors.HighlightText;
		private Color selectionBackColor = SystemColors.Highlight;
		private Color positionCharColor = Color.DarkGray;
		private Color positionBackColor = Color.White;
		private Color highlightBackColor = Color.Yellow;
		private Color highlightSelectionColor = Color.Red;

		private SearchDirection direction = SearchDirection.Down;
		private TypeSearch typeSearch = TypeSearch.Text;
		private BytesView bytesView = BytesView.Hexadecimal;
		private bool bigSymbols = false;
		private bool matchWholeWord = false;
		private bool searchUp = false;
		private long searchPosition = 0;

		// Search hits: first byte and length, sorted by first byte.
		private readonly List<long> hitStarts = new List<long>();
		private readonly List<long> hitLengths = new List<long>();
		private bool showSearchResults = false;

		// Text layout: first byte of every text line.
		private readonly List<long> lineStarts = new List<long>();
		private EncodingItem[] encodings = new EncodingItem[0];
		private Encoding textEncoding = Encoding.ASCII;
		private string currentEncoding = "ASCII";
		private MenuItem menuItemEncoding;

		public StreamTextView()
		{
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Selectable, true);

			VScrollBar bar = new VScrollBar();
			bar.Dock = DockStyle.Right;
			this.vScrollBar = new LongScrollBar(bar);
			this.vScrollBar.ValueChanged += new EventHandler(this.vScrollBar_ValueChanged);
			this.hScrollBar = new HScrollBar();
			this.hScrollBar.Dock = DockStyle.Bottom;
			this.hScrollBar.Visible = false;
			this.hScrollBar.ValueChanged += new EventHandler(this.hScrollBar_ValueChanged);
			this.Controls.Add(this.hScrollBar);
			this.Controls.Add(bar);

			this.CreateBrushes();
			this.contextMenu = new ContextMenu();
			this.BuildContextMenu(this.contextMenu);
			this.reader = new ConstEncoding(System.IO.Stream.Null);
			this.Font = new Font("Courier New", 8.25F);
			this.BackColor = SystemColors.Window;
			this.Size = new Size(292, 273);
			this.CountingCharSize();
		}

		#region Context menu
		/// <summary>
		/// Fills the built-in items of the context menu.
		/// </summary>
		protected virtual void BuildContextMenu(ContextMenu menu)
		{
			menu.MenuItems.Add(new MenuItem("Copy", new EventHandler(this.menuCopyText_Click)));
			menu.MenuItems.Add(new MenuItem("Copy as hex", new EventHandler(this.menuCopyHex_Click)));
			menu.MenuItems.Add(new MenuItem("Select all", new EventHandler(this.menuSelectAll_Click)));
			menu.MenuItems.Add(new MenuItem("-"));
			menu.MenuItems.Add(new MenuItem("Go to...", new EventHandler(this.menuGoTo_Click)));
			this.menuItemEncoding = new MenuItem("Encoding");
			menu.MenuItems.Add(this.menuItemEncoding);
			menu.MenuItems.Add(new MenuItem("Clear selection", new EventHandler(this.menuClearSelection_Click)));
			menu.MenuItems.Add(new MenuItem("-"));
		}

		protected void menuCopyText_Click(object sender, EventArgs e)
		{
			this.CopyToClipboard();
		}

		protected void menuCopyHex_Click(object sender, EventArgs e)
		{
			string text = this.GetSelectedHex().TrimEnd();
			if (text.Length > 0)
				Clipboard.SetDataObject(text, true);
		}

		protected void menuSelectAll_Click(object sender, EventArgs e)
		{
			if (this.Length > 0)
				this.SelectText(0, this.Length - 1);
		}

		protected void menuGoTo_Click(object sender, EventArgs e)
		{
			this.GoTo();
		}

		protected void menuClearSelection_Click(object sender, EventArgs e)
		{
			this.SelectText(-1, -1);
		}

		private void RebuildEncodingMenu()
		{
			if (this.menuItemEncoding == null)
				return;
			this.menuItemEncoding.MenuItems.Clear();
			foreach (EncodingItem item in this.encodings)
			{
				MenuItem menuItem = new MenuItem(item.Name, new EventHandler(this.menuEncoding_Click));
				menuItem.RadioCheck = true;
				menuItem.Checked = this.IsCurrentEncoding(item);
				this.menuItemEncoding.MenuItems.Add(menuItem);
			}
			this.menuItemEncoding.Enabled = this.encodings.Length > 0;
		}

		private void menuEncoding_Click(object sender, EventArgs e)
		{
			int index = ((MenuItem)sender).Index;
			if (index < 0 || index >= this.encodings.Length)
				return;
			this.CurrentEncoding = this.encodings[index].Name;
			if (this.EncodingChanged != null)
				this.EncodingChanged(this, this.encodings[index].Name);
		}

		/// <summary>
		/// The view's context menu, shown on the right mouse button. Tab pages add their own items
		/// after the built-in ones.
		/// </summary>
		public override ContextMenu ContextMenu
		{
			get { return this.contextMenu; }
			set { this.contextMenu = value; }
		}

		/// <summary>
		/// Shows the context menu at the mouse.
		/// </summary>
		protected void ShowContextMenu(MouseEventArgs e)
		{
			this.contextMenu.Show(this, new Point(e.X, e.Y));
		}
		#endregion

		#region Public properties
		/// <summary>
		/// The stream shown. Setting it clears the selection and the search hits.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConstEncoding Reader
		{
			get { return this.reader; }
			set
			{
				this.reader = value;
				this.firstSelectedByte = -1;
				this.lastSelectedByte = -1;
				this.firstSelectedLine = -1;
				this.lastSelectedLine = -1;
				this.hitStarts.Clear();
				this.hitLengths.Clear();
				this.searchPosition = 0;
				this.BuildLines();
				this.hScrollBar.Value = 0;
				this.vScrollBar.Value = 0;
				this.OnResize(EventArgs.Empty);
				this.Invalidate();
			}
		}

		/// <summary>
		/// Length of the stream in bytes (0 without one).
		/// </summary>
		[Browsable(false)]
		public long Length
		{
			get
			{
				try
				{
					return this.reader == null ? 0 : this.reader.Length;
				}
				catch (ObjectDisposedException)
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Whether there is a stream with bytes to show.
		/// </summary>
		protected bool StreamIsOk
		{
			get { return this.reader != null && this.Length > 0; }
		}

		/// <summary>
		/// The vertical scroll bar; its value is the first visible line.
		/// </summary>
		protected LongScrollBar VScrollBar
		{
			get { return this.vScrollBar; }
		}

		/// <summary>
		/// The horizontal scroll bar; its value is the offset in pixels.
		/// </summary>
		protected HScrollBar HScrollBar
		{
			get { return this.hScrollBar; }
		}

		[DefaultValue(-1L)]
		public long FirstSelectedByte
		{
			get { return this.firstSelectedByte; }
			set
			{
				this.firstSelectedByte = value;
				this.Invalidate();
			}
		}

		[DefaultValue(-1L)]
		public long LastSelectedByte
		{
			get { return this.lastSelectedByte; }
			set
			{
				this.lastSelectedByte = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// The offered encodings (menu Encoding).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public EncodingItem[] Encodings
		{
			get { return this.encodings; }
			set
			{
				this.encodings = value == null ? new EncodingItem[0] : value;
				this.RebuildEncodingMenu();
			}
		}

		/// <summary>
		/// The encoding the text is read in: the display name or key of one of
		/// <see cref="Encodings"/>, or any name or code page .NET knows.
		/// </summary>
		[DefaultValue("ASCII")]
		public string CurrentEncoding
		{
			get { return this.currentEncoding; }
			set
			{
				this.currentEncoding = value;
				this.textEncoding = ResolveEncoding(value, this.encodings);
				this.RebuildEncodingMenu();
				this.BuildLines();
				this.OnResize(EventArgs.Empty);
				this.Invalidate();
			}
		}

		/// <summary>
		/// The .NET encoding the text is read in.
		/// </summary>
		[Browsable(false)]
		public Encoding TextEncoding
		{
			get { return this.textEncoding; }
		}

		public SearchDirection Direction
		{
			get { return this.direction; }
			set { this.direction = value; }
		}

		public TypeSearch TypeSearch
		{
			get { return this.typeSearch; }
			set { this.typeSearch = value; }
		}

		public BytesView BytesView
		{
			get { return this.bytesView; }
			set
			{
				this.bytesView = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Hex digits in upper case.
		/// </summary>
		public bool BigSymbols
		{
			get { return this.bigSymbols; }
			set
			{
				this.bigSymbols = value;
				this.Invalidate();
			}
		}

		public bool MatchWholeWord
		{
			get { return this.matchWholeWord; }
			set { this.matchWholeWord = value; }
		}

		public bool SearchUp
		{
			get { return this.searchUp; }
			set { this.searchUp = value; }
		}

		/// <summary>
		/// Byte the next <see cref="SearchNext"/> starts from.
		/// </summary>
		public long SearchPosition
		{
			get { return this.searchPosition; }
			set { this.searchPosition = value; }
		}

		public Color CharColor
		{
			get { return this.charColor; }
			set { this.charColor = value; this.CreateBrushes(); }
		}

		public Color SelectionCharColor
		{
			get { return this.selectionCharColor; }
			set { this.selectionCharColor = value; this.CreateBrushes(); }
		}

		public Color SelectionBackColor
		{
			get { return this.selectionBackColor; }
			set { this.selectionBackColor = value; this.CreateBrushes(); }
		}

		public Color PositionCharColor
		{
			get { return this.positionCharColor; }
			set { this.positionCharColor = value; this.CreateBrushes(); }
		}

		public Color PositionBackColor
		{
			get { return this.positionBackColor; }
			set { this.positionBackColor = value; this.CreateBrushes(); }
		}

		/// <summary>
		/// Background of search hits.
		/// </summary>
		public Color HighlightBackColor
		{
			get { return this.highlightBackColor; }
			set { this.highlightBackColor = value; this.CreateBrushes(); }
		}

		/// <summary>
		/// Colour of the frame around the hit that <see cref="SearchNext"/> moved to.
		/// </summary>
		public Color HighlightSelectionColor
		{
			get { return this.highlightSelectionColor; }
			set { this.highlightSelectionColor = value; this.Invalidate(); }
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;
				this.CreateBrushes();
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Selects bytes <paramref name="first"/> to <paramref name="last"/> (both included; -1, -1
		/// clears), scrolls them into view and raises <see cref="SelectionChanged"/>.
		/// </summary>
		public void SelectText(long first, long last)
		{
			long length = this.Length;
			if (first >= length)
				first = length - 1;
			if (last >= length)
				last = length - 1;
			this.firstSelectedByte = first;
			this.lastSelectedByte = last;
			if (first >= 0)
			{
				this.searchPosition = first;
				this.ScrollToByte(Math.Min(first, last < 0 ? first : last));
			}
			this.OnSelectionChanged();
			this.Invalidate();
		}

		/// <summary>
		/// The selected bytes decoded in the current encoding (empty without a selection).
		/// </summary>
		public string GetSelectedText()
		{
			byte[] bytes = this.GetSelectedBytes();
			if (bytes.Length == 0)
				return string.Empty;
			return this.textEncoding.GetString(bytes);
		}

		/// <summary>
		/// The selected bytes as spaced hex digits.
		/// </summary>
		public string GetSelectedHex()
		{
			return this.GetHexString(this.GetSelectedBytes());
		}

		/// <summary>
		/// The selected bytes (empty without a selection).
		/// </summary>
		public byte[] GetSelectedBytes()
		{
			if (!this.StreamIsOk || this.firstSelectedByte < 0 || this.lastSelectedByte < 0)
				return new byte[0];
			long first = Math.Min(this.firstSelectedByte, this.lastSelectedByte);
			long last = Math.Max(this.firstSelectedByte, this.lastSelectedByte);
			long count = Math.Min(last - first + 1, int.MaxValue);
			return this.reader.ReadHex(first, (int)count);
		}

		/// <summary>
		/// Copies the selection to the clipboard as text.
		/// </summary>
		public virtual void CopyToClipboard()
		{
			string text = this.GetSelectedText();
			if (text.Length > 0)
				Clipboard.SetDataObject(text.Replace("\0", " "), true);
		}

		/// <summary>
		/// Asks for a byte offset (decimal, or hex with 0x or h) and selects the byte there.
		/// </summary>
		public void GoTo()
		{
			if (!this.StreamIsOk)
				return;
			string answer = GoToDialog.Ask(this.FindForm(), this.Length - 1);
			if (answer == null)
				return;
			long offset;
			if (!TryParseOffset(answer, out offset))
			{
				MessageBox.Show(this.FindForm(), "Invalid offset: " + answer, "Go to", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (offset < 0 || offset >= this.Length)
			{
				MessageBox.Show(this.FindForm(), "The offset is outside the data (0 - " + (this.Length - 1) + ").", "Go to", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			this.SelectText(offset, offset);
		}

		/// <summary>
		/// Reads an offset: decimal, or hex written 0x1F or 1Fh.
		/// </summary>
		public static bool TryParseOffset(string text, out long offset)
		{
			text = text.Trim();
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return long.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out offset);
			if (text.EndsWith("h", StringComparison.OrdinalIgnoreCase))
				return long.TryParse(text.Substring(0, text.Length - 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out offset);
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out offset);
		}

		/// <summary>
		/// Starts showing search hits (after the Apply... calls).
		/// </summary>
		public void ShowSearchResults()
		{
			this.showSearchResults = true;
			this.Invalidate();
		}

		/// <summary>
		/// Forgets the search hits.
		/// </summary>
		public void ResetSearchResults()
		{
			this.showSearchResults = false;
			this.hitStarts.Clear();
			this.hitLengths.Clear();
			this.Invalidate();
		}

		/// <summary>
		/// Sets the hits of a hex search: every location is <paramref name="length"/> bytes long. The
		/// first hit is selected.
		/// </summary>
		public void ApplyHexSearchResults(HexLocation[] locations, int length)
		{
			List<KeyValuePair<long, long>> hits = new List<KeyValuePair<long, long>>();
			if (locations != null)
			{
				foreach (HexLocation location in locations)
					hits.Add(new KeyValuePair<long, long>(location.Position, length));
			}
			this.SetHits(hits);
		}

		/// <summary>
		/// Sets the hits of a text search. The first hit is selected.
		/// </summary>
		public void ApplyBooleanSearchResults(Location[] locations)
		{
			List<KeyValuePair<long, long>> hits = new List<KeyValuePair<long, long>>();
			if (locations != null)
			{
				foreach (Location location in locations)
					hits.Add(new KeyValuePair<long, long>(location.Start, location.Length));
			}
			this.SetHits(hits);
		}

		private void SetHits(List<KeyValuePair<long, long>> hits)
		{
			hits.Sort(delegate(KeyValuePair<long, long> a, KeyValuePair<long, long> b) { return a.Key.CompareTo(b.Key); });
			this.hitStarts.Clear();
			this.hitLengths.Clear();
			foreach (KeyValuePair<long, long> hit in hits)
			{
				if (hit.Value <= 0)
					continue;
				this.hitStarts.Add(hit.Key);
				this.hitLengths.Add(hit.Value);
			}
			if (this.hitStarts.Count > 0)
				this.SelectText(this.hitStarts[0], this.hitStarts[0] + this.hitLengths[0] - 1);
			else
				this.Invalidate();
		}

		/// <summary>
		/// Selects the next search hit after the selection (or the previous one before it when
		/// <see cref="Direction"/> is Up), wrapping round at the ends.
		/// </summary>
		public void SearchNext()
		{
			if (this.hitStarts.Count == 0)
				return;

			long from = this.firstSelectedByte >= 0 ? Math.Min(this.firstSelectedByte, this.lastSelectedByte) : this.searchPosition;
			int index = -1;
			if (this.direction == SearchDirection.Down)
			{
				for (int i = 0; i < this.hitStarts.Count; i++)
				{
					if (this.hitStarts[i] > from || (this.firstSelectedByte < 0 && this.hitStarts[i] >= from))
					{
						index = i;
						break;
					}
				}
				if (index < 0)
					index = 0;
			}
			else
			{
				for (int i = this.hitStarts.Count - 1; i >= 0; i--)
				{
					if (this.hitStarts[i] < from)
					{
						index = i;
						break;
					}
				}
				if (index < 0)
					index = this.hitStarts.Count - 1;
			}
			this.SelectText(this.hitStarts[index], this.hitStarts[index] + this.hitLengths[index] - 1);
		}

		/// <summary>
		/// Lays the view out again and redraws it (after the stream or the colours changed).
		/// </summary>
		public void RefreshView()
		{
			this.BuildLines();
			this.OnResize(EventArgs.Empty);
			this.Invalidate();
		}
		#endregion

		#region Layout
		/// <summary>
		/// The area text is drawn in. Its X moves left as the view scrolls right.
		/// </summary>
		protected Rectangle VisibleRectangle()
		{
			int width = this.ClientSize.Width - (this.vScrollBar.Visible ? this.vScrollBar.Width : 0);
			return new Rectangle(-this.hScrollBar.Value, 0, Math.Max(0, width), Math.Max(0, this.ClientSize.Height));
		}

		/// <summary>
		/// Measures one character of the (fixed-width) font.
		/// </summary>
		protected void CountingCharSize()
		{
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				SizeF one = g.MeasureString("W", this.Font, PointF.Empty, StringFormat.GenericTypographic);
				this.charSize = new Size(Math.Max(1, (int)Math.Ceiling(one.Width)), Math.Max(1, this.Font.Height));
			}
		}

		/// <summary>
		/// Counts lines, visible lines and line width for the stream and the control's size.
		/// </summary>
		public virtual void CountingParameters()
		{
			this.linesCount = this.CountLines();
			this.charsInLine = this.LineWidthInChars();
			int height = this.VisibleRectangle().Height - (this.hScrollBar.Visible ? this.hScrollBar.Height : 0);
			this.visibleLinesCount = Math.Max(1, height / this.charSize.Height);
		}

		/// <summary>
		/// Lines of the whole stream.
		/// </summary>
		protected virtual long CountLines()
		{
			return this.lineStarts.Count;
		}

		/// <summary>
		/// Width of the widest line in characters.
		/// </summary>
		protected virtual int LineWidthInChars()
		{
			return MaxTextLineChars + 1;
		}

		/// <summary>
		/// Sets the vertical scroll range to the lines.
		/// </summary>
		protected virtual void BuildVerticalScrollBar()
		{
			this.vScrollBar.Minimum = 0;
			this.vScrollBar.LargeChange = Math.Max(1, this.visibleLinesCount);
			this.vScrollBar.Maximum = this.linesCount;
		}

		/// <summary>
		/// Shows the horizontal bar when a line is wider than the view.
		/// </summary>
		protected virtual void BuildHorizontalScrollBar()
		{
			int width = this.VisibleRectangle().Width + this.hScrollBar.Value;
			int needed = this.charsInLine * this.charSize.Width;
			bool visible = needed > width && this.StreamIsOk;
			if (visible)
			{
				this.hScrollBar.Minimum = 0;
				this.hScrollBar.LargeChange = Math.Max(1, width);
				this.hScrollBar.SmallChange = this.charSize.Width;
				this.hScrollBar.Maximum = needed;
			}
			else if (this.hScrollBar.Value != 0)
			{
				this.hScrollBar.Value = 0;
			}
			this.hScrollBar.Visible = visible;
		}

		/// <summary>
		/// Keeps a first visible line within the stream.
		/// </summary>
		protected void ControlVerticalValue(ref long value)
		{
			long max = Math.Max(0, this.vScrollBar.Maximum - this.visibleLinesCount + 1);
			if (value > max)
				value = max;
			if (value < 0)
				value = 0;
		}

		/// <summary>
		/// Works out the visible lines and bytes from the vertical scroll value.
		/// </summary>
		protected virtual void ChangeDrawWindow()
		{
			long value = this.vScrollBar.Value;
			this.ControlVerticalValue(ref value);
			this.vScrollBar.Value = value;
			this.firstVisibleLine = this.vScrollBar.Value;
			this.lastVisibleLine = Math.Min(this.firstVisibleLine + this.visibleLinesCount, this.linesCount);
			this.firstVisibleByte = this.LineStart(this.firstVisibleLine);
			this.lastVisibleByte = Math.Min(this.LineStart(this.lastVisibleLine) - 1, this.Length - 1);
		}

		/// <summary>
		/// First byte of a line (the stream length past the last line).
		/// </summary>
		protected virtual long LineStart(long line)
		{
			if (line < 0)
				return 0;
			if (line >= this.lineStarts.Count)
				return this.Length;
			return this.lineStarts[(int)line];
		}

		/// <summary>
		/// Line that holds a byte.
		/// </summary>
		protected virtual long LineOfByte(long position)
		{
			int index = this.lineStarts.BinarySearch(position);
			if (index < 0)
				index = ~index - 1;
			return Math.Max(0, index);
		}

		/// <summary>
		/// Scrolls so that the byte is on screen.
		/// </summary>
		protected void ScrollToByte(long position)
		{
			long line = this.LineOfByte(position);
			if (line < this.firstVisibleLine || line >= this.firstVisibleLine + this.visibleLinesCount)
			{
				long value = line - this.visibleLinesCount / 2;
				this.ControlVerticalValue(ref value);
				this.vScrollBar.Value = value;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (this.vScrollBar == null || this.charSize.Height <= 0)
				return;
			this.CountingParameters();
			this.BuildHorizontalScrollBar();
			this.CountingParameters();
			this.BuildVerticalScrollBar();
			this.ChangeDrawWindow();
			this.Invalidate();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			this.CountingCharSize();
			this.OnResize(e);
		}

		private void vScrollBar_ValueChanged(object sender, EventArgs e)
		{
			this.ChangeDrawWindow();
			this.Invalidate();
			if (this.VScrollBarChanged != null)
				this.VScrollBarChanged(this.vScrollBar.Value);
		}

		private void hScrollBar_ValueChanged(object sender, EventArgs e)
		{
			this.Invalidate();
			if (this.HScrollBarChanged != null)
				this.HScrollBarChanged(this.hScrollBar.Value);
		}

		/// <summary>
		/// Splits the stream into text lines: after each line feed, or every
		/// <see cref="MaxTextLineChars"/> characters.
		/// </summary>
		private void BuildLines()
		{
			this.lineStarts.Clear();
			long length = this.Length;
			if (length <= 0)
				return;

			int unit = CharUnit(this.textEncoding);
			byte[] newLine = this.textEncoding.GetBytes("\n");
			long maxBytes = (long)MaxTextLineChars * Math.Max(unit, this.textEncoding.IsSingleByte ? 1 : 2);
			this.lineStarts.Add(0);
			long lineStart = 0;
			long position = 0;
			const int chunk = 65536;
			byte[] previous = new byte[0];
			while (position < length)
			{
				byte[] buffer = this.reader.ReadHex(position, chunk);
				if (buffer.Length == 0)
					break;
				for (int i = 0; i + unit <= buffer.Length; i += unit)
				{
					long at = position + i;
					bool isNewLine = newLine.Length == unit;
					for (int k = 0; isNewLine && k < unit; k++)
						isNewLine = buffer[i + k] == newLine[k];
					if (isNewLine || at + unit - lineStart >= maxBytes)
					{
						lineStart = at + unit;
						if (lineStart < length)
							this.lineStarts.Add(lineStart);
					}
				}
				position += buffer.Length - (buffer.Length % unit);
				if (buffer.Length < unit)
					break;
			}
		}

		/// <summary>
		/// Bytes of the smallest character of an encoding (2 for UTF-16, 4 for UTF-32, else 1).
		/// </summary>
		private static int CharUnit(Encoding encoding)
		{
			switch (encoding.CodePage)
			{
				case 1200:
				case 1201:
					return 2;
				case 12000:
				case 12001:
					return 4;
				default:
					return 1;
			}
		}

		/// <summary>
		/// Finds the .NET encoding for a display name or key of the offered encodings, or for a
		/// name or code page; ASCII when nothing fits.
		/// </summary>
		private static Encoding ResolveEncoding(string name, EncodingItem[] items)
		{
			if (string.IsNullOrEmpty(name))
				return Encoding.ASCII;
			List<string> candidates = new List<string>();
			foreach (EncodingItem item in items)
			{
				if (item.Name == name || item.Key == name)
				{
					candidates.Add(item.Key);
					candidates.Add(item.Name);
				}
			}
			candidates.Add(name);
			foreach (string candidate in candidates)
			{
				if (string.IsNullOrEmpty(candidate))
					continue;
				try
				{
					int codePage;
					if (int.TryParse(candidate, out codePage))
						return Encoding.GetEncoding(codePage);
					return Encoding.GetEncoding(candidate);
				}
				catch (ArgumentException)
				{
				}
				catch (NotSupportedException)
				{
				}
				foreach (EncodingInfo info in Encoding.GetEncodings())
				{
					if (string.Equals(info.DisplayName, candidate, StringComparison.OrdinalIgnoreCase)
						|| string.Equals(info.Name, candidate, StringComparison.OrdinalIgnoreCase))
						return info.GetEncoding();
				}
			}
			return Encoding.ASCII;
		}

		private bool IsCurrentEncoding(EncodingItem item)
		{
			return item.Name == this.currentEncoding || item.Key == this.currentEncoding;
		}
		#endregion

		#region Coordinates
		/// <summary>
		/// Character cell under a point of the control: line within the view * charsInLine + column
		/// (columns counted from the control's left edge).
		/// </summary>
		protected long GetCharNumber(int x, int y)
		{
			int column = x / this.charSize.Width;
			long line = (y - this.VisibleRectangle().Y) / this.charSize.Height;
			if (line < 0)
				line = 0;
			if (column < 0)
				column = 0;
			if (column >= this.charsInLine)
				column = this.charsInLine - 1;
			return line * this.charsInLine + column;
		}

		/// <summary>
		/// Column and line (within the view) of a character cell number.
		/// </summary>
		protected void GetCoords(long number, out int x, out long y)
		{
			int width = Math.Max(1, this.charsInLine);
			x = (int)(number % width);
			y = number / width;
		}

		/// <summary>
		/// Column (byte within its line) and line of a byte in the hex layout.
		/// </summary>
		protected void GetCoordsView(long position, out int charPos, out long line)
		{
			charPos = (int)(position % this.bytesInLine);
			line = position / this.bytesInLine;
		}

		/// <summary>
		/// Bytes as lower-case hex pairs with a space after each.
		/// </summary>
		protected string GetHexString(byte[] bytes)
		{
			StringBuilder builder = new StringBuilder(bytes.Length * 3);
			foreach (byte b in bytes)
			{
				builder.Append(b.ToString("x2"));
				builder.Append(' ');
			}
			return builder.ToString();
		}

		/// <summary>
		/// Bytes as one character each: printable ASCII as is, anything else as a dot.
		/// </summary>
		protected string GetBinaryString(byte[] bytes)
		{
			char[] chars = new char[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
				chars[i] = bytes[i] >= 0x20 && bytes[i] < 0x7F ? (char)bytes[i] : '.';
			return new string(chars);
		}

		/// <summary>
		/// Text and background brushes of a line's position column.
		/// </summary>
		protected void GetPositionBrushes(long line, out Brush charBrush, out Brush backBrush)
		{
			charBrush = this.positionCharBrush;
			backBrush = this.positionBackBrush;
		}

		/// <summary>
		/// Whether a byte lies in the selection.
		/// </summary>
		protected bool IsSelected(long position)
		{
			if (this.firstSelectedByte < 0 || this.lastSelectedByte < 0)
				return false;
			return position >= Math.Min(this.firstSelectedByte, this.lastSelectedByte)
				&& position <= Math.Max(this.firstSelectedByte, this.lastSelectedByte);
		}

		/// <summary>
		/// Whether a byte lies in a shown search hit.
		/// </summary>
		protected bool IsHighlighted(long position)
		{
			if (!this.showSearchResults || this.hitStarts.Count == 0)
				return false;
			int index = this.hitStarts.BinarySearch(position);
			if (index >= 0)
				return true;
			index = ~index - 1;
			for (int i = index; i >= 0 && i > index - 4; i--)
			{
				if (position < this.hitStarts[i] + this.hitLengths[i])
					return true;
			}
			return false;
		}

		private void CreateBrushes()
		{
			this.charBrush = new SolidBrush(this.charColor);
			this.backBrush = new SolidBrush(this.BackColor);
			this.selectionCharBrush = new SolidBrush(this.selectionCharColor);
			this.selectionBackBrush = new SolidBrush(this.selectionBackColor);
			this.positionCharBrush = new SolidBrush(this.positionCharColor);
			this.positionBackBrush = new SolidBrush(this.positionBackColor);
			this.highlightBackBrush = new SolidBrush(this.highlightBackColor);
			this.Invalidate();
		}
		#endregion

		#region Painting
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle client = this.ClientRectangle;
			if (client.Width <= 0 || client.Height <= 0)
				return;
			using (Bitmap buffer = new Bitmap(client.Width, client.Height))
			{
				Graphics g = Graphics.FromImage(buffer);
				try
				{
					g.FillRectangle(this.backBrush, client);
					if (this.StreamIsOk)
						this.DrawContent(g);
				}
				finally
				{
					g.Dispose();
				}
				e.Graphics.DrawImageUnscaled(buffer, 0, 0);
			}
		}

		/// <summary>
		/// Draws the visible part of the stream.
		/// </summary>
		protected virtual void DrawContent(Graphics g)
		{
			this.DrawStringAsText(g);
		}

		/// <summary>
		/// Draws the stream as hex (overridden by the hex view).
		/// </summary>
		protected virtual void DrawStringAsByte(Graphics e)
		{
		}

		/// <summary>
		/// Draws the visible text lines, with the selection and the search hits behind them.
		/// </summary>
		protected virtual void DrawStringAsText(Graphics g)
		{
			Rectangle area = this.VisibleRectangle();
			for (long line = this.firstVisibleLine; line < this.lastVisibleLine; line++)
			{
				long start = this.LineStart(line);
				long end = this.LineStart(line + 1);
				List<long> charBytes;
				string text = this.DecodeLine(start, end, out charBytes);
				int y = area.Y + (int)(line - this.firstVisibleLine) * this.charSize.Height;
				for (int i = 0; i < text.Length; i++)
				{
					int x = area.X + 2 + i * this.charSize.Width;
					if (x > area.Right || x + this.charSize.Width < 0)
						continue;
					long position = charBytes[i];
					Brush brush = this.charBrush;
					if (this.IsSelected(position))
					{
						g.FillRectangle(this.selectionBackBrush, x, y, this.charSize.Width, this.charSize.Height);
						brush = this.selectionCharBrush;
					}
					else if (this.IsHighlighted(position))
					{
						g.FillRectangle(this.highlightBackBrush, x, y, this.charSize.Width, this.charSize.Height);
					}
					g.DrawString(text[i].ToString(), this.Font, brush, x, y, StringFormat.GenericTypographic);
				}
			}
		}

		/// <summary>
		/// Decodes the bytes of a line and gives, for each character shown, its first byte. Line
		/// ends are dropped; control characters are shown as dots.
		/// </summary>
		protected string DecodeLine(long start, long end, out List<long> charBytes)
		{
			charBytes = new List<long>();
			StringBuilder builder = new StringBuilder();
			if (end <= start)
				return string.Empty;
			byte[] bytes = this.reader.ReadHex(start, (int)Math.Min(end - start, int.MaxValue));
			Decoder decoder = this.textEncoding.GetDecoder();
			char[] chars = new char[8];
			int charStart = 0;
			for (int k = 0; k < bytes.Length; k++)
			{
				int count = decoder.GetChars(bytes, k, 1, chars, 0, k == bytes.Length - 1);
				for (int c = 0; c < count; c++)
				{
					char ch = chars[c];
					if (ch == '\n' || ch == '\r')
						continue;
					if (ch == '\t')
						ch = ' ';
					else if (char.IsControl(ch))
						ch = '.';
					builder.Append(ch);
					charBytes.Add(start + charStart);
				}
				if (count > 0)
					charStart = k + 1;
			}
			return builder.ToString();
		}
		#endregion

		#region Mouse and keys
		/// <summary>
		/// The byte under a point, or -1.
		/// </summary>
		protected virtual long ByteAt(int x, int y)
		{
			if (!this.StreamIsOk)
				return -1;
			Rectangle area = this.VisibleRectangle();
			long line = this.firstVisibleLine + Math.Max(0, (y - area.Y)) / this.charSize.Height;
			if (line >= this.linesCount)
				line = this.linesCount - 1;
			long start = this.LineStart(line);
			long end = this.LineStart(line + 1);
			List<long> charBytes;
			this.DecodeLine(start, end, out charBytes);
			int column = (x - area.X - 2) / this.charSize.Width;
			if (charBytes.Count == 0)
				return Math.Min(start, this.Length - 1);
			if (column < 0)
				column = 0;
			if (column >= charBytes.Count)
				return Math.Min(end - 1, this.Length - 1);
			return charBytes[column];
		}

		/// <summary>
		/// The last byte of the character that starts at the byte: in a multi-byte code page a
		/// drag forward takes the whole character under the mouse.
		/// </summary>
		protected virtual long LastByteOfChar(long position)
		{
			Decoder decoder = this.textEncoding.GetDecoder();
			char[] chars = new char[8];
			long last = position;
			while (last < this.Length - 1 && decoder.GetChars(this.reader.ReadHex(last, 1), 0, 1, chars, 0, false) == 0)
				last++;
			return last;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!this.StreamIsOk)
				return;
			this.Focus();
			if (e.Button == MouseButtons.Left)
			{
				long position = this.ByteAt(e.X, e.Y);
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift && this.firstSelectedByte >= 0)
				{
					this.lastSelectedByte = position;
				}
				else
				{
					this.firstSelectedByte = position;
					this.lastSelectedByte = position;
				}
				this.isNowSelect = true;
				this.Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!this.isNowSelect || !this.StreamIsOk)
				return;
			if (e.Y < 0 && this.vScrollBar.Value > 0)
				this.vScrollBar.Value = this.vScrollBar.Value - 1;
			else if (e.Y > this.ClientSize.Height && this.vScrollBar.Value < this.vScrollBar.Maximum)
				this.vScrollBar.Value = this.vScrollBar.Value + 1;
			long position = this.ByteAt(e.X, Math.Max(0, Math.Min(e.Y, this.ClientSize.Height - 1)));
			this.lastSelectedByte = position < this.firstSelectedByte ? position : this.LastByteOfChar(position);
			this.Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Right && this.contextMenu != null)
				this.ShowContextMenu(e);
			if (!this.isNowSelect)
				return;
			this.isNowSelect = false;
			this.nowSelectType = CurrentSelection.None;
			this.OnSelectionChanged();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			long value = this.vScrollBar.Value - e.Delta / 40;
			this.ControlVerticalValue(ref value);
			this.vScrollBar.Value = value;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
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
			long value = this.vScrollBar.Value;
			switch (e.KeyCode)
			{
				case Keys.Up:
					value--;
					break;
				case Keys.Down:
					value++;
					break;
				case Keys.PageUp:
					value -= this.visibleLinesCount;
					break;
				case Keys.PageDown:
					value += this.visibleLinesCount;
					break;
				case Keys.Home:
					if (e.Control)
						value = 0;
					break;
				case Keys.End:
					if (e.Control)
						value = this.linesCount;
					break;
				case Keys.C:
					if (e.Control)
						this.CopyToClipboard();
					return;
				case Keys.A:
					if (e.Control)
						this.menuSelectAll_Click(this, EventArgs.Empty);
					return;
				default:
					return;
			}
			this.ControlVerticalValue(ref value);
			this.vScrollBar.Value = value;
		}

		/// <summary>
		/// Raises <see cref="SelectionChanged"/> with the selection in order.
		/// </summary>
		protected void OnSelectionChanged()
		{
			if (this.SelectionChanged == null)
				return;
			Selection selection = Selection.Empty;
			if (this.firstSelectedByte >= 0 && this.lastSelectedByte >= 0)
				selection = new Selection(Math.Min(this.firstSelectedByte, this.lastSelectedByte), Math.Max(this.firstSelectedByte, this.lastSelectedByte));
			this.SelectionChanged(selection);
		}
		#endregion

		/// <summary>
		/// The small dialog of <see cref="GoTo"/>.
		/// </summary>
		private class GoToDialog : Form
		{
			private TextBox textBox;

			private GoToDialog(long last)
			{
				Label label = new Label();
				label.Text = "Offset (0 - " + last + ", hex as 0x...):";
				label.Location = new Point(8, 10);
				label.Size = new Size(260, 16);
				this.textBox = new TextBox();
				this.textBox.Location = new Point(8, 30);
				this.textBox.Size = new Size(260, 20);
				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.Location = new Point(112, 60);
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.Location = new Point(193, 60);
				this.Text = "Go to";
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
				this.MinimizeBox = false;
				this.MaximizeBox = false;
				this.ShowInTaskbar = false;
				this.StartPosition = FormStartPosition.CenterParent;
				this.ClientSize = new Size(276, 92);
				this.AcceptButton = ok;
				this.CancelButton = cancel;
				this.Controls.AddRange(new Control[] { label, this.textBox, ok, cancel });
			}

			public static string Ask(IWin32Window owner, long last)
			{
				using (GoToDialog dialog = new GoToDialog(last))
				{
					if (dialog.ShowDialog(owner) != DialogResult.OK)
						return null;
					return dialog.textBox.Text;
				}
			}
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls
{
	/// <summary>
	/// Shows the bytes of a stream as hex: the position of each line, 16 bytes as hex pairs and the
	/// same bytes as characters. Selection, search hits and scrolling are those of
	/// <see cref="StreamTextView"/>.
	/// </summary>
	/// <remarks>
	/// Built-in context menu items (callers use them by index): 0 Copy text, 1 Copy hex, 2 Clear
	/// selection, 3 Select all, 4 -, 5 Go to, 6 -.
	/// </remarks>
	public class StreamHexView : StreamTextView
	{
		/// <summary>Characters of the position column, with its margin.</summary>
		private const int PositionChars = 10;
		/// <summary>Characters of one byte in the hex area.</summary>
		private const int HexCellChars = 3;

		public StreamHexView() : base()
		{
		}

		protected override void BuildContextMenu(ContextMenu menu)
		{
			menu.MenuItems.Add(new MenuItem("Copy text", new EventHandler(this.menuHexCopyText_Click)));
			menu.MenuItems.Add(new MenuItem("Copy hex", new EventHandler(this.menuCopyHex_Click)));
			menu.MenuItems.Add(new MenuItem("Clear selection", new EventHandler(this.menuClearSelection_Click)));
			menu.MenuItems.Add(new MenuItem("Select all", new EventHandler(this.menuSelectAll_Click)));
			menu.MenuItems.Add(new MenuItem("-"));
			menu.MenuItems.Add(new MenuItem("Go to...", new EventHandler(this.menuGoTo_Click)));
			menu.MenuItems.Add(new MenuItem("-"));
		}

		/// <summary>
		/// Copy text gives the selection as text, as the text view copies it.
		/// </summary>
		private void menuHexCopyText_Click(object sender, EventArgs e)
		{
			base.CopyToClipboard();
		}

		/// <summary>
		/// Copies the selection to the clipboard as hex pairs.
		/// </summary>
		public override void CopyToClipboard()
		{
			string text = this.GetSelectedHex().TrimEnd();
			if (this.BigSymbols)
				text = text.ToUpperInvariant();
			if (text.Length > 0)
				Clipboard.SetDataObject(text, true);
		}

		private int HexStartChar
		{
			get { return PositionChars; }
		}

		private int BinaryStartChar
		{
			get { return PositionChars + this.bytesInLine * HexCellChars + 1; }
		}

		protected override long CountLines()
		{
			return (this.Length + this.bytesInLine - 1) / this.bytesInLine;
		}

		protected override int LineWidthInChars()
		{
			return this.BinaryStartChar + this.bytesInLine + 1;
		}

		protected override long LineStart(long line)
		{
			if (line < 0)
				return 0;
			return Math.Min(line * this.bytesInLine, this.Length);
		}

		protected override long LineOfByte(long position)
		{
			return Math.Max(0, position) / this.bytesInLine;
		}

		protected override void DrawContent(Graphics g)
		{
			this.DrawStringAsByte(g);
		}

		/// <summary>
		/// Draws the visible lines: position, hex pairs and characters, with the selection and the
		/// search hits behind them.
		/// </summary>
		protected override void DrawStringAsByte(Graphics e)
		{
			try
			{
				Rectangle area = this.VisibleRectangle();
				int width = this.charSize.Width;
				int height = this.charSize.Height;
				int left = area.X + 2;
				for (long line = this.firstVisibleLine; line < this.lastVisibleLine; line++)
				{
					long start = line * this.bytesInLine;
					byte[] bytes = this.Reader.ReadHex(start, this.bytesInLine);
					if (bytes.Length == 0)
						break;
					int y = area.Y + (int)(line - this.firstVisibleLine) * height;

					Brush positionChar, positionBack;
					this.GetPositionBrushes(line, out positionChar, out positionBack);
					e.FillRectangle(positionBack, left, y, (PositionChars - 1) * width, height);
					e.DrawString(start.ToString(this.BigSymbols ? "X8" : "x8"), this.Font, positionChar, left, y, StringFormat.GenericTypographic);

					string hex = this.GetHexString(bytes);
					if (this.BigSymbols)
						hex = hex.ToUpperInvariant();
					string binary = this.GetBinaryString(bytes);
					for (int j = 0; j < bytes.Length; j++)
					{
						long position = start + j;
						int hexX = left + (this.HexStartChar + j * HexCellChars) * width;
						int binaryX = left + (this.BinaryStartChar + j) * width;
						Brush brush = this.charBrush;
						if (this.IsSelected(position))
						{
							int cellWidth = (this.IsSelected(position + 1) && j < bytes.Length - 1) ? HexCellChars * width : 2 * width;
							e.FillRectangle(this.selectionBackBrush, hexX, y, cellWidth, height);
							e.FillRectangle(this.selectionBackBrush, binaryX, y, width, height);
							brush = this.selectionCharBrush;
						}
						else if (this.IsHighlighted(position))
						{
							int cellWidth = (this.IsHighlighted(position + 1) && j < bytes.Length - 1) ? HexCellChars * width : 2 * width;
							e.FillRectangle(this.highlightBackBrush, hexX, y, cellWidth, height);
							e.FillRectangle(this.highlightBackBrush, binaryX, y, width, height);
						}
						e.DrawString(hex.Substring(j * 3, 2), this.Font, brush, hexX, y, StringFormat.GenericTypographic);
						e.DrawString(binary[j].ToString(), this.Font, brush, binaryX, y, StringFormat.GenericTypographic);
					}
				}
			}
			catch (Exception ex)
			{
				throw new DrawHexViewException("Error during drawing of control", ex);
			}
		}

		/// <summary>
		/// A drag in the hex view ends on the byte under the mouse.
		/// </summary>
		protected override long LastByteOfChar(long position)
		{
			return position;
		}

		/// <summary>
		/// The byte under a point: in the hex area by its pair, in the character area by its
		/// character; left of the bytes the first byte of the line, between the areas the last.
		/// </summary>
		protected override long ByteAt(int x, int y)
		{
			if (!this.StreamIsOk)
				return -1;
			Rectangle area = this.VisibleRectangle();
			long line = this.firstVisibleLine + Math.Max(0, y - area.Y) / this.charSize.Height;
			int column = (x - area.X - 2) / this.charSize.Width;
			int index;
			if (column >= this.BinaryStartChar)
				index = column - this.BinaryStartChar;
			else if (column >= this.HexStartChar)
				index = (column - this.HexStartChar) / HexCellChars;
			else
				index = 0;
			index = Math.Max(0, Math.Min(index, this.bytesInLine - 1));
			long position = line * this.bytesInLine + index;
			return Math.Max(0, Math.Min(position, this.Length - 1));
		}
	}
}

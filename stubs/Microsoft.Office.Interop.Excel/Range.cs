// Stand-in for Microsoft.Office.Interop.Excel (the Excel COM host, not available here): a
// rectangle of cells on a Worksheet (1-based rows and columns) with the members ExcelReport calls.
using System;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
	public class Range
	{
		private enum CountMode { Cells, Rows, Columns }

		private Worksheet sheet_;
		private int row_;
		private int column_;
		private int lastRow_;
		private int lastColumn_;
		private CountMode mode_ = CountMode.Cells;

		internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn)
		{
			sheet_ = sheet;
			row_ = row;
			column_ = column;
			lastRow_ = lastRow;
			lastColumn_ = lastColumn;
		}

		private Range(Range range, CountMode mode)
			: this(range.sheet_, range.row_, range.column_, range.lastRow_, range.lastColumn_)
		{
			mode_ = mode;
		}

		public int Row
		{
			get { return row_; }
		}

		public int Column
		{
			get { return column_; }
		}

		internal int LastRow
		{
			get { return lastRow_; }
		}

		internal int LastColumn
		{
			get { return lastColumn_; }
		}

		/// <summary>
		/// The cell at row and column counted from this range's top left corner (1-based); setting
		/// it writes the value into that cell.
		/// </summary>
		public object this[object RowIndex, object ColumnIndex]
		{
			get
			{
				int row = row_ + Convert.ToInt32(RowIndex) - 1;
				int column = column_ + Convert.ToInt32(ColumnIndex) - 1;
				return new Range(sheet_, row, column, row, column);
			}
			set
			{
				sheet_.SetValue(row_ + Convert.ToInt32(RowIndex) - 1, column_ + Convert.ToInt32(ColumnIndex) - 1, value);
			}
		}

		public Range Columns
		{
			get { return new Range(this, CountMode.Columns); }
		}

		public Range Rows
		{
			get { return new Range(this, CountMode.Rows); }
		}

		public int Count
		{
			get
			{
				switch (mode_)
				{
					case CountMode.Rows: return lastRow_ - row_ + 1;
					case CountMode.Columns: return lastColumn_ - column_ + 1;
					default: return (lastRow_ - row_ + 1) * (lastColumn_ - column_ + 1);
				}
			}
		}

		public Font Font
		{
			get { return new Font(this); }
		}

		public Interior Interior
		{
			get { return new Interior(this); }
		}

		public Borders Borders
		{
			get { return new Borders(this); }
		}

		public object Select()
		{
			sheet_.Select(row_, column_);
			return true;
		}

		/// <summary>
		/// Width of the first column in characters; setting it sets every column of the range.
		/// </summary>
		public object ColumnWidth
		{
			get { return sheet_.Sheet.GetColumnWidth(column_ - 1) / 256.0; }
			set
			{
				int width = (int)(Convert.ToDouble(value) * 256);
				for (int c = column_; c <= lastColumn_; c++)
				{
					sheet_.Sheet.SetColumnWidth(c - 1, width);
				}
			}
		}

		public object WrapText
		{
			set
			{
				bool wrap = Convert.ToBoolean(value);
				ForEachCell(delegate(CellFormat format, int r, int c) { format.Wrap = wrap; });
			}
		}

		/// <summary>
		/// Widens or narrows each column of the range to its longest text in the range.
		/// </summary>
		public object AutoFit()
		{
			int lastRow = Math.Min(lastRow_, sheet_.Sheet.LastRowNum + 1);
			for (int c = column_; c <= lastColumn_; c++)
			{
				int longest = 0;
				for (int r = row_; r <= lastRow; r++)
				{
					foreach (string line in sheet_.GetText(r, c).Split('\n'))
					{
						longest = Math.Max(longest, line.Length);
					}
				}
				if (longest > 0)
				{
					sheet_.Sheet.SetColumnWidth(c - 1, Math.Min(255, longest + 2) * 256);
				}
			}
			return true;
		}

		/// <summary>
		/// Draws the outline of the range.
		/// </summary>
		public object BorderAround(object LineStyle, XlBorderWeight Weight, XlColorIndex ColorIndex, object Color)
		{
			BorderStyle style = Border.ToStyle(LineStyle, Weight);
			ForEachCell(delegate(CellFormat format, int r, int c)
			{
				if (r == row_) format.Top = style;
				if (r == lastRow_) format.Bottom = style;
				if (c == column_) format.Left = style;
				if (c == lastColumn_) format.Right = style;
			});
			return true;
		}

		internal delegate void FormatAction(CellFormat format, int row, int column);

		internal void ForEachCell(FormatAction action)
		{
			for (int r = row_; r <= lastRow_; r++)
			{
				for (int c = column_; c <= lastColumn_; c++)
				{
					action(sheet_.GetFormat(r, c), r, c);
				}
			}
		}
	}

	public class Font
	{
		private Range range_;

		internal Font(Range range)
		{
			range_ = range;
		}

		public object Bold
		{
			set
			{
				bool bold = Convert.ToBoolean(value);
				range_.ForEachCell(delegate(CellFormat format, int r, int c) { format.Bold = bold; });
			}
		}

		public object Size
		{
			set
			{
				double size = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
				range_.ForEachCell(delegate(CellFormat format, int r, int c) { format.FontSize = size; });
			}
		}
	}

	public class Interior
	{
		private Range range_;

		internal Interior(Range range)
		{
			range_ = range;
		}

		/// <summary>
		/// Fill colour as Excel gives it, 0xBBGGRR.
		/// </summary>
		public object Color
		{
			set
			{
				int color = Convert.ToInt32(value);
				range_.ForEachCell(delegate(CellFormat format, int r, int c) { format.Color = color; });
			}
		}
	}

	public class Borders
	{
		private Range range_;

		internal Borders(Range range)
		{
			range_ = range;
		}

		public Border this[XlBordersIndex Index]
		{
			get { return new Border(range_, Index); }
		}
	}

	/// <summary>
	/// One kind of edge of a range: the inside lines set both neighbouring cell sides.
	/// </summary>
	public class Border
	{
		private Range range_;
		private XlBordersIndex index_;

		internal Border(Range range, XlBordersIndex index)
		{
			range_ = range;
			index_ = index;
		}

		internal static BorderStyle ToStyle(object lineStyle, XlBorderWeight weight)
		{
			if (lineStyle != null && Convert.ToInt32(lineStyle) == (int)XlLineStyle.xlLineStyleNone)
			{
				return BorderStyle.None;
			}
			switch (weight)
			{
				case XlBorderWeight.xlHairline: return BorderStyle.Hair;
				case XlBorderWeight.xlMedium: return BorderStyle.Medium;
				case XlBorderWeight.xlThick: return BorderStyle.Thick;
				default: return BorderStyle.Thin;
			}
		}

		public object LineStyle
		{
			set { Apply(ToStyle(value, XlBorderWeight.xlThin)); }
		}

		public object Weight
		{
			set { Apply(ToStyle(XlLineStyle.xlContinuous, (XlBorderWeight)Convert.ToInt32(value))); }
		}

		private void Apply(BorderStyle style)
		{
			int row = range_.Row, column = range_.Column, lastRow = range_.LastRow, lastColumn = range_.LastColumn;
			range_.ForEachCell(delegate(CellFormat format, int r, int c)
			{
				switch (index_)
				{
					case XlBordersIndex.xlInsideVertical:
						if (c > column) format.Left = style;
						if (c < lastColumn) format.Right = style;
						break;
					case XlBordersIndex.xlInsideHorizontal:
						if (r > row) format.Top = style;
						if (r < lastRow) format.Bottom = style;
						break;
					case XlBordersIndex.xlEdgeLeft:
						if (c == column) format.Left = style;
						break;
					case XlBordersIndex.xlEdgeRight:
						if (c == lastColumn) format.Right = style;
						break;
					case XlBordersIndex.xlEdgeTop:
						if (r == row) format.Top = style;
						break;
					case XlBordersIndex.xlEdgeBottom:
						if (r == lastRow) format.Bottom = style;
						break;
				}
			});
		}
	}
}

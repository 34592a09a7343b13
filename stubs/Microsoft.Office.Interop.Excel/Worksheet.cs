// Stand-in for Microsoft.Office.Interop.Excel (the Excel COM host, not available here): a worksheet
// over an NPOI sheet. Values go into the sheet at once; fonts, borders, fills and wrapping are
// collected per cell and turned into shared NPOI styles when the workbook is saved.
using System;
using System.Collections.Generic;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
	public class Worksheet
	{
		private Workbook workbook_;
		private ISheet sheet_;
		private Dictionary<long, CellFormat> formats_ = new Dictionary<long, CellFormat>();
		private int selectedRow_ = 1;
		private int selectedColumn_ = 1;
		private bool frozen_ = false;

		internal Worksheet(Workbook workbook, ISheet sheet)
		{
			workbook_ = workbook;
			sheet_ = sheet;
		}

		internal ISheet Sheet
		{
			get { return sheet_; }
		}

		public Application Application
		{
			get { return workbook_.Application; }
		}

		public string Name
		{
			get { return sheet_.SheetName; }
			set { workbook_.Book.SetSheetName(workbook_.Book.GetSheetIndex(sheet_), value); }
		}

		/// <summary>
		/// All cells of the sheet; Cells[row, column] (1-based) is one cell.
		/// </summary>
		public Range Cells
		{
			get { return new Range(this, 1, 1, 65536, 256); }
		}

		/// <summary>
		/// The rectangle between two cells given as ranges.
		/// </summary>
		public Range get_Range(object Cell1, object Cell2)
		{
			Range first = (Range)Cell1;
			Range second = Cell2 == null || Cell2 == System.Reflection.Missing.Value ? first : (Range)Cell2;
			return new Range(this,
				Math.Min(first.Row, second.Row), Math.Min(first.Column, second.Column),
				Math.Max(first.LastRow, second.LastRow), Math.Max(first.LastColumn, second.LastColumn));
		}

		/// <summary>
		/// The rectangle from the first to the last row and column holding a cell.
		/// </summary>
		public Range UsedRange
		{
			get
			{
				int firstRow = int.MaxValue, lastRow = 0, firstColumn = int.MaxValue, lastColumn = 0;
				for (int r = sheet_.FirstRowNum; r <= sheet_.LastRowNum; r++)
				{
					IRow row = sheet_.GetRow(r);
					if (row == null || row.LastCellNum <= 0)
					{
						continue;
					}
					firstRow = Math.Min(firstRow, r + 1);
					lastRow = Math.Max(lastRow, r + 1);
					firstColumn = Math.Min(firstColumn, row.FirstCellNum + 1);
					lastColumn = Math.Max(lastColumn, (int)row.LastCellNum);
				}
				if (lastRow == 0)
				{
					return new Range(this, 1, 1, 1, 1);
				}
				return new Range(this, firstRow, firstColumn, lastRow, lastColumn);
			}
		}

		public void Activate()
		{
			workbook_.Activate(this);
		}

		internal bool Frozen
		{
			get { return frozen_; }
		}

		internal void Select(int row, int column)
		{
			selectedRow_ = row;
			selectedColumn_ = column;
		}

		internal void Freeze(bool freeze)
		{
			frozen_ = freeze;
			if (freeze)
			{
				sheet_.CreateFreezePane(selectedColumn_ - 1, selectedRow_ - 1);
			}
			else
			{
				sheet_.CreateFreezePane(0, 0);
			}
		}

		internal ICell GetCell(int row, int column, bool create)
		{
			IRow sheetRow = sheet_.GetRow(row - 1);
			if (sheetRow == null)
			{
				if (!create)
				{
					return null;
				}
				sheetRow = sheet_.CreateRow(row - 1);
			}
			ICell cell = sheetRow.GetCell(column - 1);
			if (cell == null && create)
			{
				cell = sheetRow.CreateCell(column - 1);
			}
			return cell;
		}

		internal void SetValue(int row, int column, object value)
		{
			ICell cell = GetCell(row, column, true);
			if (value == null)
			{
				cell.SetCellValue((string)null);
			}
			else if (value is double || value is int || value is long || value is float || value is decimal)
			{
				cell.SetCellValue(Convert.ToDouble(value));
			}
			else if (value is bool)
			{
				cell.SetCellValue((bool)value);
			}
			else
			{
				cell.SetCellValue(value.ToString());
			}
		}

		internal string GetText(int row, int column)
		{
			ICell cell = GetCell(row, column, false);
			return cell == null ? string.Empty : cell.ToString();
		}

		internal CellFormat GetFormat(int row, int column)
		{
			long key = ((long)row << 16) | (long)column;
			CellFormat format;
			if (!formats_.TryGetValue(key, out format))
			{
				format = new CellFormat();
				formats_[key] = format;
			}
			return format;
		}

		internal void ApplyFormats()
		{
			foreach (KeyValuePair<long, CellFormat> pair in formats_)
			{
				int row = (int)(pair.Key >> 16);
				int column = (int)(pair.Key & 0xFFFF);
				GetCell(row, column, true).CellStyle = workbook_.GetStyle(pair.Value);
			}
		}
	}

	/// <summary>
	/// Formatting collected for one cell.
	/// </summary>
	internal class CellFormat
	{
		public bool Bold;
		public double FontSize;
		public BorderStyle Left = BorderStyle.None;
		public BorderStyle Right = BorderStyle.None;
		public BorderStyle Top = BorderStyle.None;
		public BorderStyle Bottom = BorderStyle.None;
		public int Color = -1;
		public bool Wrap;

		public string Key
		{
			get
			{
				return string.Join("|", new string[] { Bold.ToString(), FontSize.ToString(), Left.ToString(), Right.ToString(),
					Top.ToString(), Bottom.ToString(), Color.ToString(), Wrap.ToString() });
			}
		}
	}
}

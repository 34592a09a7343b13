// Stand-in for Microsoft.Office.Interop.Excel (the Excel COM host, not available here): a workbook
// kept as an NPOI HSSFWorkbook and saved as a real .xls file.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
	public class Workbook
	{
		private Application application_;
		private HSSFWorkbook book_ = new HSSFWorkbook();
		private Sheets sheets_;
		private Worksheet activeSheet_;
		private Dictionary<string, NPOI.SS.UserModel.ICellStyle> styles_ = new Dictionary<string, NPOI.SS.UserModel.ICellStyle>();

		internal Workbook(Application application)
		{
			application_ = application;
			sheets_ = new Sheets(this);
			activeSheet_ = sheets_.Create(null);
		}

		internal Application Application
		{
			get { return application_; }
		}

		internal HSSFWorkbook Book
		{
			get { return book_; }
		}

		public object ActiveSheet
		{
			get { return activeSheet_; }
		}

		internal void Activate(Worksheet sheet)
		{
			activeSheet_ = sheet;
			book_.SetActiveSheet(book_.GetSheetIndex(sheet.Sheet));
			book_.SetSelectedTab(book_.GetSheetIndex(sheet.Sheet));
		}

		public Sheets Sheets
		{
			get { return sheets_; }
		}

		/// <summary>
		/// Writes the workbook to Filename as an Excel 97-2003 workbook; the other arguments are
		/// accepted as Excel takes them and not used.
		/// </summary>
		public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
			object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
			object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
		{
			foreach (Worksheet sheet in sheets_)
			{
				sheet.ApplyFormats();
			}
			using (FileStream stream = new FileStream((string)Filename, FileMode.Create, FileAccess.Write))
			{
				book_.Write(stream);
			}
		}

		public void Close(object SaveChanges, object Filename, object RouteWorkbook)
		{
			book_.Close();
		}

		/// <summary>
		/// One NPOI style per distinct format, since an .xls file holds only about 4000 styles.
		/// </summary>
		internal NPOI.SS.UserModel.ICellStyle GetStyle(CellFormat format)
		{
			string key = format.Key;
			NPOI.SS.UserModel.ICellStyle style;
			if (!styles_.TryGetValue(key, out style))
			{
				style = book_.CreateCellStyle();
				if (format.Bold || format.FontSize > 0)
				{
					NPOI.SS.UserModel.IFont font = book_.CreateFont();
					font.IsBold = format.Bold;
					if (format.FontSize > 0)
					{
						font.FontHeightInPoints = format.FontSize;
					}
					style.SetFont(font);
				}
				style.BorderLeft = format.Left;
				style.BorderRight = format.Right;
				style.BorderTop = format.Top;
				style.BorderBottom = format.Bottom;
				if (format.Color >= 0)
				{
					HSSFPalette palette = book_.GetCustomPalette();
					// Excel colours are BGR: 0xCCFFFF is red FF, green FF, blue CC.
					NPOI.HSSF.Util.HSSFColor color = palette.FindSimilarColor((byte)(format.Color & 0xFF),
						(byte)((format.Color >> 8) & 0xFF), (byte)((format.Color >> 16) & 0xFF));
					style.FillForegroundColor = color.Indexed;
					style.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
				}
				style.WrapText = format.Wrap;
				styles_[key] = style;
			}
			return style;
		}
	}

	public class Sheets : IEnumerable<Worksheet>
	{
		private Workbook workbook_;
		private List<Worksheet> list_ = new List<Worksheet>();
		private int created_ = 0;

		internal Sheets(Workbook workbook)
		{
			workbook_ = workbook;
		}

		internal Worksheet Create(Worksheet after)
		{
			created_++;
			Worksheet sheet = new Worksheet(workbook_, workbook_.Book.CreateSheet("Sheet" + created_));
			int position = after == null ? list_.Count : list_.IndexOf(after) + 1;
			list_.Insert(position, sheet);
			workbook_.Book.SetSheetOrder(sheet.Name, position);
			return sheet;
		}

		/// <summary>
		/// Adds count new sheets after the given one (or at the end) and makes the last one
		/// active; returns it.
		/// </summary>
		public object Add(object Before, object After, object Count, object Type)
		{
			int count = Count is int ? (int)Count : 1;
			Worksheet after = After as Worksheet;
			Worksheet sheet = null;
			for (int i = 0; i < count; i++)
			{
				sheet = Create(after);
				after = sheet;
			}
			workbook_.Activate(sheet);
			return sheet;
		}

		/// <summary>
		/// A sheet by its name or by its 1-based position.
		/// </summary>
		public object this[object Index]
		{
			get
			{
				if (Index is int)
				{
					return list_[(int)Index - 1];
				}
				string name = Index as string;
				foreach (Worksheet sheet in list_)
				{
					if (sheet.Name == name)
					{
						return sheet;
					}
				}
				throw new ArgumentException("No sheet named " + name);
			}
		}

		public int Count
		{
			get { return list_.Count; }
		}

		public IEnumerator<Worksheet> GetEnumerator()
		{
			return list_.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return list_.GetEnumerator();
		}
	}
}

// Stand-in for Microsoft.Office.Interop.Excel (the Excel COM host, not available here): the
// application object with the members ExcelReport calls. Workbooks are written with NPOI's HSSF
// as real Excel 97-2003 (.xls, BIFF8) files.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
	public class Application
	{
		private Workbooks workbooks_;
		private Window activeWindow_;
		private XlReferenceStyle referenceStyle_ = XlReferenceStyle.xlA1;

		public Application()
		{
			workbooks_ = new Workbooks(this);
			activeWindow_ = new Window(this);
		}

		/// <summary>
		/// Kept for callers; cells are addressed by row and column numbers either way.
		/// </summary>
		public XlReferenceStyle ReferenceStyle
		{
			get { return referenceStyle_; }
			set { referenceStyle_ = value; }
		}

		public Workbooks Workbooks
		{
			get { return workbooks_; }
		}

		/// <summary>
		/// The window of the active sheet of the last workbook added.
		/// </summary>
		public Window ActiveWindow
		{
			get { return activeWindow_; }
		}

		internal Workbook ActiveWorkbook
		{
			get { return workbooks_.Last; }
		}

		public void Quit()
		{
			workbooks_.Clear();
		}
	}

	public class ApplicationClass : Application
	{
	}

	public class Workbooks
	{
		private Application application_;
		private List<Workbook> list_ = new List<Workbook>();

		internal Workbooks(Application application)
		{
			application_ = application;
		}

		/// <summary>
		/// A new workbook with one empty sheet, which is its active sheet. The template is ignored.
		/// </summary>
		public Workbook Add(object template)
		{
			Workbook workbook = new Workbook(application_);
			list_.Add(workbook);
			return workbook;
		}

		internal Workbook Last
		{
			get { return list_.Count > 0 ? list_[list_.Count - 1] : null; }
		}

		internal void Clear()
		{
			list_.Clear();
		}
	}

	/// <summary>
	/// Sheet view settings; they act on the active sheet of the active workbook.
	/// </summary>
	public class Window
	{
		private Application application_;

		internal Window(Application application)
		{
			application_ = application;
		}

		private Worksheet ActiveSheet
		{
			get
			{
				Workbook workbook = application_.ActiveWorkbook;
				return workbook == null ? null : workbook.ActiveSheet as Worksheet;
			}
		}

		public bool DisplayGridlines
		{
			get { return ActiveSheet != null && ActiveSheet.Sheet.DisplayGridlines; }
			set
			{
				if (ActiveSheet != null)
				{
					ActiveSheet.Sheet.DisplayGridlines = value;
				}
			}
		}

		/// <summary>
		/// Setting it freezes the rows above and the columns left of the sheet's selected cell.
		/// </summary>
		public bool FreezePanes
		{
			get { return ActiveSheet != null && ActiveSheet.Frozen; }
			set
			{
				if (ActiveSheet != null)
				{
					ActiveSheet.Freeze(value);
				}
			}
		}
	}
}

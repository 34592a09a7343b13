// Stand-in for Microsoft.Office.Interop.Excel (the Excel COM host, not available here): the enums
// ExcelReport uses, with Excel's own values.
namespace Microsoft.Office.Interop.Excel
{
	public enum XlReferenceStyle
	{
		xlA1 = 1,
		xlR1C1 = -4150
	}

	public enum XlFileFormat
	{
		xlWorkbookNormal = -4143
	}

	public enum XlSaveAsAccessMode
	{
		xlNoChange = 1,
		xlShared = 2,
		xlExclusive = 3
	}

	public enum XlSheetType
	{
		xlWorksheet = -4167
	}

	public enum XlLineStyle
	{
		xlContinuous = 1,
		xlLineStyleNone = -4142
	}

	public enum XlBorderWeight
	{
		xlHairline = 1,
		xlThin = 2,
		xlMedium = -4138,
		xlThick = 4
	}

	public enum XlColorIndex
	{
		xlColorIndexAutomatic = -4105,
		xlColorIndexNone = -4142
	}

	public enum XlBordersIndex
	{
		xlEdgeLeft = 7,
		xlEdgeTop = 8,
		xlEdgeBottom = 9,
		xlEdgeRight = 10,
		xlInsideVertical = 11,
		xlInsideHorizontal = 12
	}
}

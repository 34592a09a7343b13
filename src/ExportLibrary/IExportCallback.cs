using Model.Data;

namespace ExportLibrary
{
	/// <summary>
	/// Source of the case data an ExcelReport pulls: case and product information once, then per
	/// device its properties, title, storage catalog and features until EndOfList.
	/// </summary>
	public interface IExportCallback
	{
		ExportResultStatus GetCaseInfo(out CaseInfo caseInfo);
		ExportResultStatus GetProductInfo(out ProductInfo productInfo);
		ExportResultStatus GetProperty(out ReportProperties property);
		ExportResultStatus GetDeviceTitle(out string deviceTitle);
		ExportResultStatus GetStorageCatalog(out ReportTreeNode node);
		ExportResultStatus GetFeature(out ReportTreeNode node);
	}
}

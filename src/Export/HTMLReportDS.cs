using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using Reports;

namespace Export
{
	/// <summary>
	/// HTML, TXT and CSV report of a case. The scheme's stylesheet decides the output format. An
	/// HTML report whose tables hold more rows than one page takes is split into pages: page 1 is
	/// the report file itself, pages 2..N are "&lt;base&gt;(N).html" in the report's files folder,
	/// and every page carries the HLinks navigation built by ReportUtils. configPath is not used.
	/// </summary>
	public class HTMLReportDS : IReport
	{
		private const int rowsPerPage_ = 1000;
		private const string htmlExt_ = ".html";
		private const string filesSuffix_ = " Files";
		// Table rows only: rows of property, case info, bookmark and attachment grids stay on
		// every page.
		private const string tableRowsXPath_ = "//Nodes/Node/Rows/Row";

		private string xslFile_ = string.Empty;
		private string xmlFile_ = string.Empty;
		private string htmlFile_ = string.Empty;

		public HTMLReportDS()
		{
		}

		public void SetConfiguration(string xslFile, string xmlFile, string htmlFile, string configPath)
		{
			xslFile_ = xslFile;
			xmlFile_ = xmlFile;
			htmlFile_ = htmlFile;
		}

		public void Generate()
		{
			XslTransform xslt = new XslTransform();
			xslt.Load(xslFile_);

			XmlDocument reportDoc = new XmlDocument();
			reportDoc.XmlResolver = null;
			reportDoc.Load(xmlFile_);

			int rowsCount = reportDoc.SelectNodes(tableRowsXPath_).Count;
			bool paged = string.Compare(Path.GetExtension(htmlFile_), htmlExt_, StringComparison.OrdinalIgnoreCase) == 0;
			int maxPage = 1;
			if (paged && rowsCount > rowsPerPage_)
			{
				maxPage = (rowsCount + rowsPerPage_ - 1) / rowsPerPage_;
			}

			if (maxPage == 1)
			{
				if (paged)
				{
					ReportUtils.InsertHyperLink(reportDoc, 1, 1, htmlFile_, string.Empty);
				}
				Transform(xslt, reportDoc, htmlFile_);
				return;
			}

			// The folder is the one the report manager keeps the binaries in, e.g.
			// "case.html Files" beside "case.html".
			string htmlDirName = Path.GetFileName(htmlFile_) + filesSuffix_;
			string htmlDir = htmlFile_ + filesSuffix_;
			string htmlBase = Path.GetFileNameWithoutExtension(htmlFile_);
			Directory.CreateDirectory(htmlDir);

			for (int page = 1; page <= maxPage; page++)
			{
				XmlDocument pageDoc = (XmlDocument)reportDoc.CloneNode(true);
				KeepPageRows(pageDoc, page);
				if (page > 1)
				{
					// Case, product, bookmark and attachment sections appear on the first page only.
					ReportUtils.DeleteNode(pageDoc, "CaseInfos");
					ReportUtils.DeleteNode(pageDoc, "ProductInfo");
					ReportUtils.DeleteNode(pageDoc, "Bookmarks");
					ReportUtils.DeleteNode(pageDoc, "Attachments");
				}
				ReportUtils.InsertHyperLink(pageDoc, page, maxPage, htmlFile_, page == 1 ? htmlDirName : string.Empty);

				string pageFile = page == 1 ? htmlFile_ : htmlDir + Path.DirectorySeparatorChar + htmlBase + "(" + page + ")" + htmlExt_;
				Transform(xslt, pageDoc, pageFile);
			}
		}

		/// <summary>
		/// Removes the table rows that belong to other pages; rows are counted in document order.
		/// </summary>
		private static void KeepPageRows(XmlDocument pageDoc, int page)
		{
			int first = (page - 1) * rowsPerPage_;
			int last = first + rowsPerPage_;
			XmlNodeList rows = pageDoc.SelectNodes(tableRowsXPath_);
			for (int i = rows.Count - 1; i >= 0; i--)
			{
				if (i < first || i >= last)
				{
					rows[i].ParentNode.RemoveChild(rows[i]);
				}
			}
		}

		private static void Transform(XslTransform xslt, XmlDocument doc, string outputFile)
		{
			using (FileStream output = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
			{
				xslt.Transform(doc, null, output, null);
			}
		}
	}
}

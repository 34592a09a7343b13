/*
 * Builds reports by creating an instance and passing it to the inherited Create method, overriding
 * the HTML hook so that it yields an HTMLReportDS.
 */
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;
using Model.Data;
using Reports;

namespace Export
{
	public class CreatorDS : Creator
	{
        public static IReport Create(ReportType reportType)
        {
            CreatorDS creator = new CreatorDS();

            return creator.Create(creator, reportType);
        }
        
        protected override IReport CreateHTMLReport()
        {          
            return new HTMLReportDS();
        }
	}
}

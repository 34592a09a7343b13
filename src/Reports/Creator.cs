/*
 * Maps a ReportType to a concrete IReport. The static Create builds a Creator and hands it to the
 * protected overload, which picks one of three virtual factory methods. HTML, TXT and CSV all
 * yield an HTMLReport.
 */
namespace Reports
{
    public class Creator
    {
        public static IReport Create(ReportType reportType)
        {
            Creator creator = new Creator();
            return creator.Create(creator, reportType);
        }

        /// <summary>
        /// Types without a case, such as RTF, EXCEL or Undefined, leave report null, so the caller
        /// gets null back.
        /// </summary>
        protected IReport Create(Creator creator, ReportType reportType)
        { 
            IReport report = null;

            switch (reportType)
            {
                case ReportType.PDF:
                    report = creator.CreatePDFReport();
                    break;

                case  ReportType.HTML:
                case ReportType.TXT:
                case ReportType.CSV:
                    report = creator.CreateHTMLReport();
                    break;

                case ReportType.XML:
                    report = creator.CreateXMLReport();
                    break;
            }

            return report;
        }

        protected virtual IReport CreatePDFReport()
        {
            return new PDFReport();
        }

        protected virtual IReport CreateHTMLReport()
        {
            return new HTMLReport();
        }

        protected virtual IReport CreateXMLReport()
        {
            return new XMLReport();
        }
    }
}

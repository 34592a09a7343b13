/*
 * Supplies the report Creator returns for ReportType.XML; both members return without using or
 * storing their arguments.
 */
namespace Reports
{
    class XMLReport : IReport
    {
        public XMLReport()
        {
        }

        public void SetConfiguration(string xslFile, string xmlFile, string htmlFile, string configPath)
        {            
        }

        public void Generate()
        {            
        }
    }
}

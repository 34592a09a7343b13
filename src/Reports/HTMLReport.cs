/*
 * Turns an XML file into HTML by running an XSLT stylesheet over it. SetConfiguration records the
 * paths, and Generate reads them, so it must be called after them.
 */
using System.Xml.Xsl;

namespace Reports
{
    class HTMLReport : IReport
    {
        string xslFile_ = string.Empty;
        string xmlFile_ = string.Empty;
        string htmlFile_ = string.Empty;
        string htmlDirName_ = string.Empty;

        public HTMLReport()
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
            // A null resolver leaves external references in the stylesheet unresolved.
            xslt.Transform(xmlFile_, htmlFile_, null);
        }
    }
}

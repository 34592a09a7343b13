/*
 * Produces a PDF in two passes. An XSLT stylesheet turns the XML input into an XSL-FO file beside
 * the target, then Apache FOP renders that file to the PDF path and the intermediate file is
 * removed. SetConfiguration stores the paths and loads the FOP configuration file at once, so it
 * must run before Generate. Errors from FOP or the file system are traced and then rethrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using java.io;
using org.apache.fop.apps;
using org.apache.fop.configuration;
using org.xml.sax;
using System.Diagnostics;

namespace Reports
{
    public class PDFReport : IReport
    {
        private ConfigurationReader reader_;        
        private string xslFile_ = string.Empty;
        private string xmlFile_ = string.Empty;
        private string pdfFile_ = string.Empty;        
        /// <summary>
        /// Intermediate XSL-FO path, set on each Generate from the PDF path.
        /// </summary>
        private string foFile_ = string.Empty;

        private const string foExt_ = ".fo";

        public PDFReport()
        {
        }

        public void SetConfiguration(string xslFile, string xmlFile, string pdfFile, string configPath)
        {
            xslFile_ = xslFile;
            xmlFile_ = xmlFile;
            pdfFile_ = pdfFile;

            LoadConfiguration(configPath);
        }

        public void Generate()
        {
            CreatePDF();
        }

        private void CreatePDF()
        {            
            // The FO file sits next to the PDF with the extension appended, e.g. reports/out.pdf
            // gives reports/out.pdf.fo.
            foFile_ = pdfFile_ + foExt_;
            // The FO file must be complete before FOP reads it, so the transform runs first.
            GenerateFOFile();
            GeneratePDFFile();
        }

        private void LoadConfiguration(string configPath)
        {
            InputSource inputSource = null;
            java.io.FileInputStream configStream = null;

            try
            {
                // A missing or unreadable config file throws here, so SetConfiguration fails
                // before Generate can write any output.
                configStream = new java.io.FileInputStream(configPath);
                inputSource = new InputSource(configStream);

                reader_ = new ConfigurationReader(inputSource);
                reader_.start();
            }
            catch (org.apache.fop.apps.FOPException ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("<EXCEPTION>: LoadConfiguration. FOPException: {0}", ex.Message));
                System.Diagnostics.Trace.WriteLine("LoadConfiguration: configPath = ", configPath);
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("<EXCEPTION>: LoadConfiguration. System.Exception: {0}, Stack Trace = {1}",
                    ex.Message, ex.StackTrace));
                System.Diagnostics.Trace.WriteLine("LoadConfiguration: configPath = ", configPath);
                throw;
            }
            finally
            {
                // configStream stays null if opening failed, hence the check before closing.
                if (configStream != null)
                    configStream.close();
            }
        }

        private void GenerateFOFile()
        {
            // Load the XSL document.
            System.Xml.Xsl.XslTransform xslt = new System.Xml.Xsl.XslTransform();
            xslt.Load(xslFile_);
            xslt.Transform(xmlFile_, foFile_);            
        }

        private void GeneratePDFFile()
        {
            java.io.FileInputStream fObjIs = null;
            java.io.FileOutputStream fObXs = null;

            try
            {
                fObjIs = new java.io.FileInputStream(foFile_);
                fObXs = new java.io.FileOutputStream(pdfFile_);

                InputSource mFileIs = new InputSource(fObjIs);

                // FOP's Driver reads the FO markup from the input source and writes the rendered
                // bytes into the PDF output stream.
                Driver driver = new Driver(mFileIs, fObXs);

                driver.setRenderer(Driver.RENDER_PDF);
                driver.run();
            }
            catch (org.apache.fop.apps.FOPException ex)
            {
                Trace.WriteLine(String.Format("<EXCEPTION>: GeneratePDFFile. FOPException: {0}", ex.Message));
                Trace.WriteLine("GeneratePDFFile: foFile_ = ", foFile_);
                Trace.WriteLine("GeneratePDFFile: pdfFile_ = ", pdfFile_);
                throw;
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(String.Format("<EXCEPTION>: GeneratePDFFile. System.Exception: {0}, Stack Trace = {1}",
                    ex.Message, ex.StackTrace));
                Trace.WriteLine("GeneratePDFFile: foFile_ = ", foFile_);
                Trace.WriteLine("GeneratePDFFile: pdfFile_ = ", pdfFile_);
                throw;
            }
            finally
            {
                // Streams are closed and the FO file is deleted whether rendering succeeded or
                // threw.
                if (fObXs != null)
                    fObXs.close();

                if (fObjIs != null)
                    fObjIs.close();

                DeleteTemporaryFiles();
            }
        }

        private void DeleteTemporaryFiles()
        {
            try
            {
                // Any error while deleting propagates to the caller, and because this runs from a
                // finally block it replaces an exception already in flight.
                if (System.IO.File.Exists(foFile_))
                {
                    System.IO.File.Delete(foFile_);                    
                }
            }
            catch (System.Exception)
            {                
                throw;
            }
        }
    }
}

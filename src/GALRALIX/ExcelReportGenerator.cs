using System;
using System.IO;
using Foundation.Diagnostics;


namespace GALRALIX
{
    /// <summary>
    /// Manages excel reports generation.
    /// </summary>
        internal class ExcelReportGenerator
        {
            /// <summary>
            /// Each generator wraps one report instance bound to the path given at construction.
            /// </summary>
            private ExportLibrary.ExcelReport exportGenerator_ = new ExportLibrary.ExcelReport();

            /// <summary>
            /// Constructs ExcelReportGenerator object and initializes of an excel file path.
            /// </summary>
            /// <param name="path">A path to the excel report file.</param>
            public ExcelReportGenerator(string path)
            {
                exportGenerator_.Initialize(path);
            }

            /// <summary>
            /// Generates a report.
            /// </summary>
            /// <param name="callback">A callback to use report progress.</param>
            public void GenerateReport(ExportLibrary.IExportCallback callback)
            {
                try
                {
                    exportGenerator_.Generate(callback);
                }
                catch ( FileNotFoundException e )
                {
                    Tracer.WriteLine("ExportManager.GenerateReport ERROR.");
                    Tracer.WriteLine(e.Message, e.StackTrace);

                    throw new Exception(ResourceManager.Instance.GetString("Excel.Interop.NotInstalled"));
                }
            }
        }
}

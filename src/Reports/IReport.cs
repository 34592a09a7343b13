/*
 * Declares the report kinds and the two-step contract: SetConfiguration supplies the paths, then
 * Generate produces output.
 */
namespace Reports
{
    public enum ReportType
    {
        Undefined = 0,
        /// <summary>
        /// Aliases share a value, so nothing equals Undefined, TEXT equals TXT and XLS equals EXCEL
        /// in comparisons and switch labels.
        /// </summary>
        nothing = Undefined,
        HTML = 1,
        PDF = 2,
        RTF = 3,
        TXT = 4,
        TEXT = TXT,
        CSV = 5,
        EXCEL = 6,
        XLS = EXCEL,
        XML = 7
    }

    public interface IReport
    {
        void SetConfiguration(string xslFile, string xmlFile, string outputFile, string configPath);
        void Generate();
    }    
}

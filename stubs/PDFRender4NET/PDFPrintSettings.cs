// Stand-in for the outside PDF rendering library's print settings (see PDFFile.cs).
using System.Drawing.Printing;

namespace O2S.Components.PDFRender4NET.Printing
{
    /// <summary>
    /// How pages are fitted to the paper.
    /// </summary>
    public enum PageScaling
    {
        /// <summary>Pages print at their own size.</summary>
        None
    }

    /// <summary>
    /// The printer, job name and scaling of a PDF print.
    /// </summary>
    public class PDFPrintSettings
    {
        public PDFPrintSettings(PrinterSettings printerSettings)
        {
            PrinterSettings = printerSettings;
        }

        public PrinterSettings PrinterSettings { get; private set; }

        public string DocumentName { get; set; }

        public PageScaling PageScaling { get; set; }
    }
}

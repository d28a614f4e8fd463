// Stand-in for the outside PDF rendering library, as far as Telrino.Client.Printer prints with it. The renderer is
// not rebuilt: it finds the document's pages and the first page's size, and prints that many
// pages of that size through System.Drawing.Printing with nothing drawn on them. The serial number
// is kept as given; nothing is decided by it.
using System;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using O2S.Components.PDFRender4NET.Printing;

namespace O2S.Components.PDFRender4NET
{
    /// <summary>
    /// An opened PDF document.
    /// </summary>
    public class PDFFile : IDisposable
    {
        private int _pageCount;
        private PaperSize _pageSize;

        private PDFFile()
        {
        }

        public string SerialNumber { get; set; }

        /// <summary>
        /// Reads the page objects of the document in the stream, which must be a PDF.
        /// </summary>
        public static PDFFile Open(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(copy.ToArray());
            if (!text.StartsWith("%PDF-"))
            {
                throw new InvalidDataException("The stream does not hold a PDF document.");
            }
            PDFFile file = new PDFFile();
            file._pageCount = Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count;
            Match box = Regex.Match(text, @"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*\]");
            if (box.Success)
            {
                // Points (1/72 inch) to the hundredths of an inch that printing measures in.
                int width = (int)Math.Round((Value(box, 3) - Value(box, 1)) * 100 / 72);
                int height = (int)Math.Round((Value(box, 4) - Value(box, 2)) * 100 / 72);
                file._pageSize = new PaperSize("PDF page", width, height);
            }
            return file;
        }

        private static double Value(Match box, int group)
        {
            return double.Parse(box.Groups[group].Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Prints every page on the settings' printer, at the document's page size.
        /// </summary>
        public void Print(PDFPrintSettings settings)
        {
            using (PrintDocument document = new PrintDocument())
            {
                document.PrinterSettings = settings.PrinterSettings;
                document.DocumentName = settings.DocumentName;
                if (_pageSize != null && settings.PageScaling == PageScaling.None)
                {
                    document.DefaultPageSettings.PaperSize = _pageSize;
                }
                int page = 0;
                document.PrintPage += (sender, e) => e.HasMorePages = ++page < _pageCount;
                document.Print();
            }
        }

        public void Dispose()
        {
        }
    }
}

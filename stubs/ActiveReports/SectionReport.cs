// Stand-in for the outside report engine's section reports, as far as Telrino.Client.Printer prints them: a report
// whose document is loaded from a stream and printed through System.Drawing.Printing. The engine
// itself is not rebuilt: a loaded document is a picture (any format System.Drawing reads, one page
// per frame), drawn one picture per printed page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// A section report: its page settings and the document it prints.
    /// </summary>
    public class SectionReport : IDisposable
    {
        public SectionReport()
        {
            Document = new SectionDocument();
            PageSettings = new SectionReportPageSettings();
        }

        public SectionDocument Document { get; private set; }

        public SectionReportPageSettings PageSettings { get; private set; }

        public void Dispose()
        {
            Document.Dispose();
        }
    }

    /// <summary>
    /// The paper a report is laid out on; the loaded document is printed on its printer's paper.
    /// </summary>
    public class SectionReportPageSettings
    {
        public PaperKind PaperKind { get; set; }

        public bool DefaultPaperSize { get; set; }

        public bool DefaultPaperSource { get; set; }
    }

    /// <summary>
    /// The pages of a report and the printer they go to.
    /// </summary>
    public class SectionDocument : IDisposable
    {
        internal readonly List<Image> Pages = new List<Image>();

        public SectionDocument()
        {
            Printer = new SectionDocumentPrinter(this);
        }

        public string Name { get; set; }

        public SectionDocumentPrinter Printer { get; private set; }

        /// <summary>
        /// Reads the pages: each frame of the picture in the stream is one page.
        /// </summary>
        public void Load(Stream stream)
        {
            using (Image image = Image.FromStream(stream))
            {
                int count = image.GetFrameCount(FrameDimension.Page);
                for (int i = 0; i < count; i++)
                {
                    image.SelectActiveFrame(FrameDimension.Page, i);
                    Pages.Add(new Bitmap(image));
                }
            }
        }

        public void Dispose()
        {
            Pages.ForEach(p => p.Dispose());
            Pages.Clear();
            Printer.Dispose();
        }
    }

    /// <summary>
    /// Prints a document's pages on the named printer and paper.
    /// </summary>
    public class SectionDocumentPrinter : PrintDocument
    {
        private readonly SectionDocument _document;
        private int _page;
        private bool _ended;

        internal SectionDocumentPrinter(SectionDocument document)
        {
            _document = document;
        }

        /// <summary>
        /// Custom (the default) keeps the printer's own paper.
        /// </summary>
        public PaperKind PaperKind { get; set; }

        public string PrinterName
        {
            get { return PrinterSettings.PrinterName; }
            set { PrinterSettings.PrinterName = value; }
        }

        /// <summary>
        /// Prints the pages and raises EndPrint whether or not printing succeeds.
        /// </summary>
        internal void PrintPages()
        {
            _page = 0;
            _ended = false;
            try
            {
                Print();
            }
            finally
            {
                if (!_ended)
                {
                    OnEndPrint(new PrintEventArgs());
                }
            }
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            if (PaperKind != PaperKind.Custom)
            {
                // A printer may list a stock size under its name only, so the name counts as well.
                PaperSize size = PrinterSettings.PaperSizes.Cast<PaperSize>()
                    .FirstOrDefault(p => p.Kind == PaperKind || p.PaperName == PaperKind.ToString());
                if (size != null)
                {
                    DefaultPageSettings.PaperSize = size;
                }
            }
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            if (_page < _document.Pages.Count)
            {
                e.Graphics.DrawImage(_document.Pages[_page], e.MarginBounds.Location);
            }
            _page++;
            e.HasMorePages = _page < _document.Pages.Count;
            base.OnPrintPage(e);
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            _ended = true;
            base.OnEndPrint(e);
        }
    }

    /// <summary>
    /// Prints a section document; the stand-in shows no dialogs and prints on the calling thread.
    /// </summary>
    public static class PrintExtension
    {
        public static bool Print(this SectionDocument document, bool showPrintDialog, bool showProgressDialog, bool usePrintingThread)
        {
            document.Printer.PrintPages();
            return true;
        }
    }
}

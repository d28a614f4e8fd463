/*
 * Receives print requests, checks them against the stored printer configuration and sends each one
 * down the matching print path. PrintItem routes by output format: the three thermal formats go to
 * PrintThermalLabel, ESCP goes to PrintFormLabel and every other format goes to PrintDocument,
 * each after passing the type and description to AddOutputIfMissing. The outcome goes back as a
 * response or as an error message. Raw label bytes go to ThermalPrinter, while documents print
 * through ActiveReports, System.Drawing, a PDF renderer or a WebBrowser control. Document jobs
 * share instance fields with their print event handlers, so PrintDocument runs them under one
 * static lock.
 */
using HubCapp.API;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Telrino.Client.Printer
{
    internal class PrintConnector : HubCappConnector
    {
        /// <summary>
        /// Passed to the base connector, and sent along with any reply that carries a response
        /// token.
        /// </summary>
        static readonly string ChannelName = "ClientPrinter";
        /// <summary>
        /// Because this is static, document jobs from every PrintConnector instance in the process
        /// are serialized, not just the jobs of one instance.
        /// </summary>
        static object _lockPrint = new object();

        /// <summary>
        /// GetVersion sends the name of Version, taken with nameof, as its message name.
        /// </summary>
        enum MessageResponse { ThermalLabelPrinted, FormLabelPrinted, DocumentPrinted, Version }

        /// <summary>
        /// Set by PrintImage for the length of one image job and read by PrintPageHandler while
        /// pd.Print runs. It is disposed when PrintImage's using block ends.
        /// </summary>
        Bitmap _bitmapToPrint;
        /// <summary>
        /// Printed signals this when an ActiveReports job ends, and PrintDocument waits on it while
        /// holding the lock.
        /// </summary>
        ManualResetEvent _waitOnPrint = null;
        ConfigFile _config;
        /// <summary>
        /// Shared by the document print methods and page handlers of the current job, which hold
        /// the lock while they use it; label jobs keep their settings to themselves.
        /// </summary>
        PrintSettings _printSettings;

        public PrintConnector(HubCappServer server, ConfigFile config)
            : base(server, ChannelName)
        {
            _config = config;
        }
        /// <summary>
        /// Reports ex.Message as an error, addressed with the channel and token when a token is
        /// given. A failure while reporting is swallowed here, so reporting does not raise a second
        /// exception from this method.
        /// </summary>
        void ProcessException(Exception ex, string responseToken)
        {
            try
            {
                if (string.IsNullOrEmpty(responseToken))
                    Error(ex.Message);
                else
                    Error(ex.Message, ChannelName, responseToken);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null UserName becomes empty so the per-user config lookups get a string. Every format
        /// not named in the switch, including ActiveReports, image, PDF and HTML, goes to
        /// PrintDocument, which throws for formats it cannot print. The success response is sent
        /// only when printing returns without throwing; otherwise ProcessException sends the
        /// message as an error.
        /// </summary>
        [HubCappHandler]
        public void PrintItem(PrintItem itemInfo)
        {
            try
            {
                OutputFormat format = itemInfo.Format;
                if (itemInfo.UserName == null) 
                {
                  itemInfo.UserName = string.Empty;
                }
                switch (format)
                {
                    case OutputFormat.Eltron:
                    case OutputFormat.Zebra:
                    case OutputFormat.Datamax:
                        _config.AddOutputIfMissing(itemInfo.Type, itemInfo.Description, false);
                        PrintThermalLabel(itemInfo.Type, format, itemInfo.Content, itemInfo.UserName);
                        break;
                    case OutputFormat.ESCP:
                        _config.AddOutputIfMissing(itemInfo.Type, itemInfo.Description, true);
                        PrintFormLabel(itemInfo.Type, format, itemInfo.Content, itemInfo.UserName);
                        break;
                    default:
                        _config.AddOutputIfMissing(itemInfo.Type, itemInfo.Description, true);
                        PrintDocument(itemInfo.Type, format, itemInfo.Content, itemInfo.Stock, itemInfo.UserName);
                        break;
                }

                // Without a token the reply goes out as a plain message. With a token, the channel
                // name and token are sent with it.
                if (string.IsNullOrEmpty(itemInfo.ResponseToken))
                    Send("PrintItemResponse", true);
                else
                    Send("PrintItemResponse", true, ChannelName, itemInfo.ResponseToken);
            }
            catch (PrinterException pex)
            {
                ProcessException(pex, itemInfo.ResponseToken);
            }
            catch (Exception ex)
            {
                ProcessException(ex, itemInfo.ResponseToken);
            }
        }

        [HubCappHandler]
        public void GetVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            try
            {
                Send(nameof(MessageResponse.Version), $"{version.Major}{version.Minor.ToString("00")}{version.Build.ToString("00")}{version.Revision.ToString("00")}");
            }
            catch (Exception ex)
            {
                ProcessException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Form labels take their printer and copies from the document settings for the type, not
        /// the label settings, and they skip the format checks that thermal labels get. Content is
        /// the base64 of the raw printer bytes; bad base64 raises FormatException, which PrintItem
        /// reports as an error.
        /// </summary>
        internal void PrintFormLabel(int typeID, OutputFormat format, string content, string userName)
        {
            PrintSettings printSettings = _config.GetDocumentPrintSettings(typeID, format, userName);
            if (string.IsNullOrEmpty(printSettings.PrinterName))
            {
                throw new PrinterException("Your form label cannot be printed as you have not setup a client form printer or you have updated the client printer components and need to verify the configuration. Select the Printers tab from Peripheral Agent Configuration.");
            }

            byte[] label = Convert.FromBase64String(content);
            ThermalPrinter.Print(printSettings.PrinterName, label, printSettings.Copies);
        }

        /// <summary>
        /// Two checks decide whether a label may print. When the type's label settings carry a
        /// format, it must equal the label's format. When they carry None, the type's printer must
        /// exactly match the user's current thermal printer (case-sensitive), and the user's
        /// current format must match the label's format. For example, a Zebra label whose settings
        /// have format None and printer "P1", equal to the current printer, fails the last check if
        /// the current format is Eltron, and the message names ZPL and EPL.
        /// </summary>
        internal void PrintThermalLabel(int typeID, OutputFormat format, string content, string userName)
        {
            PrintSettings printSettings = _config.GetLabelPrintSettings(typeID, userName);

            string labelPrinter = printSettings.PrinterName;
            string thermalPrinter = _config.GetCurrentPrinter(userName);
            if (string.IsNullOrEmpty(labelPrinter))
            {
                throw new PrinterException("Your thermal label cannot be printed as you have not setup a client thermal printer or you have updated the client printer components and need to verify the configuration. Select the Printers tab from Peripheral Agent Configuration.");
            }
            if (printSettings.PrinterFormat != (int)OutputFormat.None)
            {
                if (printSettings.PrinterFormat != (int)format)
                {
                    throw new PrinterException($"Your thermal label cannot be printed as it is in {GetLabelFormat(format)} format and your thermal printer ({labelPrinter}) is set to {GetLabelFormat(printSettings.PrinterFormat)}.");
                }
            }
            else
            {
                if (!string.Equals(thermalPrinter, labelPrinter))
                {
                    throw new PrinterException($"Your thermal label cannot be printed as it is in {GetLabelFormat(format)} format and your thermal printer ({labelPrinter}) has no format set");
                }
                if (_config.GetCurrentFormat(userName) != (int)format)
                {
                    throw new PrinterException($"Your thermal label cannot be printed as it is in {GetLabelFormat(format)} format and your client thermal printer ({_config.GetCurrentPrinter(userName)}) is set to {GetLabelFormat(_config.GetCurrentFormat(userName))}.");
                }
            }

            byte[] label = Convert.FromBase64String(content);
            ThermalPrinter.Print(labelPrinter, label, printSettings.Copies);
        }

        internal void PrintDocument(int typeID, OutputFormat format, string content, int stock, string userName)
        {
            // The lock is held for the whole job, including the ActiveReports wait, so
            // _printSettings, _waitOnPrint and _bitmapToPrint belong to one job at a time.
            lock (_lockPrint)
            {
                _printSettings = _config.GetDocumentPrintSettings(typeID, format, userName);
                // A new event for each job, so a signal from an earlier print cannot release this
                // wait; the earlier job's event is released here.
                _waitOnPrint?.Dispose();
                _waitOnPrint = new ManualResetEvent(false);
                if (string.IsNullOrEmpty(_printSettings.PrinterName))
                {
                    throw new PrinterException("Your document cannot be printed as you have not setup a laser printer or you have updated the client printer components and need to verify the configuration. Select the Printers tab from Peripheral Agent Configuration.");
                }
                // ActiveReports content is a base64 serialized report document, loaded into a
                // SectionReport whose printer is then set up.
                if (format == OutputFormat.ActiveReports)
                {
                    byte[] doc = Convert.FromBase64String(content);
                    using (GrapeCity.ActiveReports.SectionReport report = new GrapeCity.ActiveReports.SectionReport())
                    {
                        using (MemoryStream stm = new MemoryStream(doc))
                        {
                            report.Document.Load(stm);
                        }
                        // Stock numbers 17, 22, 23, 24 and 25 select Letter, Legal, Executive, A4
                        // and A5, set on both the page settings and the printer. Any other stock
                        // leaves the report on the printer's default paper size and source.
                        switch (stock)
                        {
                            case 17: report.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Letter; report.Document.Printer.PaperKind = System.Drawing.Printing.PaperKind.Letter; break;
                            case 22: report.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Legal; report.Document.Printer.PaperKind = System.Drawing.Printing.PaperKind.Legal; break;
                            case 23: report.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Executive; report.Document.Printer.PaperKind = System.Drawing.Printing.PaperKind.Executive; break;
                            case 24: report.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.A4; report.Document.Printer.PaperKind = System.Drawing.Printing.PaperKind.A4; break;
                            case 25: report.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.A5; report.Document.Printer.PaperKind = System.Drawing.Printing.PaperKind.A5; break;
                            default: report.PageSettings.DefaultPaperSize = true; report.PageSettings.DefaultPaperSource = true; break;
                        }
                        report.Document.Printer.PrinterName = _printSettings.PrinterName;
                        report.Document.Printer.DocumentName = _printSettings.Description;
                        report.Document.Name = _printSettings.Description;
                        report.Document.Printer.PrinterSettings.Copies = _printSettings.Copies;
                        // Collate makes multiple copies print as complete sets.
                        report.Document.Printer.PrinterSettings.Collate = true;
                        // When EndPrint fires, Printed sets _waitOnPrint and releases the WaitOne
                        // below. That wait keeps the report alive, and the lock held, until
                        // printing ends.
                        report.Document.Printer.EndPrint += new PrintEventHandler(Printed);
                        GrapeCity.ActiveReports.PrintExtension.Print(report.Document, false, true, false);
                        _waitOnPrint.WaitOne();
                        // A new delegate for the same method and target removes the one added
                        // above, because delegates compare equal by target and method.
                        report.Document.Printer.EndPrint -= new PrintEventHandler(Printed);
                    }
                    return;
                }
                // The image and PDF paths read _printSettings while the lock is still held. HTML
                // printing finishes later, once the browser has loaded the page.
                if (format == OutputFormat.Image || format == OutputFormat.PNG16M || format == OutputFormat.BMP16M)
                {
                    PrintImage(content, stock);
                    return;
                }
                if (format == OutputFormat.PDF || format == OutputFormat.PDFRaw)
                {
                    PrintPdf(content);
                    return;
                }
                if (format == OutputFormat.HTML)
                {
                    PrintHtml(content);
                    return;
                }
                // Any other format ends here, but only when a printer is configured, because the
                // printer-name check comes first.
                throw new PrinterException("Unknown printer format.");
            }
        }

        /// <summary>
        /// Draws one bitmap through a System.Drawing PrintDocument, whose PrintPage handler reads
        /// _bitmapToPrint and _printSettings. pd.Print runs the handler before it returns, so the
        /// using block keeps the bitmap alive for as long as the handler needs it.
        /// </summary>
        private void PrintImage(string content, int stock)
        {
            using (_bitmapToPrint = ConvertToBitmap(content))
            {
                PrinterSettings settings = new PrinterSettings();
                settings.PrinterName = _printSettings.PrinterName;
                settings.Copies = _printSettings.Copies;
                PaperSize ps = null;
                // For stock 27 the page becomes a custom "Continuous" size. It is 400 wide, which
                // is 4 inches because PaperSize uses hundredths of an inch, and half the bitmap's
                // pixel height tall, so a 1200-pixel bitmap gives 600, or 6 inches. The printer's
                // default size is saved in ps first.
                if (stock == 27)
                {
                    ps = settings.DefaultPageSettings.PaperSize;
                    float fHeight = _bitmapToPrint.Height;
                    int iHeight = Convert.ToInt32(0.5f * fHeight);
                    settings.DefaultPageSettings.PaperSize = new PaperSize("Continuous", 400, iHeight);
                }
                using (PrintDocument pd = new PrintDocument())
                {
                    pd.PrinterSettings = settings;
                    pd.DocumentName = _printSettings.Description;
                    var printDocumentPage = new PrintPageEventHandler(PrintPageHandler);
                    pd.PrintPage += printDocumentPage;
                    pd.Print();
                    // After a stock-27 job, a second job goes out with no page handler, so nothing
                    // is drawn on its page. It uses the saved default size made 5 hundredths of an
                    // inch taller, and StandardPrintController prints it without a progress
                    // dialog.
                    if (ps != null)
                    {
                        PaperSize actualPaperSize = new PaperSize("Default", ps.Width, ps.Height + 5);
                        pd.PrinterSettings.DefaultPageSettings.PaperSize = actualPaperSize;
                        pd.PrintPage -= printDocumentPage;
                        pd.PrintController = new StandardPrintController();
                        pd.Print();
                    }
                }
            }
        }

        /// <summary>
        /// Content is a base64 PDF. Its pages print unscaled to the configured printer, with the
        /// configured copy count and the job's description as the document name. The file and then
        /// the stream are disposed whether printing succeeds or throws.
        /// </summary>
        private void PrintPdf(string content)
        {
            O2S.Components.PDFRender4NET.PDFFile file = null;
            MemoryStream mem = null;
            try
            {
                mem = new MemoryStream(Convert.FromBase64String(content));
                file = O2S.Components.PDFRender4NET.PDFFile.Open(mem);
                file.SerialNumber = "YOUR-PDFRENDER4NET-SERIAL-NUMBER";

                var pdfPrintSettings = new O2S.Components.PDFRender4NET.Printing.PDFPrintSettings(
                    new PrinterSettings()
                    {
                        PrinterName = _printSettings.PrinterName,
                        Copies = _printSettings.Copies
                    });
                pdfPrintSettings.DocumentName = _printSettings.Description;
                pdfPrintSettings.PageScaling = O2S.Components.PDFRender4NET.Printing.PageScaling.None;
                file.Print(pdfPrintSettings);
            }
            catch
            {
                throw;
            }
            finally
            {
                file?.Dispose();
                mem?.Dispose();
            }
        }

        /// <summary>
        /// Decodes the base64 content as UTF-8 HTML and loads it into a new WebBrowser. Printing
        /// happens in PrintHtmlPageHandler once DocumentCompleted fires, and that handler also
        /// disposes the browser. This method returns, and the success reply can go out, before the
        /// page has printed.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Disposed in PrintHtmlPageHandler")]
        private void PrintHtml(string content)
        {
            byte[] doc = Convert.FromBase64String(content);
            var htmlContent = Encoding.UTF8.GetString(doc);

            WebBrowser wb = new WebBrowser();

            wb.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(PrintHtmlPageHandler);
            wb.DocumentText = htmlContent;
        }

        /// <summary>
        /// Printing uses the WebBrowser's own print setup, and _printSettings is not read here. The
        /// browser is disposed straight after Print returns.
        /// </summary>
        private void PrintHtmlPageHandler(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser browser = (WebBrowser)sender;

            browser.Print();
            browser.Dispose();
        }

        /// <summary>
        /// This is the EndPrint handler for ActiveReports jobs. Setting the event lets
        /// PrintDocument continue past its wait.
        /// </summary>
        private void Printed(Object o, PrintEventArgs args)
        {
            _waitOnPrint.Set();
        }

        /// <summary>
        /// Lets a stored int format be named the same way as an enum value.
        /// </summary>
        private string GetLabelFormat(int labelFormat)
        {
            return GetLabelFormat((OutputFormat)labelFormat);
        }

        /// <summary>
        /// The thermal formats get their command-language names EPL, ZPL and DPL. Any other value
        /// uses the enum's ToString, so None gives "None" and an undefined number gives its digits.
        /// </summary>
        private string GetLabelFormat(OutputFormat labelFormat)
        {
            string retVal = "";

            switch (labelFormat)
            {
                case OutputFormat.Eltron:
                    retVal = "EPL";
                    break;
                case OutputFormat.Zebra:
                    retVal = "ZPL";
                    break;
                case OutputFormat.Datamax:
                    retVal = "DPL";
                    break;
                default:
                    retVal = labelFormat.ToString();
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// A resize of 0, the int default, means 100 percent. The drawn size is scaled from the
        /// bitmap's pixel size and truncated, so 50 percent of 333 by 800 draws 166 by 400. The
        /// image is drawn at the configured left and top margins, in the page's graphics units.
        /// Only one page prints, because HasMorePages is left false.
        /// </summary>
        private void PrintPageHandler(Object o, PrintPageEventArgs e)
        {
            int percentageToResize = 100;
            if (_printSettings.ImageSettings.ResizePercentage != 0)
            {
                percentageToResize = _printSettings.ImageSettings.ResizePercentage;
            }
            int imageHeight = (int)(_bitmapToPrint.Height * (percentageToResize / 100.0));
            int imageWidth = (int)(_bitmapToPrint.Width * (percentageToResize / 100.0));
            e.Graphics.DrawImage(_bitmapToPrint, _printSettings.ImageSettings.LeftMargin, _printSettings.ImageSettings.TopMargin, imageWidth, imageHeight);
        }

        /// <summary>
        /// The stream stays open for the Bitmap's lifetime, as GDI+ may read it again while the
        /// page handler draws.
        /// </summary>
        private Bitmap ConvertToBitmap(string labelContent)
        {
            MemoryStream imageStream = new MemoryStream(Convert.FromBase64String(labelContent));
            // If the data is not a valid image, the Bitmap constructor throws ArgumentException,
            // which PrintItem reports as an error.
            return new Bitmap(imageStream);
        }
    }
}

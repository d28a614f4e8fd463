/*
 * Drives the printer component through the same two entry points the agent uses: the web settings
 * handler, fed JSON bodies, and the hub connector, fed "PrintItem" messages. Each test first saves
 * printer, document or label settings through the handler, then prints and checks the output. Raw
 * formats are read back from the spool folder as "<printer>.prn". Documents are read back as the
 * newest PDF in the PDF folder. The constructor and Dispose delete the three settings files in
 * both the user and the shared scope, so every test starts from default settings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using HubCapp.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telrino.Client.Base;
using Telrino.Client.Printer;
using Telrino.Tests.HubCapp;
using Xunit;

namespace Telrino.Tests.TelrinoClientPrinter
{
    /// <summary>
    /// The printer component as the agent joins it. Raw labels land in the spooler stand-in's
    /// folder; documents go to the CUPS PDF queue "PDF" that .ci/run sets up, whose files appear
    /// in ~/PDF. The agent's page reads the printer list and settings too, and Mono's printer list
    /// is not safe across threads, hence the agent tests' collection.
    /// </summary>
    [Collection("QubeVu")]
    public class PrinterTests : IDisposable
    {
        /// <summary>
        /// The three settings files. Each can exist in the user scope (ApplicationData) and in the
        /// shared scope (CommonApplicationData), and both are checked or deleted.
        /// </summary>
        private static readonly string[] ConfigFiles = { "Printer Setup.xml", "Document Configuration.xml", "Label Configuration.xml" };
        private static readonly string PdfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
        /// <summary>
        /// A fresh spool folder for each test instance, so a ".prn" file read by a test can only
        /// have been written by that test.
        /// </summary>
        private readonly string _spool = Path.Combine(Path.GetTempPath(), "telrino-spool-" + Guid.NewGuid().ToString("N"));
        private readonly IWebConfigHandler _handler;
        private readonly HubCappConnector _connector;

        public PrinterTests()
        {
            // Deleting the settings files before the component is created means it starts from
            // defaults rather than from whatever an earlier test saved.
            DeleteConfigFiles();
            Directory.CreateDirectory(_spool);
            // The spool folder is named through this variable before the component is created, so
            // that raw jobs land in this instance's folder.
            Environment.SetEnvironmentVariable("TELRINO_SPOOL_DIR", _spool);
            AgentComponent component = new AgentComponent();
            _handler = component.GetWebConfigHandler();
            _connector = component.GetConnector(new HubCappServer(StubHost.GatewayUrl, "licence", "machine"));
        }

        public void Dispose()
        {
            DeleteConfigFiles();
            Directory.Delete(_spool, true);
        }

        #region Helpers

        private static string ConfigPath(Environment.SpecialFolder folder, string file)
        {
            // Both scopes use the same subfolder and file name and differ only in the special
            // folder.
            return Path.Combine(Environment.GetFolderPath(folder), "HubCapp Peripheral Agent", file);
        }

        private static void DeleteConfigFiles()
        {
            foreach (string file in ConfigFiles)
            {
                File.Delete(ConfigPath(Environment.SpecialFolder.ApplicationData, file));
                File.Delete(ConfigPath(Environment.SpecialFolder.CommonApplicationData, file));
            }
        }

        private string Request(string resource, string method, object body = null)
        {
            // A null body still sends a stream, an empty one. JSON property names come from the
            // anonymous object's member names.
            byte[] json = Encoding.UTF8.GetBytes(body == null ? "" : JsonConvert.SerializeObject(body));
            return _handler.ProcessWebRequest("", resource, method, new MemoryStream(json));
        }

        private void SetPrinters(bool userConfig = false)
        {
            // thermalFormat 1 is the setting that later messages report as ZPL. With userConfig
            // false, the save goes to the shared scope, as the failed-save test relies on.
            Request("printers", "put", new { thermalPrinter = "Zebra1", thermalFormat = 1, laserPrinter = "PDF", formPrinter = "Form1", userConfig });
        }

        /// <summary>
        /// Two copies of document type 5 ("Commercial Invoice") on the laser printer.
        /// </summary>
        private void SetTwoInvoiceCopies()
        {
            // Only type 5 is listed. Printer is empty, so the type uses the laser printer chosen
            // in SetPrinters, and every job of this type is printed twice.
            Request("documents", "put", new { DocumentInfo = new[] { new { Type = 5, Copies = 2, Printer = "" } }, ResizePercentage = 100 });
        }

        private void PrintItem(int type, OutputFormat format, byte[] content, int stock = 0, string userName = null)
        {
            // Stock defaults to 0, which keeps the queue's default paper. UserName defaults to
            // null, which means no per-user printer.
            HubCappServerTests.Deliver(_connector, "PrintItem",
                new { Type = type, Format = (int)format, Stock = stock, Content = Convert.ToBase64String(content), UserName = userName });
        }

        private byte[] Spooled(string printer)
        {
            // Throws if the component spooled nothing for that printer, which makes a missing job
            // fail the test.
            return File.ReadAllBytes(Path.Combine(_spool, printer + ".prn"));
        }

        private static byte[] Png()
        {
            using (Bitmap bitmap = new Bitmap(200, 100))
            using (MemoryStream stream = new MemoryStream())
            {
                // A black square on the bitmap gives each printed page visible content, in a small
                // image of known size (200 by 100).
                Graphics.FromImage(bitmap).FillRectangle(Brushes.Black, 10, 10, 50, 50);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Runs the print and returns the PDF file the queue wrote for it.
        /// </summary>
        private static string PrintedPdf(Action print)
        {
            Directory.CreateDirectory(PdfFolder);
            // The folder contents are recorded before printing, so any file present afterwards but
            // not before belongs to this job.
            string[] before = Directory.GetFiles(PdfFolder);
            print();
            // Polls for up to 600 rounds of 100 ms, about a minute in all, because the queue
            // writes its file asynchronously.
            for (int i = 0; i < 600; i++)
            {
                string file = Directory.GetFiles(PdfFolder).Except(before).FirstOrDefault();
                if (file != null)
                {
                    // ISO-8859-1 maps every byte to one character, so the binary parts of the PDF
                    // survive and the regexes can scan the whole text.
                    string text = File.ReadAllText(file, Encoding.GetEncoding("ISO-8859-1"));
                    // The trailing %%EOF shows the queue has finished writing. A file still being
                    // written is skipped and polled again.
                    if (text.TrimEnd().EndsWith("%%EOF"))
                    {
                        // Deleting the file keeps the folder from growing across runs. The
                        // before-list already keeps old files out of later results.
                        File.Delete(file);
                        return text;
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("the PDF queue wrote no file");
        }

        private static int Pages(string pdf)
        {
            // The negative lookahead counts "/Type /Page" objects but not "/Type /Pages". For
            // example, a document with two page objects and one page tree gives 2.
            return Regex.Matches(pdf, @"/Type\s*/Page(?![A-Za-z])").Count;
        }

        private static int[] MediaBox(string pdf)
        {
            // Only the first MediaBox with a zero origin is read. Its width and height are in PDF
            // points and are rounded to whole numbers.
            Match box = Regex.Match(pdf, @"/MediaBox\s*\[\s*0\s+0\s+([\d.]+)\s+([\d.]+)");
            return new[] { (int)Math.Round(double.Parse(box.Groups[1].Value)), (int)Math.Round(double.Parse(box.Groups[2].Value)) };
        }

        #endregion

        #region Jobs

        [Fact]
        public void ZebraLabelLandsByteForByteOnTheThermalPrinter()
        {
            SetPrinters();
            byte[] label = Encoding.ASCII.GetBytes("^XA^FO50,50^ADN,36,20^FDShip to^FS^XZ\r\n");

            PrintItem(1, OutputFormat.Zebra, label);

            // The comparison is of whole byte arrays, so the trailing CRLF must also pass through
            // unchanged.
            Assert.Equal(label, Spooled("Zebra1"));
        }

        [Fact]
        public void EscpLabelGoesToTheFormPrinterWithItsCopies()
        {
            SetPrinters();
            SetTwoInvoiceCopies();
            byte[] label = new byte[] { 0x1B, 0x40, 0x41, 0x42, 0x0C };

            PrintItem(5, OutputFormat.ESCP, label);

            // Two copies are configured for type 5, so the spooled file holds the raw bytes twice,
            // back to back, on the form printer rather than on the laser printer.
            Assert.Equal(label.Concat(label), Spooled("Form1"));
        }

        [Fact]
        public void ImageDocumentPrintsOnTheLaserQueueWithItsCopies()
        {
            SetPrinters();
            SetTwoInvoiceCopies();

            string pdf = PrintedPdf(() => PrintItem(5, OutputFormat.Image, Png()));

            // One image times two copies gives two pages.
            Assert.Equal(2, Pages(pdf));
        }

        /// <summary>
        /// Stock 22 is Legal (8.5 by 14 inches); any unlisted stock, such as 0, keeps the queue's
        /// default paper.
        /// </summary>
        [Theory]
        [InlineData(22, 850, 1400)]
        [InlineData(0, 0, 0)]
        public void ActiveReportsDocumentPrintsOnTheStockPaper(int stock, int width, int height)
        {
            SetPrinters();
            SetTwoInvoiceCopies();
            if (stock == 0)
            {
                // For stock 0, the expected size is the PDF queue's own default paper, read at run
                // time in hundredths of an inch.
                PaperSize paper = new PrinterSettings { PrinterName = "PDF" }.DefaultPageSettings.PaperSize;
                width = paper.Width;
                height = paper.Height;
            }

            string pdf = PrintedPdf(() => PrintItem(5, OutputFormat.ActiveReports, Png(), stock));

            Assert.Equal(2, Pages(pdf));
            // Hundredths of an inch become PDF points by multiplying by 72 and dividing by 100.
            // For Legal, 850 by 1400 gives 612 by 1008.
            Assert.Equal(new[] { width * 72 / 100, height * 72 / 100 }, MediaBox(pdf));
        }

        [Fact]
        public void Png16mPicturePrintsOnTheThermalPrinter()
        {
            // Here the PDF queue stands in as the thermal printer, with the laser and form
            // printers left empty. No copies are set, so one page is expected.
            Request("printers", "put", new { thermalPrinter = "PDF", thermalFormat = 1, laserPrinter = "", formPrinter = "" });

            string pdf = PrintedPdf(() => PrintItem(5, OutputFormat.PNG16M, Png()));

            Assert.Equal(1, Pages(pdf));
        }

        [Fact]
        public void PdfDocumentPrintsAtItsOwnPageSizeWithItsCopies()
        {
            SetPrinters();
            SetTwoInvoiceCopies();
            // A minimal two-page PDF whose page tree carries a 420 by 595 MediaBox.
            byte[] document = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj <</Type /Catalog /Pages 2 0 R>> endobj\n"
                + "2 0 obj <</Type /Pages /Kids [3 0 R 4 0 R] /Count 2 /MediaBox [0 0 420 595]>> endobj\n"
                + "3 0 obj <</Type /Page /Parent 2 0 R>> endobj\n4 0 obj <</Type /Page /Parent 2 0 R>> endobj\n"
                + "trailer <</Root 1 0 R>>\n%%EOF\n");

            string pdf = PrintedPdf(() => PrintItem(5, OutputFormat.PDF, document));

            // Two pages times two copies gives four pages.
            Assert.Equal(4, Pages(pdf));
            int[] size = MediaBox(pdf);
            // The ranges allow for the size being rounded or rescaled slightly on the way through
            // the queue.
            Assert.InRange(size[0], 418, 421);
            Assert.InRange(size[1], 593, 596);
        }

        #endregion

        #region Routing and errors

        [Fact]
        public void DocumentsWithoutLaserPrinterOrInAnUnknownFormatAreRefused()
        {
            PrintConnector connector = (PrintConnector)_connector;
            // The connector is called directly with empty content. Before SetPrinters no laser
            // printer exists, so the refusal comes from the missing printer, not from the content.
            PrinterException missing = Assert.Throws<PrinterException>(() => connector.PrintDocument(5, OutputFormat.Image, "", 0, ""));
            Assert.StartsWith("Your document cannot be printed as you have not setup a laser printer", missing.Message);

            SetPrinters();
            // Once a laser printer is set, a format the document path does not handle is refused
            // with its own message.
            PrinterException unknown = Assert.Throws<PrinterException>(() => connector.PrintDocument(5, OutputFormat.Unimark, "", 0, ""));
            Assert.Equal("Unknown printer format.", unknown.Message);
        }

        [Fact]
        public void ThermalLabelInAnotherFormatThanItsPrinterIsRefused()
        {
            SetPrinters();
            PrintConnector connector = (PrintConnector)_connector;
            PrinterException current = Assert.Throws<PrinterException>(() => connector.PrintThermalLabel(1, OutputFormat.Eltron, "", ""));
            // With no per-label printer, the label is checked against the client thermal printer
            // and its format from SetPrinters.
            Assert.Equal("Your thermal label cannot be printed as it is in EPL format and your client thermal printer (Zebra1) is set to ZPL.", current.Message);

            // Label type 1 is given its own printer and format "11", which the message below
            // reports as DPL, so that setting is checked instead of the client one.
            Request("labels", "put", new { LabelInfo = new[] { new { Type = 1, Copies = 1, Printer = "Dmx", Format = "11" } } });
            PrinterException own = Assert.Throws<PrinterException>(() => connector.PrintThermalLabel(1, OutputFormat.Zebra, "", ""));
            Assert.Equal("Your thermal label cannot be printed as it is in ZPL format and your thermal printer (Dmx) is set to DPL.", own.Message);
            // Both refused labels left nothing in the spool folder under the client thermal
            // printer's name.
            Assert.False(File.Exists(Path.Combine(_spool, "Zebra1.prn")));
        }

        [Fact]
        public void UsersWithoutTheirOwnPrinterGetTheSharedOne()
        {
            SetPrinters();
            // The settings are built in code and handed to a new connector, so the per-user
            // printer is set without going through the web page.
            ConfigFile config = new ConfigFile();
            config.LoadConfiguration();
            config.SetCurrentPrinter("alice", "AliceZebra");
            config.SetCurrentFormat("alice", (int)OutputFormat.Zebra);
            PrintConnector connector = new PrintConnector(new HubCappServer(StubHost.GatewayUrl, "licence", "machine"), config);
            byte[] label = Encoding.ASCII.GetBytes("^XA^XZ");

            // The user is stored in lower case but delivered with a capital letter. The first
            // assertion below shows the lookup still finds the user's own printer.
            HubCappServerTests.Deliver(connector, "PrintItem", new { Type = 1, Format = (int)OutputFormat.Zebra, Content = Convert.ToBase64String(label), UserName = "Alice" });
            HubCappServerTests.Deliver(connector, "PrintItem", new { Type = 1, Format = (int)OutputFormat.Zebra, Content = Convert.ToBase64String(label), UserName = "bob" });

            Assert.Equal(label, Spooled("AliceZebra"));
            // The second user has no printer of their own and falls back to the shared thermal
            // printer from SetPrinters.
            Assert.Equal(label, Spooled("Zebra1"));
        }

        #endregion

        #region Settings

        [Fact]
        public void SettingsRoundTripThroughTheirXmlFiles()
        {
            SetPrinters(userConfig: true);
            SetTwoInvoiceCopies();
            Request("labels", "put", new { LabelInfo = new[] { new { Type = 3, Copies = 4, Printer = "Dmx", Format = "11" } } });

            foreach (string file in ConfigFiles)
            {
                // With userConfig true, all three files go to the user scope and none to the
                // shared scope.
                Assert.True(File.Exists(ConfigPath(Environment.SpecialFolder.ApplicationData, file)), file);
                Assert.False(File.Exists(ConfigPath(Environment.SpecialFolder.CommonApplicationData, file)), file);
            }
            // A second component reads the settings only from disk, which proves they were saved
            // rather than kept in memory.
            IWebConfigHandler reloaded = new AgentComponent().GetWebConfigHandler();
            Func<string, JObject> get = resource => JObject.Parse(reloaded.ProcessWebRequest("", resource, "get", null));
            JObject printers = get("printers");
            Assert.Equal("Zebra1", (string)printers["thermalPrinter"]);
            Assert.Equal(1, (int)printers["thermalFormat"]);
            Assert.Equal("PDF", (string)printers["laserPrinter"]);
            Assert.Equal("Form1", (string)printers["formPrinter"]);
            Assert.True((bool)printers["userConfig"]);
            // The reply also lists the installed printers, and these must include the PDF queue.
            Assert.Contains("PDF", printers["printers"].Values<string>());
            JToken invoice = get("documents")["DocumentInfo"].Single(d => (int)d["Type"] == 5);
            Assert.Equal(2, (int)invoice["Copies"]);
            JToken cod = get("labels")["LabelInfo"].Single(l => (int)l["Type"] == 3);
            Assert.Equal(new object[] { 4, "Dmx", "11" }, new object[] { (int)cod["Copies"], (string)cod["Printer"], (string)cod["Format"] });
        }

        /// <summary>
        /// A folder where the user's document file goes stops the save to the user's scope.
        /// </summary>
        [Fact]
        public void FailedSaveKeepsTheStoredSettings()
        {
            SetPrinters();
            string blocked = ConfigPath(Environment.SpecialFolder.ApplicationData, "Document Configuration.xml");
            // A directory at the file's path makes writing that file fail.
            Directory.CreateDirectory(blocked);
            try
            {
                Assert.ThrowsAny<Exception>(() => SetPrinters(userConfig: true));
            }
            finally
            {
                // The directory is removed in finally, so Dispose can delete the settings files
                // even if the assertion fails.
                Directory.Delete(blocked);
            }

            // The shared files written by the first SetPrinters survive the failed save to the
            // user scope.
            foreach (string file in ConfigFiles)
            {
                Assert.True(File.Exists(ConfigPath(Environment.SpecialFolder.CommonApplicationData, file)), file);
            }
        }

        [Fact]
        public void LabelSaveWithAPrinterButNoFormatFails()
        {
            // A label row with a printer but an empty format is refused, and no shared label file
            // is created for it.
            Assert.ThrowsAny<Exception>(() => Request("labels", "put", new { LabelInfo = new[] { new { Type = 3, Copies = 1, Printer = "Dmx", Format = "" } } }));

            Assert.False(File.Exists(ConfigPath(Environment.SpecialFolder.CommonApplicationData, "Label Configuration.xml")));
        }

        [Fact]
        public void UnreadableSettingsFileIsLoggedAndDefaultsServed()
        {
            string setup = ConfigPath(Environment.SpecialFolder.CommonApplicationData, "Printer Setup.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(setup));
            // Truncated XML, so loading the setup file throws an XmlException.
            File.WriteAllText(setup, "<Configuration><User");
            // The current length of the log is noted, so the substring taken later holds only
            // entries logged by the new handler.
            int logged = _handler.ProcessWebRequest("", "log", "get", null).Length;

            IWebConfigHandler handler = new AgentComponent().GetWebConfigHandler();

            // The handler still answers, serving an empty thermal printer as its default.
            Assert.Equal("", (string)JObject.Parse(handler.ProcessWebRequest("", "printers", "get", null))["thermalPrinter"]);
            string entry = handler.ProcessWebRequest("", "log", "get", null).Substring(logged);
            Assert.Contains("System.Xml.XmlException", entry);
            Assert.Contains("PrinterConfiguration.Load", entry);
        }

        [Fact]
        public void TestPrintReachesTheThermalFormAndLaserPrinters()
        {
            // An empty string means the test print succeeded. Type 1 goes to the thermal printer,
            // type 3 to the form printer and type 2 to the laser printer.
            Assert.Equal("", Request("testprint", "put", new { type = 1, printer = "Dmx", format = (int)OutputFormat.Datamax }));
            Assert.StartsWith("\u0002f165\r\n\u0002L", Encoding.ASCII.GetString(Spooled("Dmx")));
            Assert.Equal("", Request("testprint", "put", new { type = 3, printer = "Form1" }));
            Assert.Equal(Encoding.ASCII.GetBytes("Client Printing: Form Test Page\f\r"), Spooled("Form1"));
            Assert.Equal(1, Pages(PrintedPdf(() => Assert.Equal("", Request("testprint", "put", new { type = 2, printer = "PDF" })))));

            // A failed test print returns its message as the reply text rather than throwing.
            Assert.StartsWith("Your label did not print.", Request("testprint", "put", new { type = 1, printer = "", format = 3 }));
        }

        [Fact]
        public void TabsCarryTheirRowsAndScripts()
        {
            var tabs = _handler.GetClientConfigInfo();

            // The tabs come in a fixed order: Printer, Documents, Labels. The later assertions
            // index them by position.
            Assert.Equal(new[] { "Printer", "Documents", "Labels" }, tabs.Select(t => t.Name));
            Assert.Contains("<tr id='5'><td>Commercial Invoice</td>", tabs[1].Content);
            Assert.Contains("<option value=11>Datamax - DPL</option>", tabs[2].Content);
            // The label tab's data placeholder must have been replaced with data before the
            // content is returned.
            Assert.DoesNotContain("@@DATA_MARKER@@", tabs[2].Content);
        }

        #endregion
    }
}

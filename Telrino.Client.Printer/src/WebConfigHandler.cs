/*
 * Serves the printer, document and label settings pages of a web configuration client and answers
 * their data requests. GetClientConfigInfo builds the three tabs from embedded HTML resources and
 * fills the document and label tables with installed printers and rows from the shared ConfigFile.
 * ProcessWebRequest first tries to return the requested name as an embedded file. Only when that
 * fails does it route the name to the JSON get and put handlers, the test print or the log reader.
 * Every settings handler reads or writes through the ConfigFile passed to the constructor, for the
 * empty user name.
 */
namespace Telrino.Client.Printer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.IO;
    using System.Reflection;
    using HubCapp.API;
    using Telrino.Client.Base;
    using Telrino.Client.Printer.Configuration;

    internal class WebConfigHandler : IWebConfigHandler
    {
        public WebConfigHandler(ConfigFile config)
        {
            Config = config;
        }

        /// <summary>
        /// Keeps the handler from being built without a ConfigFile.
        /// </summary>
        private WebConfigHandler() { }

        /// <summary>
        /// Tabs are returned in the order Printers, Documents, Labels; each Links entry names a
        /// script path, and Content holds the tab's HTML.
        /// </summary>
        public List<ClientConfigInfo> GetClientConfigInfo()
        {
            var clientConfigInfoData = new List<ClientConfigInfo>();

            // Printer
            var printerConfigInfo = new ClientConfigInfo();
            printerConfigInfo.Title = "Printers"; // Text that shows up in the tab
            printerConfigInfo.Links = new List<string>() { "printer/printerconfig.js" }; // location within Resources folder
            printerConfigInfo.Content = this.LoadFromResources("printerconfig.html");
            printerConfigInfo.Name = "Printer"; // Only if 'Printers' displayed in tab isn't accurate

            // Documents
            var documentConfigInfo = new ClientConfigInfo();
            documentConfigInfo.Title = "Documents"; // Text that shows up in the tab
            documentConfigInfo.Links = new List<string>() { "documents/documentconfig.js" }; // location within Resources folder
            documentConfigInfo.Content = BuildDocumentData(this.LoadFromResources("documentconfig.html"));
            documentConfigInfo.Name = "Documents"; // Only if 'Documents' displayed in tab isn't accurate

            // Labels
            var labelConfigInfo = new ClientConfigInfo();
            labelConfigInfo.Title = "Labels"; // Text that shows up in the tab
            labelConfigInfo.Links = new List<string>() { "labels/labelconfig.js" }; // location within Resources folder
            labelConfigInfo.Content = BuildLabelData(this.LoadFromResources("labelconfig.html"));
            labelConfigInfo.Name = "Labels"; // Only if 'Labels' displayed in tab isn't accurate
            
            clientConfigInfoData.Add(printerConfigInfo);
            clientConfigInfoData.Add(documentConfigInfo);
            clientConfigInfoData.Add(labelConfigInfo);

            return clientConfigInfoData;
        }

        /// <summary>
        /// This method build a dynamic part of the document tab with the server impacted data.
        /// </summary>
        /// <param name="content">TR document section that can be rebuilt.</param>
        /// <returns>Returns a string of the rebuilt section for document settings.</returns>
        private string BuildDocumentData(string content)
        {
            string documentData = string.Empty;
            // The leading empty option lets a row select no specific printer.
            string printerOptions = "<option></option>";

            // build out the document printer options
            foreach(var printer in PrinterSettings.InstalledPrinters)
            {
                printerOptions += string.Format("<option>{0}</option>", printer);
            }

            // build out the document information to display
            documentData = Config.FormatDocumentRows(
                "<tr id='{0}'><td>{1}</td><td><input class='numbersOnly docCopies' value='{2}'></input></td><td>"
                    + "<select class='docPrinter'>{3}</select></td></tr>", printerOptions);

            // The rows from FormatDocumentRows replace every @@DATA_MARKER@@ in the resource;
            // content without the marker comes back unchanged.
            return content.Replace("@@DATA_MARKER@@", documentData);
        }

        /// <summary>
        /// This method build a dynamic part of the label tab with the server impacted data.
        /// </summary>
        /// <param name="content">TR label section that can be rebuilt.</param>
        /// <returns>Returns a string of the rebuilt section for label settings.</returns>
        private string BuildLabelData(string content)
        {
            string labelData = string.Empty;
            string printerOptions = "<option></option>";

            // build out the label printer options
            foreach (var printer in PrinterSettings.InstalledPrinters)
            {
                printerOptions += string.Format("<option>{0}</option>", printer);
            }

            // build out the label format options
            string printerFormats = "<option value=''></option>";

            // Only three thermal formats are offered, each option value being the OutputFormat
            // number: 2 for Eltron, 3 for Zebra and 11 for Datamax, after an empty option for
            // none.
            printerFormats += string.Format("<option value={0}>{1}</option>", ((int)OutputFormat.Eltron).ToString(), "Eltron - EPL");
            printerFormats += string.Format("<option value={0}>{1}</option>", ((int)OutputFormat.Zebra).ToString(), "Zebra - ZPL");
            printerFormats += string.Format("<option value={0}>{1}</option>", ((int)OutputFormat.Datamax).ToString(), "Datamax - DPL");

            // build out the label information to display
            labelData = Config.FormatLabelRows(
                "<tr id='{0}'><td>{1}</td><td><input class='numbersOnly labelCopies' value='{2}'></input></td><td>"
                    + "<select class='labelPrinter'>{3}</select></td><td><select class='labelFormat'>{4}</select></td></tr>", 
                       printerOptions, printerFormats);

            // Uses the same marker substitution as the document tab, with rows from
            // FormatLabelRows.
            return content.Replace("@@DATA_MARKER@@", labelData);
        }

        /// <summary>
        /// Loads a resource's data and returns the data to the caller
        /// </summary>
        private string LoadFromResources(string resource)
        {
            string result = string.Empty;
            // The manifest name is the assembly name, then Resources, then the given name, so
            // printerconfig.html is looked up as the assembly name followed by
            // .Resources.printerconfig.html. An unknown name gives a null stream, and StreamReader
            // then throws ArgumentNullException, which ProcessWebRequest relies on to detect API
            // routes.
            using (Stream stream = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream($"{Assembly.GetExecutingAssembly().GetName().Name}.Resources.{resource}"))
            using (StreamReader reader = new StreamReader(stream))
            {
                result = reader.ReadToEnd();
            }

            return result;
        }

        public string ProcessWebRequest(string directory, string resource, string method, Stream data)
        {
            // An empty or whitespace resource skips everything and reaches the final throw.
            if (!string.IsNullOrWhiteSpace(resource))
            {
                try
                {
                    // Embedded files take priority, so a resource named like one of the routes
                    // below would be served as a file instead.
                    return LoadFromResources(resource);
                }
                catch (Exception)
                {
                    // Reaching here means no embedded resource matched, so the name is treated as
                    // an API route; the method must be exactly lowercase get or put.
                    switch (resource)
                    {
                        case "printers":
                            if (method == "get")
                            {
                                return GetConfigData();
                            }
                            else if (method == "put")
                            {
                                SaveConfigData(data);
                                return string.Empty;
                            }
                            break;
                        case "documents":
                            if (method == "get")
                            {
                                return GetDocumentData();
                            }
                            else if (method == "put")
                            {
                                SaveDocumentData(data);
                                return string.Empty;
                            }
                            break;
                        case "labels":
                            if (method == "get")
                            {
                                return GetLabelData();
                            }
                            else if (method == "put")
                            {
                                // A label put that SetLabelSettings reports as unsuccessful falls
                                // through to break and ends in the thrown exception, unlike the
                                // document and printer puts, which always return an empty string.
                                bool success;
                                SaveLabelData(data, out success);

                                if(success)
                                    return string.Empty;
                            }
                            break;
                        case "testprint":
                            // Test print failures are reported as the returned message text rather
                            // than thrown, and success returns an empty string.
                            try
                            {
                                TestPrint(data);
                            }
                            catch (Exception error)
                            {
                                return error.Message;
                            }

                            return string.Empty;
                        case "log":
                            return LogData();
                    }
                }
            }

            // Unknown routes, unsupported methods and an unsuccessful label save all end here with
            // an exception that carries no message.
            throw new Exception();
        }

        private string GetConfigData()
        {
            // Builds a ConfigSettings from the shared config for the empty user name and returns
            // it as JSON.
            return Json.ToJson(new ConfigSettings(Config, ""));
        }

        private void SaveConfigData(Stream input, string userName = "")
        {
            ConfigSettings settings = Json.FromJson<ConfigSettings>(input);
            Config.SetCurrentFormPrinter(userName, settings.formPrinter);
            Config.SetCurrentLaserPrinter(userName, settings.laserPrinter);
            Config.SetCurrentPrinter(userName, settings.thermalPrinter);

            // The thermal format arrives as a list index, not an OutputFormat number: 1 maps to
            // Zebra (3), 2 to Datamax (11), and anything else, including 0, to Eltron (2).
            switch (settings.thermalFormat)
            {
                case 1:
                    Config.SetCurrentFormat(userName, (int)OutputFormat.Zebra);
                    break;
                case 2:
                    Config.SetCurrentFormat(userName, (int)OutputFormat.Datamax);
                    break;
                default:
                    Config.SetCurrentFormat(userName, (int)OutputFormat.Eltron);
                    break;
            }

            Config.UserConfig = settings.userConfig;
            // SaveConfiguration runs last, after every value, including the global UserConfig
            // flag, has been set on the shared config.
            Config.SaveConfiguration();
        }

        private string GetDocumentData(string userName = "")
        {
            return Json.ToJson(Config.GetDocumentSettings(userName));
        }

        private void SaveDocumentData(Stream input, string userName = "")
        {
            // The settings are handed to SetDocumentSettings as a whole; unlike the printer put,
            // no SaveConfiguration call is made here.
            DocumentSettings settings = Json.FromJson<DocumentSettings>(input);
            Config.SetDocumentSettings(userName, settings);
        }

        private string GetLabelData(string userName = "")
        {
            return Json.ToJson(Config.GetLabelSettings(userName));
        }

        private void SaveLabelData(Stream input, out bool saveSuccess, string userName = "")
        {
            LabelSettings settings = Json.FromJson<LabelSettings>(input);
            // The result of SetLabelSettings is passed out so ProcessWebRequest can choose between
            // an empty reply and an exception.
            saveSuccess = Config.SetLabelSettings(userName, settings);
        }

        private void TestPrint(Stream printerData)
        {
            TestPrinter testPrinter = Json.FromJson<TestPrinter>(printerData);

            // Type 1 prints on a thermal printer with the chosen format, 2 on a laser printer and
            // 3 on a form printer; any other type prints nothing and still counts as success.
            switch (testPrinter.type)
            {
                case 1:
                    PrinterTest.PrintThermal(testPrinter.printer, testPrinter.format);
                    break;
                case 2:
                    PrinterTest.PrintLaser(testPrinter.printer);
                    break;
                case 3:
                    PrinterTest.PrintForm(testPrinter.printer);
                    break;
            }
        }

        /// <summary>
        /// Set once by the public constructor and used by every settings route.
        /// </summary>
        private ConfigFile Config { get; set; }

        string LogData()
        {
            // Returns the whole log file text, or an empty string when the file does not exist.
            string logPath = Logger.LogFileName;
            if (File.Exists(logPath))
            {
                return File.ReadAllText(logPath);
            }
            return string.Empty;
        }
    }
}

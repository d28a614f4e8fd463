/*
 * Keeps printer, document and label print settings for several users in three XML files, stored
 * either in the per-user application data folder or in the machine-wide one, and turns them into
 * PrintSettings for a given output type. LoadConfiguration must run first: it picks one scope,
 * loads what exists, creates empty objects for what doesn't and seeds default document and label
 * types. The getters and setters then read and change per-user entries in memory, falling back to
 * a blank-name entry when a user has none of their own. SaveConfiguration writes all three files
 * to the scope chosen by UserConfig and removes the other scope's copies; some setters call it
 * themselves, others leave it to the caller.
 */
using Telrino.Client.Printer.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System;

namespace Telrino.Client.Printer
{
    /// <summary>
    /// Every member except the constructor and LoadConfiguration dereferences one of the three
    /// configuration properties, which stay null until LoadConfiguration has run.
    /// </summary>
    class ConfigFile
    {
        /// <summary>
        /// ApplicationData resolves to the current Windows account's roaming profile folder, so
        /// each account has its own set of files; the folder and file name are joined on with a
        /// leading backslash.
        /// </summary>
        private string _userPrinterXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
            + @"\HubCapp Peripheral Agent\Printer Setup.xml";
        /// <summary>
        /// Same folder and file name as the per-user path, but under CommonApplicationData, so the
        /// two scopes differ only in their root folder and are shared by every account on the
        /// machine.
        /// </summary>
        private string _commonPrinterXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
            + @"\HubCapp Peripheral Agent\Printer Setup.xml";
        private string _userDocumentXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
            + @"\HubCapp Peripheral Agent\Document Configuration.xml";
        private string _commonDocumentXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
            + @"\HubCapp Peripheral Agent\Document Configuration.xml";
        private string _userLabelXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
            + @"\HubCapp Peripheral Agent\Label Configuration.xml";
        private string _commonLabelXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
            + @"\HubCapp Peripheral Agent\Label Configuration.xml";

        /// <summary>
        /// Leaves all three configuration properties null; LoadConfiguration has to be called
        /// before any other member.
        /// </summary>
        public ConfigFile()
        {
        }

        #region Properties

        /// <summary>
        /// Label types, each with its per-user label settings; null until LoadConfiguration.
        /// </summary>
        private LabelConfiguration LabelConfiguration { get; set; }

        /// <summary>
        /// Document types, each with its per-user document settings; null until LoadConfiguration.
        /// </summary>
        private DocumentsConfiguration DocumentsConfiguration { get; set; }

        /// <summary>
        /// Holds the UserConfig scope flag and the per-user printer entries that
        /// GetUserPrinterDefaults searches.
        /// </summary>
        private PrinterConfiguration PrinterConfiguration { get; set; }

        #endregion

        /// <summary>
        /// The scope is decided by the printer file alone: if the per-user printer file exists,
        /// only per-user files are read, even when the per-user document or label file is missing
        /// and a machine-wide one exists. Files from the two scopes are never mixed. Example:
        /// per-user printer file present, per-user label file absent, so LabelConfiguration stays
        /// null, becomes an empty object below and then gets the default label list. With no
        /// printer file in either scope, the new printer object has UserConfig false, so the first
        /// save goes to the machine-wide folder.
        /// </summary>
        public void LoadConfiguration()
        {
            // Clearing first makes a repeated call start over, so in-memory changes not yet saved
            // are dropped and a file removed since the last load falls back to defaults.
            PrinterConfiguration = null;
            DocumentsConfiguration = null;
            LabelConfiguration = null;
            if (File.Exists(_userPrinterXmlPath))
            {
                // Load is called on the type in the Configuration namespace; the namespace prefix
                // is needed because the property has the same name as the type.
                PrinterConfiguration = Configuration.PrinterConfiguration.Load(_userPrinterXmlPath);
                if (File.Exists(_userDocumentXmlPath))
                {
                    DocumentsConfiguration = Configuration.DocumentsConfiguration.Load(_userDocumentXmlPath);
                }
                if (File.Exists(_userLabelXmlPath))
                {
                    LabelConfiguration = Configuration.LabelConfiguration.Load(_userLabelXmlPath);
                }
            }
            else if (File.Exists(_commonPrinterXmlPath))
            {
                PrinterConfiguration = Configuration.PrinterConfiguration.Load(_commonPrinterXmlPath);
                if (File.Exists(_commonDocumentXmlPath))
                {
                    DocumentsConfiguration = Configuration.DocumentsConfiguration.Load(_commonDocumentXmlPath);
                }
                if (File.Exists(_commonLabelXmlPath))
                {
                    LabelConfiguration = Configuration.LabelConfiguration.Load(_commonLabelXmlPath);
                }
            }

            // Initialize empty configuration objects and default label and document types
            PrinterConfiguration = PrinterConfiguration ?? new Configuration.PrinterConfiguration() { UserConfig = false };
            DocumentsConfiguration = DocumentsConfiguration ?? new Configuration.DocumentsConfiguration();
            LabelConfiguration = LabelConfiguration ?? new Configuration.LabelConfiguration();
            // Seeding runs after the null fallbacks so it always has a list to work on, and it
            // also runs on loaded files, adding document types they lack.
            InitializeDocumentsConfiguration();
            InitializeLabelConfiguration();
        }

        /// <summary>
        /// Fills the document list in two stages. When the list is empty it adds the full default
        /// set. It then checks by Type for a fixed group, 120, 124 to 128, 1, 147 to 153, 257 and
        /// 272, and appends any that are missing, so a loaded file lacking them gains them.
        /// Matching is by Type only, so an existing entry with one of those Types keeps its own
        /// Name and user settings. Everything added here stays in memory until the next
        /// SaveConfiguration.
        /// </summary>
        private void InitializeDocumentsConfiguration()
        {
            // A non-empty loaded list skips this whole default set, so any of these types it lacks
            // stay missing unless they are among the ones checked below.
            if (DocumentsConfiguration.Documents.Count == 0)
            {
                // Populate with default values
                DocumentsConfiguration.Documents.Add(new Document() { Type = 5, Name = "Commercial Invoice" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 6, Name = "Certificate Of Origin" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 7, Name = "NAFTA Certificate Of Origin" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 8, Name = "SED" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 10, Name = "Manifest" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 11, Name = "Shipment Requisition" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 12, Name = "Manual Ship Information" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 15, Name = "No Wood Packaging" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 16, Name = "Wood Packaging" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 17, Name = "Bill of Lading" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 19, Name = "Pack Slip" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 20, Name = "Mock Invoice" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 21, Name = "Bill of Lading (No charges)" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 22, Name = "Custom International Document 1" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 23, Name = "Custom International Document 2" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 24, Name = "Custom International Document 3" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 25, Name = "Custom LTL Document 1" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 26, Name = "Custom LTL Document 2" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 27, Name = "Custom LTL Document 3" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 28, Name = "Custom General Document 1" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 29, Name = "Custom General Document 2" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 30, Name = "Custom General Document 3" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 31, Name = "Bill of Lading (No carrier)" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 33, Name = "Bill of Lading (No charges & No carrier)" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 35, Name = "B13A" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 36, Name = "Commercial Invoice (Canada)" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 37, Name = "Radiation Reduction" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 38, Name = "Shippers Letter of Instruction" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 39, Name = "Bill of Lading (VICS)" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 40, Name = "Hazardous Document 1" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 41, Name = "Hazardous Document 2" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 42, Name = "Hazardous Document 3" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 43, Name = "Hazardous Content Document 1" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 44, Name = "Hazardous Content Document 2" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 45, Name = "Hazardous Content Document 3" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 49, Name = "Endicia Custom Declaration Continuation Page" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 53, Name = "Caricom" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 57, Name = "High Value Report" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 58, Name = "Hazardous Bill of Lading Report" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 59, Name = "Hazardous Manifest Report" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 60, Name = "Hazardous Shipping Papers" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 61, Name = "Conditional Document 1" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 62, Name = "Conditional Document 2" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 63, Name = "Conditional Document 3" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 65, Name = "Consolidated Commercial Invoice" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 66, Name = "FedEx Transborder Domestic Express Courier Report" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 67, Name = "FedEx Transborder Ground Manifest Report" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 68, Name = "UPS Trade Direct Consolidated Bill of Lading" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 69, Name = "UPS Trade Direct Consolidated Certificate of Origin" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 70, Name = "UPS Trade Direct Consolidated NAFTA Certificate of Origin" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 71, Name = "Bill of Lading (VICS) - Supplemental Pages" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 76, Name = "Bill of Lading (myFreightWorld)" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 80, Name = "FedEx Transborder International Invoice" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 81, Name = "FedEx Transborder Ground Commercial Invoice" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 82, Name = "Bill of Lading (CTSI)" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 83, Name = "Bill of Lading (VICS) - Multiple PO" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 84, Name = "Packing Pack Slip" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 85, Name = "World Ease Doc Box Label" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 86, Name = "World Ease Consolidated Invoice Detail" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 87, Name = "World Ease Master Invoice" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 88, Name = "World Ease Certificate Of Origin" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 89, Name = "World Ease Label" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 90, Name = "Standalone Document 1" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 91, Name = "Standalone Document 2" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 92, Name = "Standalone Document 3" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 147, Name = "Standalone Document 4" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 148, Name = "Standalone Document 5" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 149, Name = "Standalone Document 6" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 150, Name = "Standalone Document 7" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 151, Name = "Standalone Document 8" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 152, Name = "Standalone Document 9" });
                DocumentsConfiguration.Documents.Add(new Document() { Type = 153, Name = "Standalone Document 10" });
            }

            // Check that config includes our newly added document types
            if (DocumentsConfiguration.Documents.Find(x => x.Type == 120) == null)
            {
                // Types 120 and 128 also appear in the default label list; documents and labels
                // are separate lists, so one Type can be present in both.
                DocumentsConfiguration.Documents.Add(new Document() { Type = 120, Name = "Chain of Signature Label" });
            }
            if (DocumentsConfiguration.Documents.Find(x => x.Type == 124) == null)
            {
                DocumentsConfiguration.Documents.Add(new Document() { Type = 124, Name = "Certified Cover Sheet #10" });
            }
            if (DocumentsConfiguration.Documents.Find(x => x.Type == 125) == null)
            {
                DocumentsConfiguration.Documents.Add(new Document() { Type = 125, Name = "Certified Cover Sheet 6 x 9" });
            }
            if (DocumentsConfiguration.Documents.Find(x => x.Type == 126) == null)
            {
                DocumentsConfiguration.Documents.Add(new Document() { Type = 126, Name = "Certified Cover Sheet 6 x 9.5" });
            }
            if (DocumentsConfiguration.Documents.Find(x => x.Type == 127) == null)
            {
                DocumentsConfiguration.Documents.Add(new Document() { Type = 127, Name = "Certified Cover Sheet 9.5 x 12" });
            }
            if (DocumentsConfiguration.Documents.Find(x => x.Type == 128) == null)
            {
                DocumentsConfiguration.Documents.Add(new Document() { Type = 128, Name = "Certified Mail Label" });
            }
            if (DocumentsConfiguration.Documents.Find(x => x.Type == 1) == null)
            {
                // Type 1 is added as a document named "Label", the same Type and name as the first
                // default label.
                DocumentsConfiguration.Documents.Add(new Document() { Type = 1, Name = "Label" });
            }
            // The loop covers the same seven types as the last seven defaults above, so after
            // seeding an empty list it finds each one present and adds nothing; it only adds to
            // loaded lists.
            for (int i = 147; i <= 153; i++)
            {
                // Find runs the lambda immediately, so capturing the loop variable i reads its
                // current value.
                if (DocumentsConfiguration.Documents.Find(x => x.Type == i) == null)
                {
                    // Subtracting 143 gives the name suffix: i = 147 yields "Standalone Document
                    // 4" and i = 153 yields "Standalone Document 10", the same names the default
                    // list uses.
                    int docNum = i - 143;
                    DocumentsConfiguration.Documents.Add(new Document() { Type = i, Name = $"Standalone Document {docNum}" });
                }
            }
            if (DocumentsConfiguration.Documents.Find(x => x.Type == 257) == null)
            {
                DocumentsConfiguration.Documents.Add(new Document() { Type = 257, Name = "Stamp Sheet" });
            }
            if (DocumentsConfiguration.Documents.Find(x => x.Type == 272) == null)
            {
                DocumentsConfiguration.Documents.Add(new Document() { Type = 272, Name = "Stamp Roll" });
            }
        }

        /// <summary>
        /// Labels get defaults only when the list is empty; unlike documents, no types are topped
        /// up afterwards, so a loaded non-empty label list is used as it is. After loading,
        /// AddOutputIfMissing is the place in this class that adds label types.
        /// </summary>
        private void InitializeLabelConfiguration()
        {
            if (LabelConfiguration.Labels.Count == 0)
            {
                // Populate with default values
                LabelConfiguration.Labels.Add(new Label() { Type = 1, Name = "Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 2, Name = "Proof of Delivery" });
                LabelConfiguration.Labels.Add(new Label() { Type = 3, Name = "COD Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 4, Name = "Return Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 9, Name = "Placeholder Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 13, Name = "International Label 1" });
                LabelConfiguration.Labels.Add(new Label() { Type = 14, Name = "International Label 2" });
                LabelConfiguration.Labels.Add(new Label() { Type = 18, Name = "International Signature Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 32, Name = "SSCC Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 34, Name = "Customer Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 46, Name = "Custom Label 1" });
                LabelConfiguration.Labels.Add(new Label() { Type = 47, Name = "Custom Label 2" });
                LabelConfiguration.Labels.Add(new Label() { Type = 48, Name = "Custom Label 3" });
                LabelConfiguration.Labels.Add(new Label() { Type = 50, Name = "Conditional Custom Label 1" });
                LabelConfiguration.Labels.Add(new Label() { Type = 51, Name = "Conditional Custom Label 2" });
                LabelConfiguration.Labels.Add(new Label() { Type = 52, Name = "Conditional Custom Label 3" });
                LabelConfiguration.Labels.Add(new Label() { Type = 54, Name = "Custom Packing Label 1" });
                LabelConfiguration.Labels.Add(new Label() { Type = 55, Name = "Custom Packing Label 2" });
                LabelConfiguration.Labels.Add(new Label() { Type = 56, Name = "Custom Packing Label 3" });
                LabelConfiguration.Labels.Add(new Label() { Type = 77, Name = "Pouch Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 89, Name = "World Ease Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 98, Name = "Batch Summary Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 120, Name = "Chain of Signature Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 128, Name = "Certified Mail Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 165, Name = "TNT Express Routing Label" });
                LabelConfiguration.Labels.Add(new Label() { Type = 219, Name = "Custom Label 4" });
                LabelConfiguration.Labels.Add(new Label() { Type = 220, Name = "Custom Label 5" });
                LabelConfiguration.Labels.Add(new Label() { Type = 221, Name = "Custom Label 6" });
                LabelConfiguration.Labels.Add(new Label() { Type = 222, Name = "Custom Label 7" });
                LabelConfiguration.Labels.Add(new Label() { Type = 223, Name = "Custom Label 8" });
                LabelConfiguration.Labels.Add(new Label() { Type = 224, Name = "Custom Label 9" });
                LabelConfiguration.Labels.Add(new Label() { Type = 225, Name = "Custom Label 10" });
                LabelConfiguration.Labels.Add(new Label() { Type = 226, Name = "Custom Packing Label 4" });
                LabelConfiguration.Labels.Add(new Label() { Type = 227, Name = "Custom Packing Label 5" });
                LabelConfiguration.Labels.Add(new Label() { Type = 228, Name = "Custom Packing Label 6" });
                LabelConfiguration.Labels.Add(new Label() { Type = 229, Name = "Custom Packing Label 7" });
                LabelConfiguration.Labels.Add(new Label() { Type = 230, Name = "Custom Packing Label 8" });
                LabelConfiguration.Labels.Add(new Label() { Type = 231, Name = "Custom Packing Label 9" });
                LabelConfiguration.Labels.Add(new Label() { Type = 232, Name = "Custom Packing Label 10" });
            }
        }

        /// <summary>
        /// The scope is chosen solely by PrinterConfiguration.UserConfig, and all three files are
        /// rewritten on every call, even when only one list changed. Example: with UserConfig true
        /// the files go to the per-user folder and any machine-wide copies are deleted, so other
        /// accounts on the machine that have no per-user files of their own will load defaults next
        /// time.
        /// </summary>
        public void SaveConfiguration()
        {
            // Save Settings
            if (PrinterConfiguration.UserConfig)
            {
                // One directory check covers all three files because they share the printer file's
                // folder; CreateDirectory also creates any missing parent folders.
                string fullDirectory = Path.GetDirectoryName(_userPrinterXmlPath);
                if (!Directory.Exists(fullDirectory))
                {
                    Directory.CreateDirectory(fullDirectory);
                }
                // The three writes run in order, and an exception from any of them ends the method
                // before the remaining writes and deletions.
                PrinterConfiguration.Save(_userPrinterXmlPath);
                DocumentsConfiguration.Save(_userDocumentXmlPath);
                LabelConfiguration.Save(_userLabelXmlPath);
                // The other scope's files are removed only once these are written, so a failed
                // save keeps the stored settings.
                if (File.Exists(_commonPrinterXmlPath))
                {
                    File.Delete(_commonPrinterXmlPath);
                }
                if (File.Exists(_commonDocumentXmlPath))
                {
                    File.Delete(_commonDocumentXmlPath);
                }
                if (File.Exists(_commonLabelXmlPath))
                {
                    File.Delete(_commonLabelXmlPath);
                }
            }
            else
            {
                // The same steps mirrored for the machine-wide folder, used when UserConfig is
                // false, which includes a configuration LoadConfiguration built fresh because no
                // printer file existed.
                string fullDirectory = Path.GetDirectoryName(_commonPrinterXmlPath);
                if (!Directory.Exists(fullDirectory))
                {
                    Directory.CreateDirectory(fullDirectory);
                }
                PrinterConfiguration.Save(_commonPrinterXmlPath);
                DocumentsConfiguration.Save(_commonDocumentXmlPath);
                LabelConfiguration.Save(_commonLabelXmlPath);
                // The other scope's files are removed only once these are written, so a failed
                // save keeps the stored settings.
                if (File.Exists(_userPrinterXmlPath))
                {
                    File.Delete(_userPrinterXmlPath);
                }
                if (File.Exists(_userDocumentXmlPath))
                {
                    File.Delete(_userDocumentXmlPath);
                }
                if (File.Exists(_userLabelXmlPath))
                {
                    File.Delete(_userLabelXmlPath);
                }
            }
        }

        /// <summary>
        /// Setting this only changes the in-memory flag; the files move to the other scope on the
        /// next SaveConfiguration, which also deletes the old scope's copies.
        /// </summary>
        public bool UserConfig
        {
            get
            {
                return PrinterConfiguration.UserConfig;
            }
            set
            {
                PrinterConfiguration.UserConfig = value;
            }
        }

        /// <summary>
        /// Printer choice depends on the format: PNG16M, BMP16M and Datamax use CurrentPrinter,
        /// ESCP uses CurrentFormPrinter, and any other format uses CurrentLaserPrinter, each read
        /// through GetUserPrinterDefaults. Resize and margins come from a printer entry, while
        /// copies, a specific printer, description and type come from the document entry for
        /// outputTypeId. Example: an ESCP request for a user whose document entry names no specific
        /// printer goes to that user's form printer.
        /// </summary>
        public PrintSettings GetDocumentPrintSettings(int outputTypeId, OutputFormat outputFormat, string userName)
        {
            // Prepare Defaults
            string printerName = GetCurrentLaserPrinter(userName);
            if (outputFormat == OutputFormat.PNG16M || outputFormat == OutputFormat.BMP16M || outputFormat == OutputFormat.Datamax)
            {
                printerName = GetCurrentPrinter(userName);
            }
            else if (outputFormat == OutputFormat.ESCP)
            {
                printerName = GetCurrentFormPrinter(userName);
            }
            var printSettings = new PrintSettings(printerName);

            //Prepare User Image Modifications
            var currentUserPrinterConfig = PrinterConfiguration.UserConfigurations.FirstOrDefault(x => x.UserName.ToLower() == userName.ToLower())
                ?? PrinterConfiguration.UserConfigurations.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.UserName));
            // The lookup compares names case-insensitively through ToLower and falls back to an
            // entry whose UserName is empty or whitespace, a wider fallback than
            // GetUserPrinterDefaults, which matches only an empty name. With neither,
            // ImageSettings stays as the PrintSettings constructor left it.
            if (currentUserPrinterConfig != null)
            {
                printSettings.ImageSettings = new ImageSettings
                {
                    ResizePercentage = currentUserPrinterConfig.ResizeImagePercentage,
                    LeftMargin = currentUserPrinterConfig.ImageLeftMargin,
                    TopMargin = currentUserPrinterConfig.ImageTopMargin
                };
            };

            // Prepare the User Specific Printer Item based on format
            var docType = DocumentsConfiguration.Documents.Find(x => x.Type == outputTypeId);
            // For an outputTypeId not in the list, nothing below is set and the caller gets only
            // the format-based printer name and any image settings; AddOutputIfMissing is what
            // adds unknown types to the list.
            if (docType != null)
            {
                // Prepare User Specific Document based on format
                var currentDocTypePrintConfiguration = docType.UserDocumentConfiguration.FirstOrDefault(x => x.UserName.ToLower() == userName.ToLower())
                    ?? docType.UserDocumentConfiguration.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.UserName));
                // Same two-step lookup as for the printer entry: the user's own document entry
                // first, else one with a blank name.
                if (currentDocTypePrintConfiguration == null)
                {
                    // Set Defaults
                    printSettings.Copies = 1;
                    // With no matching entry, one copy goes to the printer chosen from the output
                    // format.
                    printSettings.PrinterName = printerName;
                }
                else
                {
                    // Set Specific Settings
                    printSettings.Copies = currentDocTypePrintConfiguration.Copies > 0 ? (short)currentDocTypePrintConfiguration.Copies : (short)1;
                    // Stored Copies of 0 or less become 1, and 3 stays 3; an empty SpecificPrinter
                    // keeps the printer chosen from the output format.
                    printSettings.PrinterName = !string.IsNullOrEmpty(currentDocTypePrintConfiguration.SpecificPrinter) ? currentDocTypePrintConfiguration.SpecificPrinter : printerName;
                }
                // An unnamed document type is described as "Shipping Document", the same fallback
                // labels use.
                printSettings.Description = !string.IsNullOrEmpty(docType.Name) ? docType.Name : "Shipping Document";
                printSettings.TypeID = docType.Type;
                // Documents get PrinterFormat None here; labels are the ones that carry a stored
                // format.
                printSettings.PrinterFormat = (int)OutputFormat.None;
            }

            return printSettings;
        }

        /// <summary>
        /// Labels start from the user's CurrentPrinter with no format-based choice. When the label
        /// type is known, image settings are PrintSettings.DefaultImageSettings in both branches,
        /// not the user's resize and margin values that documents use.
        /// </summary>
        public PrintSettings GetLabelPrintSettings(int outputTypeId, string userName)
        {
            // Prepare the User Specific Printer Item based on format
            var labelType = LabelConfiguration.Labels.Find(x => x.Type == outputTypeId);
            string printerName = GetCurrentPrinter(userName);
            var printSettings = new PrintSettings(printerName);
            if (labelType != null)
            {
                // Prepare User Specific Label based on format
                var currentUserPrintConfiguration = labelType.UserLabelConfiguration.FirstOrDefault(x => x.UserName.ToLower() == userName.ToLower())
                    ?? labelType.UserLabelConfiguration.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.UserName));
                // The user's own label entry is preferred, compared case-insensitively, else one
                // with an empty or whitespace UserName.
                if (currentUserPrintConfiguration == null)
                {
                    // Set Defaults
                    printSettings.Copies = 1;
                    // Without a per-user entry, a label prints one copy on the current printer
                    // with no stored format.
                    printSettings.ImageSettings = PrintSettings.DefaultImageSettings;
                    printSettings.PrinterName = printerName;
                    printSettings.PrinterFormat = (int)OutputFormat.None;
                }
                else
                {
                    // Set Specific Settings
                    printSettings.Copies = currentUserPrintConfiguration.Copies > 0 ? (short)currentUserPrintConfiguration.Copies : (short)1;
                    printSettings.ImageSettings = PrintSettings.DefaultImageSettings;
                    printSettings.PrinterName = !string.IsNullOrEmpty(currentUserPrintConfiguration.SpecificPrinter) ? currentUserPrintConfiguration.SpecificPrinter : printerName;
                    int printerFormat = 0;
                    // PrinterFormat is stored as a string: a numeric value such as "3" is used
                    // directly as the format code, while an empty or non-numeric value falls back
                    // to None.
                    if (int.TryParse(currentUserPrintConfiguration.PrinterFormat, out printerFormat))
                    {
                        printSettings.PrinterFormat = printerFormat;
                    }
                    else
                    {
                        printSettings.PrinterFormat = (int)OutputFormat.None;
                    }
                }
                // Description and TypeID come from the label type itself, whichever user entry was
                // used.
                printSettings.Description = !string.IsNullOrEmpty(labelType.Name) ? labelType.Name : "Shipping Document";
                printSettings.TypeID = labelType.Type;
            }
            return printSettings;
        }

        /// <summary>
        /// Adds an output type the first time it is seen, so GetDocumentSettings, GetLabelSettings
        /// and the row builders include it. Type IDs of zero or less are ignored. An empty or
        /// whitespace description is replaced by a generated name: ID 300 becomes "Shipping
        /// Document (ID=300)" for a document or "Shipping Label (ID=300)" for a label. An existing
        /// entry is left as it is, even when the description differs.
        /// </summary>
        public void AddOutputIfMissing(int outputTypeId, string outputTypeDescription, bool isDocument)
        {
            // The flag lets either branch trigger a single save, and none at all when the type was
            // already present.
            bool markDirty = false;
            if (outputTypeId > 0)
            {
                if (isDocument)
                {
                    var docType = DocumentsConfiguration.Documents.Find(x => x.Type == outputTypeId);
                    if (docType == null)
                    {
                        if (string.IsNullOrEmpty(outputTypeDescription) || string.IsNullOrWhiteSpace(outputTypeDescription))
                        {
                            outputTypeDescription = $"Shipping Document (ID={outputTypeId})";
                        }
                        DocumentsConfiguration.Documents.Add(new Document() { Type = outputTypeId, Name = outputTypeDescription });
                        markDirty = true;
                    }
                }
                else
                {
                    var labelType = LabelConfiguration.Labels.Find(x => x.Type == outputTypeId);
                    if (labelType == null)
                    {
                        if (string.IsNullOrEmpty(outputTypeDescription) || string.IsNullOrWhiteSpace(outputTypeDescription))
                        {
                            outputTypeDescription = $"Shipping Label (ID={outputTypeId})";
                        }
                        LabelConfiguration.Labels.Add(new Label() { Type = outputTypeId, Name = outputTypeDescription });
                        markDirty = true;
                    }
                }

                if (markDirty)
                {
                    // Saving rewrites all three files in the current scope, not only the list that
                    // changed.
                    SaveConfiguration();
                }
            }
        }

        /// <summary>
        /// Returns the user's CurrentPrinter, else the blank-name entry's, else an empty string
        /// when neither entry exists.
        /// </summary>
        public string GetCurrentPrinter(string userName)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, false);
            return currentUserPrintConfiguration != null ? currentUserPrintConfiguration.CurrentPrinter : string.Empty;
        }

        /// <summary>
        /// Setters pass create = true, so a user without an own entry gets a new one instead of
        /// changing the shared blank-name entry; the change stays in memory until
        /// SaveConfiguration.
        /// </summary>
        public void SetCurrentPrinter(string userName, string printer)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, true);
            currentUserPrintConfiguration.CurrentPrinter = printer;
        }

        /// <summary>
        /// Same fallback chain as GetCurrentPrinter, returning the laser printer value.
        /// </summary>
        public string GetCurrentLaserPrinter(string userName)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, false);
            return currentUserPrintConfiguration != null ? currentUserPrintConfiguration.CurrentLaserPrinter : string.Empty;
        }

        public void SetCurrentLaserPrinter(string userName, string printer)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, true);
            currentUserPrintConfiguration.CurrentLaserPrinter = printer;
        }

        /// <summary>
        /// Same fallback chain, returning the form printer used for ESCP documents.
        /// </summary>
        public string GetCurrentFormPrinter(string userName)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, false);
            return currentUserPrintConfiguration != null ? currentUserPrintConfiguration.CurrentFormPrinter : string.Empty;
        }

        public void SetCurrentFormPrinter(string userName, string printer)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, true);
            currentUserPrintConfiguration.CurrentFormPrinter = printer;
        }

        /// <summary>
        /// With neither a user entry nor a blank-name entry, the format defaults to
        /// OutputFormat.Eltron.
        /// </summary>
        public int GetCurrentFormat(string userName)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, false);
            return currentUserPrintConfiguration != null ? currentUserPrintConfiguration.CurrentFormat : (int)OutputFormat.Eltron;
        }

        public void SetCurrentFormat(string userName, int format)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, true);
            currentUserPrintConfiguration.CurrentFormat = format;
        }

        /// <summary>
        /// Defaults to 100 when no entry exists; the two margin getters below default to 0 in the
        /// same case.
        /// </summary>
        public int GetResizeImagePercentage(string userName)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, false);
            return currentUserPrintConfiguration != null ? currentUserPrintConfiguration.ResizeImagePercentage : 100;
        }

        /// <summary>
        /// None of these setters save; SetDocumentSettings calls SaveConfiguration after them,
        /// otherwise the caller has to.
        /// </summary>
        public void SetResizeImagePercentage(string userName, int percentage)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, true);
            currentUserPrintConfiguration.ResizeImagePercentage = percentage;
        }

        public int GetImageLeftMargin(string userName)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, false);
            return currentUserPrintConfiguration != null ? currentUserPrintConfiguration.ImageLeftMargin : 0;
        }

        public void SetImageLeftMargin(string userName, int margin)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, true);
            currentUserPrintConfiguration.ImageLeftMargin = margin;
        }

        public int GetImageTopMargin(string userName)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, false);
            return currentUserPrintConfiguration != null ? currentUserPrintConfiguration.ImageTopMargin : 0;
        }

        public void SetImageTopMargin(string userName, int margin)
        {
            var currentUserPrintConfiguration = GetUserPrinterDefaults(userName, true);
            currentUserPrintConfiguration.ImageTopMargin = margin;
        }

        /// <summary>
        /// Lists every label type sorted by Name with the user's own copies, printer and format
        /// where set. Only the user's own entry counts here, with no blank-name fallback, so a user
        /// who prints through the shared entry sees empty values even though GetLabelPrintSettings
        /// would use the shared ones. The resize and margin values do fall back, through
        /// GetUserPrinterDefaults.
        /// </summary>
        public LabelSettings GetLabelSettings(string userName)
        {
            var labelSettings = new LabelSettings();
            foreach (var label in LabelConfiguration.Labels.OrderBy(x => x.Name))
            {
                // Labels without a user entry keep whatever LabelInfo starts with for Copies,
                // Printer and Format.
                var labelInfo = new LabelInfo { Type = label.Type };
                var currentUserPrintConfiguration = label.UserLabelConfiguration.FirstOrDefault(x => x.UserName.ToLower() == userName.ToLower());
                if (currentUserPrintConfiguration != null)
                {
                    labelInfo.Copies = currentUserPrintConfiguration.Copies;
                    labelInfo.Printer = currentUserPrintConfiguration.SpecificPrinter;
                    labelInfo.Format = currentUserPrintConfiguration.PrinterFormat;
                }
                labelSettings.LabelInfo.Add(labelInfo);
            }
            labelSettings.ResizePercentage = GetResizeImagePercentage(userName);
            labelSettings.LeftMargin = GetImageLeftMargin(userName);
            labelSettings.TopMargin = GetImageTopMargin(userName);
            return labelSettings;
        }

        /// <summary>
        /// Applies edited label settings for one user and saves once at the end. Each row must have
        /// Printer and Format both filled or both blank; the first row that fails makes the method
        /// return false, and rows handled before it are already changed in memory but not saved by
        /// this call. The resize and margin values in settings are not applied here, unlike
        /// SetDocumentSettings.
        /// </summary>
        public bool SetLabelSettings(string userName, LabelSettings settings)
        {
            foreach (var labelInfo in settings.LabelInfo)
            {
                if ((!string.IsNullOrWhiteSpace(labelInfo.Printer) && string.IsNullOrWhiteSpace(labelInfo.Format))
                    || (string.IsNullOrWhiteSpace(labelInfo.Printer) && !string.IsNullOrWhiteSpace(labelInfo.Format)))
                {
                    return false;
                }
                // Expects every Type in settings to be a configured label, as GetLabelSettings
                // returns them; Find gives null for any other Type.
                var labelType = LabelConfiguration.Labels.Find(x => x.Type == labelInfo.Type);
                var currentUserPrintConfiguration = labelType.UserLabelConfiguration.FirstOrDefault(x => x.UserName.ToLower() == userName.ToLower());
                if (currentUserPrintConfiguration == null)
                {
                    // A new entry is created for the user rather than editing the blank-name
                    // entry, and from then on GetLabelPrintSettings uses it for this user.
                    currentUserPrintConfiguration = new UserLabelConfiguration { UserName = userName };
                    labelType.UserLabelConfiguration.Add(currentUserPrintConfiguration);
                }
                currentUserPrintConfiguration.Copies = labelInfo.Copies;
                currentUserPrintConfiguration.SpecificPrinter = labelInfo.Printer;
                currentUserPrintConfiguration.PrinterFormat = labelInfo.Format;
            }
            SaveConfiguration();
            return true;
        }

        /// <summary>
        /// Builds one row per label, sorted by Name, by filling rowHtml through string.Format: {0}
        /// is the Type, {1} the Name, {2} a fixed copy count of 1, {3} the printers text and {4}
        /// the formats text. Literal braces in rowHtml must be doubled, because a lone brace makes
        /// string.Format throw FormatException. Example: "&lt;tr
        /// id='{0}'&gt;&lt;td&gt;{1}&lt;/td&gt;&lt;/tr&gt;" with label 2 gives "&lt;tr
        /// id='2'&gt;&lt;td&gt;Proof of Delivery&lt;/td&gt;&lt;/tr&gt;".
        /// </summary>
        public string FormatLabelRows(string rowHtml, string printers, string formats)
        {
            var sb = new StringBuilder();
            foreach (var label in LabelConfiguration.Labels.OrderBy(x => x.Name).AsEnumerable())
            {
                sb.Append(string.Format(rowHtml, label.Type, label.Name, 1, printers, formats));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same as FormatLabelRows for documents, but with only four values, {0} to {3}, and no
        /// formats column; a {4} in rowHtml would make string.Format throw FormatException.
        /// </summary>
        public string FormatDocumentRows(string rowHtml, string printers)
        {
            var sb = new StringBuilder();
            foreach (var document in DocumentsConfiguration.Documents.OrderBy(x => x.Name).AsEnumerable())
            {
                sb.Append(string.Format(rowHtml, document.Type, document.Name, 1, printers));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Document counterpart of GetLabelSettings without a format: sorted by Name, only the
        /// user's own entry counts for copies and printer, while resize and margins fall back
        /// through GetUserPrinterDefaults.
        /// </summary>
        public DocumentSettings GetDocumentSettings(string userName)
        {
            var retVal = new DocumentSettings();
            foreach (var document in DocumentsConfiguration.Documents.OrderBy(x => x.Name).AsEnumerable())
            {
                var documentInfo = new DocumentInfo { Type = document.Type };
                var currentUserPrintConfiguration = document.UserDocumentConfiguration.FirstOrDefault(x => x.UserName.ToLower() == userName.ToLower());
                if (currentUserPrintConfiguration != null)
                {
                    documentInfo.Copies = currentUserPrintConfiguration.Copies;
                    documentInfo.Printer = currentUserPrintConfiguration.SpecificPrinter;
                }
                retVal.DocumentInfo.Add(documentInfo);
            }
            retVal.ResizePercentage = GetResizeImagePercentage(userName);
            retVal.LeftMargin = GetImageLeftMargin(userName);
            retVal.TopMargin = GetImageTopMargin(userName);
            return retVal;
        }

        /// <summary>
        /// Writes per-document copies and printers for the user, then the image values through the
        /// printer setters, and saves once at the end. There is no validation and the result is
        /// always true. Each DocumentInfo Type is expected to name a configured document, since
        /// Find gives null for any other.
        /// </summary>
        public bool SetDocumentSettings(string userName, DocumentSettings settings)
        {
            foreach (var docInfo in settings.DocumentInfo)
            {
                var document = DocumentsConfiguration.Documents.Find(x => x.Type == docInfo.Type);
                var currentUserPrintConfiguration = document.UserDocumentConfiguration.FirstOrDefault(x => x.UserName.ToLower() == userName.ToLower());
                if (currentUserPrintConfiguration == null)
                {
                    currentUserPrintConfiguration = new UserDocumentConfiguration { UserName = userName };
                    document.UserDocumentConfiguration.Add(currentUserPrintConfiguration);
                }
                currentUserPrintConfiguration.Copies = docInfo.Copies;
                currentUserPrintConfiguration.SpecificPrinter = docInfo.Printer;
            }
            // These setters create the user's own printer entry if missing, so from then on
            // GetCurrentPrinter and the other getters read that entry instead of the blank-name
            // one, and its printer fields start at UserPrinterConfiguration's defaults.
            SetResizeImagePercentage(userName, settings.ResizePercentage);
            SetImageLeftMargin(userName, settings.LeftMargin);
            SetImageTopMargin(userName, settings.TopMargin);
            SaveConfiguration();
            return true;
        }

        /// <summary>
        /// Finds the user's printer entry by case-insensitive name; userName must not be null,
        /// since ToLower is called on it. If the entry is missing and create is true, a new entry
        /// holding only the name is appended. Otherwise a non-empty name falls back to the entry
        /// whose name is exactly the empty string, through one recursive call whose empty name
        /// stops further recursion. Example: a name with no entry looks up "" and returns that
        /// entry, or null if there is none.
        /// </summary>
        private UserPrinterConfiguration GetUserPrinterDefaults(string userName, bool create = false)
        {
            var currentUserConfiguration = PrinterConfiguration.UserConfigurations.Find(x => x.UserName.ToLower() == userName.ToLower());
            if (currentUserConfiguration == null)
            {
                if (create)
                {
                    currentUserConfiguration = new UserPrinterConfiguration
                    {
                        UserName = userName
                    };
                    PrinterConfiguration.UserConfigurations.Add(currentUserConfiguration);
                }
                else if (!string.IsNullOrEmpty(userName))
                {
                    // create defaults to false here, so the fallback never adds a blank-name
                    // entry.
                    currentUserConfiguration = GetUserPrinterDefaults(string.Empty);
                }
            }
            return currentUserConfiguration;
        }
    }
}

/*
 * Holds one output type's print settings. The public constructor fills in defaults: one copy,
 * "Shipping Document", the given printer, format None, type None and the shared
 * DefaultImageSettings.
 */
namespace Telrino.Client.Printer
{
    internal class PrintSettings
    {
        static PrintSettings()
        {
            DefaultImageSettings = ImageSettings.Default;
        }
        private PrintSettings()
        {
        }

        public PrintSettings(string defaultPrinter)
        {
            Copies = 1;
            Description = "Shipping Document";
            // Every instance made by this constructor refers to the same ImageSettings object, so
            // changing its margins or resize on one changes them for all.
            ImageSettings = DefaultImageSettings;
            PrinterName = defaultPrinter;
            PrinterFormat = (int)OutputFormat.None;
            TypeID = (int)DocumentType.None;
        }
        public int TypeID { get; set; }
        public short Copies { get; set; }
        public string Description { get; set; }
        public ImageSettings ImageSettings { get; set; }
        public string PrinterName { get; set; }
        public int PrinterFormat {get; set;}
        public static ImageSettings DefaultImageSettings { get; set; }
    }
}

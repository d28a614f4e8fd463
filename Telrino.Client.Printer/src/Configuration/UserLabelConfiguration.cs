/*
 * Adds a printer format to the per-user document settings, empty by default.
 */
namespace Telrino.Client.Printer.Configuration
{
    using System.Xml.Serialization;

    public class UserLabelConfiguration : UserDocumentConfiguration
    {
        public UserLabelConfiguration()
        {
            PrinterFormat = string.Empty;
        }

        public string PrinterFormat { get; set; }
    }
}

/*
 * Holds per-user document output settings, keyed by a Name attribute; a new entry defaults to an
 * empty user name, one copy and no specific printer.
 */
namespace Telrino.Client.Printer.Configuration
{
    using System.Xml.Serialization;

    public class UserDocumentConfiguration
    {
        public UserDocumentConfiguration()
        {
            UserName = string.Empty;
            Copies = 1;
            SpecificPrinter = string.Empty;
        }

        [XmlAttribute("Name")]
        public string UserName { get; set; }

        public int Copies { get; set; }
        public string SpecificPrinter { get; set; }
    }
}

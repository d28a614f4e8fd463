/*
 * Holds one document output's type number and name plus per-user copy and printer settings, each
 * serialized as a repeated User element.
 */
namespace Telrino.Client.Printer.Configuration
{
    using System.Xml.Serialization;

    public class Document : OutputBase
    {
        public Document()
        {
            UserDocumentConfiguration = new System.Collections.Generic.List<UserDocumentConfiguration>();
        }

        [XmlElement("User")]
        public System.Collections.Generic.List<UserDocumentConfiguration> UserDocumentConfiguration { get; set; }
    }
}

/*
 * Loads and saves document print settings as XML, upgrading files in an older layout along the
 * way. Load first parses the file to check its layout. An old file goes through ConvertFromXml,
 * which rebuilds every entry and writes the result back over the same path before returning it. A
 * current file is deserialized directly.
 */
namespace Telrino.Client.Printer.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Each Documents element holds a type and name plus per-user User entries.
    /// </summary>
    [XmlRoot("DocumentConfiguration")]
    public class DocumentsConfiguration
    {
        /// <summary>
        /// XmlElement on a list writes each Document as a repeated Documents element straight under
        /// the root, with no wrapper element.
        /// </summary>
        [XmlElement("Documents")]
        public List<Document> Documents { get; set; }

        public DocumentsConfiguration()
        {
            // Starting with an empty list lets ConvertFromXml add entries at once.
            Documents = new List<Document>();
        }

        public static DocumentsConfiguration Load(string filePath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // A missing file or malformed XML throws here and ends in the catch below, so Load
                // returns null.
                doc.Load(filePath);
                XmlNode copiesNode = doc.SelectSingleNode("/DocumentConfiguration/Documents/Copies");
                XmlNode specificPrinterNode = doc.SelectSingleNode("/DocumentConfiguration/Documents/SpecificPrinter");
                // Copies or SpecificPrinter directly under Documents marks the old layout.
                if (copiesNode != null || specificPrinterNode != null)
                {
                    return ConvertFromXml(doc, filePath);
                }
                else
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(DocumentsConfiguration));

                    if (File.Exists(filePath))
                    {
                        using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                        {
                            return (DocumentsConfiguration)xmlSerializer.Deserialize(fileStream);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Logger.WriteLine(error);
            }

            // Null signals a missing or unreadable file; the error is only logged.
            return null;

        }

        public void Save(string filePath)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(DocumentsConfiguration));

            // FileMode.Create truncates any existing file before the new content is written.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                XmlSerializerNamespaces xmlNamespace = new XmlSerializerNamespaces();
                // An empty prefix mapped to an empty namespace keeps the serializer from adding
                // xsi and xsd declarations to the root.
                xmlNamespace.Add("", "");
                xmlSerializer.Serialize(fileStream, this, xmlNamespace);
            }
        }

        private static DocumentsConfiguration ConvertFromXml(XmlDocument xmlDoc, string filePath)
        {
            var converted = new DocumentsConfiguration();

            // Every old Documents element needs Type, Name, Copies and SpecificPrinter, or
            // conversion throws and Load returns null.
            foreach(XmlNode node in xmlDoc.SelectNodes("/DocumentConfiguration/Documents"))
            {
                Document document = new Document
                {
                    Type = Convert.ToInt32(node.SelectSingleNode("Type").InnerText),
                    Name = node.SelectSingleNode("Name").InnerText
                };

                // Each old entry becomes exactly one per-user entry with an empty UserName, the
                // shared default, holding the old Copies and SpecificPrinter values.
                document.UserDocumentConfiguration.Add(new UserDocumentConfiguration
                {
                    UserName = string.Empty,
                    Copies = Convert.ToInt32(node.SelectSingleNode("Copies").InnerText),
                    SpecificPrinter = node.SelectSingleNode("SpecificPrinter").InnerText
                });

                converted.Documents.Add(document);
            }

            // Saving here replaces the old file with the converted layout.
            converted.Save(filePath);
            return converted;
        }
    }
}

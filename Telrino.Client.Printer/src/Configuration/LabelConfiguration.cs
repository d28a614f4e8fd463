/*
 * Reads and writes the label settings file through XmlSerializer, converting a flat layout on
 * load. Load probes the file for Copies, SpecificPrinter or PrinterFormat directly under a Labels
 * element. If any of them is present, ConvertFromXml rebuilds the data and saves it straight back
 * in the serialized shape, so later loads take the serializer path.
 */
namespace Telrino.Client.Printer.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    [XmlRoot("LabelConfiguration")]
    public class LabelConfiguration
    {
        /// <summary>
        /// Each Label is written as its own Labels element under the root, which is why the
        /// flat-layout conversion treats every Labels node as one label.
        /// </summary>
        [XmlElement("Labels")]
        public List<Label> Labels { get; set; }

        public LabelConfiguration()
        {
            Labels = new List<Label>();
        }

        /// <summary>
        /// Any failure, including a missing or malformed file, is logged and yields null, so
        /// callers must handle a null result.
        /// </summary>
        public static LabelConfiguration Load(string filePath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode copiesNode = doc.SelectSingleNode("/LabelConfiguration/Labels/Copies");
                XmlNode specificPrinterNode = doc.SelectSingleNode("/LabelConfiguration/Labels/SpecificPrinter");
                XmlNode printerFormatNode = doc.SelectSingleNode("/LabelConfiguration/Labels/PrinterFormat");
                if (copiesNode != null || specificPrinterNode != null || printerFormatNode != null)
                {
                    return ConvertFromXml(doc, filePath);
                }
                else
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(LabelConfiguration));

                    if (File.Exists(filePath))
                    {
                        using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                        {
                            return (LabelConfiguration)xmlSerializer.Deserialize(fileStream);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Logger.WriteLine(error);
            }

            return null;

        }

        public void Save(string filePath)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(LabelConfiguration));

            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                XmlSerializerNamespaces xmlNamespace = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding
                // xsi and xsd namespace declarations to the root element.
                xmlNamespace.Add("", "");
                xmlSerializer.Serialize(fileStream, this, xmlNamespace);
            }
        }

        private static LabelConfiguration ConvertFromXml(XmlDocument xmlDoc, string filePath)
        {
            var converted = new LabelConfiguration();

            foreach(XmlNode node in xmlDoc.SelectNodes("/LabelConfiguration/Labels"))
            {
                Label label = new Label
                {
                    Type = Convert.ToInt32(node.SelectSingleNode("Type").InnerText),
                    Name = node.SelectSingleNode("Name").InnerText
                };

                // The flat layout holds one setting set per label, so it becomes a single entry
                // with the empty user name. A missing Type, Name, Copies, SpecificPrinter or
                // PrinterFormat node, or non-numeric Type or Copies text, throws, and Load then
                // returns null.
                label.UserLabelConfiguration.Add(new UserLabelConfiguration()
                {
                    UserName = string.Empty,
                    Copies = Convert.ToInt32(node.SelectSingleNode("Copies").InnerText),
                    SpecificPrinter = node.SelectSingleNode("SpecificPrinter").InnerText,
                    PrinterFormat = node.SelectSingleNode("PrinterFormat").InnerText
                });

                converted.Labels.Add(label);
            }

            // Saving here overwrites the file in the serialized shape, so the flat layout is
            // converted only once.
            converted.Save(filePath);
            return converted;
        }
    }
}

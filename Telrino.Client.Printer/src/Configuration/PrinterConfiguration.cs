/*
 * Loads and saves the printer settings file, which keeps global UserConfig and LockConfig flags
 * plus a list of per-user printer selections. Load first looks for top-level printer elements such
 * as CurrentPrinter or ImageTopMargin. If one exists, ConvertFromXml folds them into a single
 * default user entry and rewrites the file; otherwise XmlSerializer reads the file directly. The
 * two flags are serialized through string wrapper properties, so the stored text stays lowercase
 * while several spellings still parse.
 */
namespace Telrino.Client.Printer.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    [XmlRoot("Configuration")]
    public class PrinterConfiguration
    {
        public PrinterConfiguration()
        {
            UserConfigurations = new List<UserPrinterConfiguration>();
        }

        [XmlElement("UserConfig")]
        public string UserConfigString
        {
            get
            {
                return XmlConvert.ToString(this.UserConfig); // ToString converts to uppercase boolean. Consumers require lowercase.
            }
            set
            {
                bool result;

                // bool.TryParse takes true or false in any letter case. For other text,
                // XmlConvert.ToBoolean also accepts 1 and 0, so "1" becomes true, and any other
                // text throws FormatException during deserialization.
                if (!bool.TryParse(value, out result))
                    result = XmlConvert.ToBoolean(value);

                this.UserConfig = result;
            }
        }

        [XmlElement("LockConfig")]
        public string LockConfigString
        {
            get
            {
                return XmlConvert.ToString(LockConfig); // ToString converts to uppercase boolean. Consumers require lowercase.
            }
            set
            {
                bool result;

                // Parsing works as in UserConfigString: words in any letter case first, then XML
                // boolean forms such as 0.
                if (!bool.TryParse(value, out result))
                    result = XmlConvert.ToBoolean(value);

                LockConfig = result;
            }
        }

        [XmlIgnore]
        public bool UserConfig { get; set; }

        [XmlIgnore]
        public bool LockConfig { get; set; }

        /// <summary>
        /// Serialized as repeated User elements, each with a Name attribute; the entry with an
        /// empty name is the one the flat-layout conversion creates.
        /// </summary>
        [XmlElement("User")]
        public List<UserPrinterConfiguration> UserConfigurations { get; set; }

        /// <summary>
        /// Returns null after logging on any failure, including a missing file or an unreadable
        /// value in the flat layout.
        /// </summary>
        public static PrinterConfiguration Load(string filePath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode currentPrinterNode = doc.SelectSingleNode("/Configuration/CurrentPrinter");
                XmlNode currentFormatNode = doc.SelectSingleNode("/Configuration/CurrentFormat");
                XmlNode currentLaserPrinterNode = doc.SelectSingleNode("/Configuration/CurrentLaserPrinter");
                XmlNode currentFormPrinterNode = doc.SelectSingleNode("/Configuration/CurrentFormPrinter");
                XmlNode resizeImagePercentageNode = doc.SelectSingleNode("/Configuration/ResizeImagePercentage");
                XmlNode imageLeftMarginNode = doc.SelectSingleNode("/Configuration/ImageLeftMargin");
                XmlNode imageTopMarginNode = doc.SelectSingleNode("/Configuration/ImageTopMargin");

                // Any one of these top-level elements is enough to treat the whole file as the
                // flat layout.
                if (currentPrinterNode != null || currentFormatNode != null || currentLaserPrinterNode != null || currentFormPrinterNode != null
                    || resizeImagePercentageNode != null || imageLeftMarginNode != null || imageTopMarginNode != null)
                {
                    return ConvertFromXml(doc, filePath);
                }
                else
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(PrinterConfiguration));

                    if (File.Exists(filePath))
                    {
                        using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                        {
                            return (PrinterConfiguration)xmlSerializer.Deserialize(fileStream);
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
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(PrinterConfiguration));
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                XmlSerializerNamespaces xmlNamespace = new XmlSerializerNamespaces();
                xmlNamespace.Add("", "");
                xmlSerializer.Serialize(fileStream, this, xmlNamespace);
            }
        }

        private static PrinterConfiguration ConvertFromXml(XmlDocument xmlDoc, string filePath)
        {
            var converted = new PrinterConfiguration();
            // Convert.ToBoolean accepts only the words true or false, in any letter case. A
            // missing UserConfig or LockConfig node throws, which makes Load return null.
            converted.UserConfig = Convert.ToBoolean(xmlDoc.SelectSingleNode("/Configuration/UserConfig").InnerText);
            converted.LockConfig = Convert.ToBoolean(xmlDoc.SelectSingleNode("/Configuration/LockConfig").InnerText);
            UserPrinterConfiguration defaultUser = new UserPrinterConfiguration
            {
                UserName = string.Empty,
                CurrentPrinter = xmlDoc.SelectSingleNode("/Configuration/CurrentPrinter").InnerText,
                CurrentFormat = Convert.ToInt32(xmlDoc.SelectSingleNode("/Configuration/CurrentFormat").InnerText),
                CurrentLaserPrinter = xmlDoc.SelectSingleNode("/Configuration/CurrentLaserPrinter").InnerText
            };

            // CurrentFormPrinter may be absent. The empty catch keeps the constructor's empty
            // string instead of failing the load.
            try
            {
                defaultUser.CurrentFormPrinter = xmlDoc.SelectSingleNode("/Configuration/CurrentFormPrinter").InnerText;
            }
            catch
            {
            }

            XmlNode node = null;

            // The image settings are optional too; when they are absent, they keep the defaults of
            // 100 percent and zero margins.
            node = xmlDoc.SelectSingleNode("/Configuration/ResizeImagePercentage");
            if (node != null)
            {
                defaultUser.ResizeImagePercentage = Convert.ToInt32(node.InnerText);
            }

            node = xmlDoc.SelectSingleNode("/Configuration/ImageLeftMargin");
            if (node != null)
            {
                defaultUser.ImageLeftMargin = Convert.ToInt32(node.InnerText);
            }

            node = xmlDoc.SelectSingleNode("/Configuration/ImageTopMargin");
            if (node != null)
            {
                defaultUser.ImageTopMargin = Convert.ToInt32(node.InnerText);
            }

            // Replacing the list leaves exactly one user entry, the default one.
            converted.UserConfigurations = new List<UserPrinterConfiguration>();
            converted.UserConfigurations.Add(defaultUser);

            // Writing the converted data back means the next Load finds none of the top-level
            // elements and uses the serializer.
            converted.Save(filePath);
            return converted;
        }
    }
}

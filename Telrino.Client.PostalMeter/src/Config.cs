/*
 * Reads and writes the postal meter settings as a flat XML file under the common application data
 * folder. The constructor calls Load at once, so a new instance already holds the stored values or
 * defaults. Save writes every property back as one child element of Configuration, creating the
 * folder if needed. Enum values are saved as numbers and read back with Enum.Parse, which accepts
 * either numbers or member names.
 */
namespace Telrino.Client.PostalMeter
{
    using Configuration;
    using System;
    using System.IO;
    using System.Xml;

    internal class Config
    {
        #region Private Members

        /// <summary>
        /// Shared by Load and Save so both always use the same file; it is joined with a backslash
        /// separator.
        /// </summary>
        private static readonly string CommonPostalMeterXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HubCapp Peripheral Agent\Postal Meter Setup.xml";

        #endregion

        #region Public Properties

        public MeterType CurrentType { get; set; }

        public MeterConnectionType CurrentConnectionType;

        public string CurrentComPort { get; set; }

        public string CurrentName { get; set; }

        public string CurrentDescription { get; set; }

        public int CurrentBatchModeTimeout { get; set; }

        public bool CurrentLogStatus { get; set; }

        #endregion

        #region Constructor

        public Config()
        {
            Load();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each element is optional, and a missing one falls back to its default: DMSeries, USB,
        /// empty port, "Postal Meter", empty description, 60 and false. Any read or parse error,
        /// such as a non-numeric timeout, drops into the catch, which resets every property,
        /// including ones already read.
        /// </summary>
        public void Load()
        {
            try
            {
                if (File.Exists(CommonPostalMeterXmlPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(CommonPostalMeterXmlPath);

                    XmlNode currentType = xmlDoc.SelectSingleNode("/Configuration/CurrentType");
                    XmlNode currentConnectionType = xmlDoc.SelectSingleNode("/Configuration/CurrentConnectionType");
                    XmlNode currentComPort = xmlDoc.SelectSingleNode("/Configuration/CurrentComPort");
                    XmlNode currentName = xmlDoc.SelectSingleNode("/Configuration/CurrentName");
                    XmlNode currentDescription = xmlDoc.SelectSingleNode("/Configuration/CurrentDescription");
                    XmlNode currentBatchModeTimeout = xmlDoc.SelectSingleNode("/Configuration/CurrentBatchModeTimeout");
                    XmlNode currentLogStatus = xmlDoc.SelectSingleNode("/Configuration/CurrentLogStatus");

                    CurrentType = (currentType != null) ? (MeterType)(Enum.Parse(typeof(MeterType), currentType.InnerText)) : MeterType.DMSeries;
                    CurrentConnectionType = (currentConnectionType != null) ? (MeterConnectionType)(Enum.Parse(typeof(MeterConnectionType), currentConnectionType.InnerText)) : MeterConnectionType.USB;
                    CurrentComPort = currentComPort != null ? currentComPort.InnerText : string.Empty;
                    CurrentName = currentName != null ? currentName.InnerText : "Postal Meter";
                    CurrentDescription = currentDescription != null ? currentDescription.InnerText : string.Empty;
                    CurrentBatchModeTimeout = currentBatchModeTimeout != null ? Convert.ToInt32(currentBatchModeTimeout.InnerText) : 60;
                    // Convert.ToBoolean accepts the "True" or "False" text written by Save,
                    // ignoring case.
                    CurrentLogStatus = currentLogStatus != null ? Convert.ToBoolean(currentLogStatus.InnerText) : false;
                }
                else
                {
                    // With no file, only the name and timeout are set; the other properties keep
                    // their type defaults, so CurrentComPort and CurrentDescription stay null
                    // rather than empty.
                    CurrentName = "Postal Meter";
                    CurrentBatchModeTimeout = 60;
                }
            }
            catch (Exception)
            {
                // These defaults differ from the missing-element ones in one place: the
                // description becomes "Postal Meter" instead of empty.
                CurrentType = MeterType.DMSeries;
                CurrentConnectionType = MeterConnectionType.USB ;
                CurrentComPort = string.Empty;
                CurrentName = "Postal Meter";
                CurrentDescription = "Postal Meter";
                CurrentBatchModeTimeout = 60;
                CurrentLogStatus = false;
            }
        }

        /// <summary>
        /// Builds the whole document in memory before touching disk and has no catch, so I/O errors
        /// such as a denied write reach the caller; an existing file is overwritten.
        /// </summary>
        public void Save()
        {
            XmlDocument xmlDoc = new XmlDocument();

            XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(docNode);

            XmlElement configurationNode = xmlDoc.CreateElement("Configuration");
            xmlDoc.AppendChild(configurationNode);

            XmlElement settingNode = xmlDoc.CreateElement("CurrentType");
            // Format "d" writes the enum's underlying integer rather than the member name, which
            // Load's Enum.Parse turns back into the enum.
            settingNode.InnerText = CurrentType.ToString("d");
            configurationNode.AppendChild(settingNode);

            settingNode = xmlDoc.CreateElement("CurrentConnectionType");
            settingNode.InnerText = CurrentConnectionType.ToString("d");
            configurationNode.AppendChild(settingNode);

            settingNode = xmlDoc.CreateElement("CurrentComPort");
            settingNode.InnerText = CurrentComPort;
            configurationNode.AppendChild(settingNode);

            settingNode = xmlDoc.CreateElement("CurrentName");
            settingNode.InnerText = CurrentName;
            configurationNode.AppendChild(settingNode);

            settingNode = xmlDoc.CreateElement("CurrentDescription");
            settingNode.InnerText = CurrentDescription;
            configurationNode.AppendChild(settingNode);

            settingNode = xmlDoc.CreateElement("CurrentBatchModeTimeout");
            settingNode.InnerText = CurrentBatchModeTimeout.ToString();
            configurationNode.AppendChild(settingNode);

            settingNode = xmlDoc.CreateElement("CurrentLogStatus");
            settingNode.InnerText = CurrentLogStatus.ToString();
            configurationNode.AppendChild(settingNode);

            // The folder under common application data may not exist on the first save, so it is
            // created before writing.
            string parentFolder = Path.GetDirectoryName(CommonPostalMeterXmlPath);
            if (!Directory.Exists(parentFolder))
            {
                Directory.CreateDirectory(parentFolder);
            }
            xmlDoc.Save(CommonPostalMeterXmlPath);
        }

        #endregion
    }
}

/*
 * Reads and writes the HubCapp server, license and machine settings, plus a per-user flag, as a
 * small XML file. Load prefers the per-user file over the machine-wide one and keeps the
 * constructor defaults when neither exists or a node is missing. Save writes either the per-user
 * file or the machine-wide file, depending on UserConfig.
 */
using System;
using System.IO;
using System.Xml;

namespace Telrino.Client.ClientAgent
{
    /// <summary>
    /// Config object for listener application.
    /// </summary>
    class Config
    {
        /// <summary>
        /// The common path is under all-users application data; the user path below is under the
        /// current user's roaming application data. Both use the same folder and file name.
        /// </summary>
        private static readonly string commonConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\HubCapp Peripheral Agent\\HubCapp Peripheral Agent Setup.xml";
        private static readonly string userConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\HubCapp Peripheral Agent\\HubCapp Peripheral Agent Setup.xml";
        /// <summary>
        /// Contructor
        /// </summary>
        public Config()
        {
            // Empty defaults remain whenever a node is absent, and AppContext treats any empty
            // setting as incomplete and does not connect.
            HubCappMachine = string.Empty;
            HubCappServer = string.Empty;
            HubCappLicense = string.Empty;
            // Defaulting to true means Save writes the per-user file unless a loaded file says
            // otherwise.
            UserConfig = true;
        }

        /// <summary>
        /// Load the config
        /// </summary>
        public void Load()
        {
            XmlDocument document = null;
            // When both files exist, only the user file is read; the common file is ignored
            // entirely.
            if (File.Exists(userConfigPath))
            {
                document = new XmlDocument();
                document.Load(userConfigPath);
            }
            else if (File.Exists(commonConfigPath))
            {
                document = new XmlDocument();
                document.Load(commonConfigPath);
            }
            if (document != null)
            {
                XmlNode nodeServer = document.SelectSingleNode("/Configuration/HubCappServer");
                XmlNode nodeLicense = document.SelectSingleNode("/Configuration/HubCappLicense");
                XmlNode nodeMachine = document.SelectSingleNode("/Configuration/HubCappMachine");
                XmlNode nodeUserConfig = document.SelectSingleNode("/Configuration/UserConfig");

                if (nodeServer != null)
                {
                    HubCappServer = nodeServer.InnerText;
                }
                if (nodeLicense != null)
                {
                    HubCappLicense = nodeLicense.InnerText;
                }
                if (nodeMachine != null)
                {
                    HubCappMachine = nodeMachine.InnerText;
                }
                if (nodeUserConfig != null)
                {
                    // Convert.ToBoolean accepts "True" or "False" in any case; any other text
                    // throws a FormatException out of Load.
                    UserConfig = Convert.ToBoolean(nodeUserConfig.InnerText);
                }
            }
        }

       

        /// <summary>
        /// Save the config
        /// </summary>
        public void Save()
        {
            XmlDocument document = new XmlDocument();
            XmlNode declaration = document.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            document.AppendChild(declaration);

            XmlElement element = document.CreateElement("Configuration");
            document.AppendChild(element);
            // HubCapp Server
            XmlElement child = document.CreateElement("HubCappServer");
            child.InnerText = HubCappServer;
            element.AppendChild(child);
            // HubCapp License
            child = document.CreateElement("HubCappLicense");
            child.InnerText = HubCappLicense;
            element.AppendChild(child);
            // HubCapp Machine
            child = document.CreateElement("HubCappMachine");
            child.InnerText = HubCappMachine;
            element.AppendChild(child);
            // HubCapp UserConfig
            child = document.CreateElement("UserConfig");
            // bool.ToString writes "True" or "False", which Load reads back through
            // Convert.ToBoolean.
            child.InnerText = UserConfig.ToString();
            element.AppendChild(child);

            // A per-user save leaves any common file in place, and the user file then shadows it
            // on the next Load.
            if (UserConfig)
            {
                string directory = Path.GetDirectoryName(userConfigPath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                document.Save(userConfigPath);
            }
            else
            {
                // A common save deletes both files first; a leftover user file would otherwise
                // take precedence in Load and hide the new common settings.
                if (File.Exists(commonConfigPath))
                {
                    File.Delete(commonConfigPath);
                }
                if (File.Exists(userConfigPath))
                {
                    File.Delete(userConfigPath);
                }
                string directory = Path.GetDirectoryName(commonConfigPath);
                if (!Directory.Exists(directory))
                {
                    // The folder is created first because XmlDocument.Save does not create missing
                    // directories.
                    Directory.CreateDirectory(directory);
                }
                document.Save(commonConfigPath);
            }
        }

        #region members
        public string HubCappServer { get; set; }
        public string HubCappMachine { get; set; }
        public string HubCappLicense { get; set; }
        public bool UserConfig { get; set; }
        #endregion
    }
}

/*
 * Keeps the device's address and enabled flag, reading and writing them as a small XML file under
 * either the per-user or the machine-wide application data folder. The instance properties read
 * and write static backing values, so every Config instance and the polling component see the same
 * address and flag, and constructing a Config resets them to empty and false. Load then overlays
 * whatever the chosen file holds. Save writes the current values as a Configuration element with
 * IPAddress and Enabled children.
 */
using System;
using System.IO;
using System.Xml.Linq;


namespace Telrino.Client.QubeVu
{
    public class Config
    {
        public Config()
        {
            IPAddress = String.Empty;
            Enabled = false;
        }

        private static readonly string UserQubeVuXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\HubCapp Peripheral Agent\QubeVu Setup.xml";
        private static readonly string CommonQubeVuXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HubCapp Peripheral Agent\QubeVu Setup.xml";

        public void Load(bool userConfig)
        {
            // Load(true) reads only the user file and Load(false) only the common file; with no
            // file, root stays null and the current values are kept.
            XElement root = null;
            if (userConfig && File.Exists(UserQubeVuXmlPath))
            {
                root = XElement.Load(UserQubeVuXmlPath);
            }
            else if (!userConfig && File.Exists(CommonQubeVuXmlPath))
            {
                root = XElement.Load(CommonQubeVuXmlPath);
            }

            ExtractValues(root);
        }

        private void ExtractValues(XElement root)
        {
            if (root != null)
            {
                var settingEl = root.Element("IPAddress");
                if (settingEl != null)
                {
                    IPAddress = settingEl.Value;
                }

                settingEl = root.Element("Enabled");
                if(settingEl != null)
                {
                    var enabled = false;
                    // An Enabled value that is neither true nor false leaves the flag as it was;
                    // the true or false text that Save writes parses back.
                    if (Boolean.TryParse(settingEl.Value, out enabled))
                    {
                        Enabled = enabled;
                    }
                }
            }
        }

        public void Save(bool userConfig)
        {
            var root = new XElement("Configuration", new XElement("IPAddress", IPAddress), new XElement("Enabled", Enabled));
            if (userConfig)
            {
                if (File.Exists(UserQubeVuXmlPath))
                {
                    File.Delete(UserQubeVuXmlPath);
                }

                var directory = Path.GetDirectoryName(UserQubeVuXmlPath);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                root.Save(UserQubeVuXmlPath);
            }
            else
            {
                // Saving the common file also deletes the user file, so a later Load(true) finds
                // no file and keeps the values already in place.
                if (File.Exists(CommonQubeVuXmlPath))
                {
                    File.Delete(CommonQubeVuXmlPath);
                }
                if (File.Exists(UserQubeVuXmlPath))
                {
                    File.Delete(UserQubeVuXmlPath);
                }

                var directory = Path.GetDirectoryName(CommonQubeVuXmlPath);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                root.Save(CommonQubeVuXmlPath);
            }
        }

        public string IPAddress
        {
            get => DeviceAddress;
            set => DeviceAddress = value;
        }

        public bool Enabled
        {
            get => DeviceEnabled;
            set => DeviceEnabled = value;
        }

        /// <summary>
        /// Static, so these values are shared by all instances and are read directly by the device
        /// component.
        /// </summary>
        internal static string DeviceAddress { get; set; }
        internal static bool DeviceEnabled { get; set; }

    }
}

/*
 * Holds the selected capture device's moniker, a resolution index and a per-user flag, and reads
 * and writes them as a small XML file. Load prefers the per-user file under the roaming
 * application data folder and falls back to the machine-wide file under common application data.
 * If neither exists, the constructor defaults stay: an empty device, index 0 and a common scope.
 * Save writes to one of the two locations, chosen by UserConfig. Saving as common also deletes any
 * per-user file, because Load checks the user file first and would otherwise keep returning the
 * old values.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Telrino.Client.WebCam
{
    internal class Config
    {
        #region Constructor
        public Config()
        {
            DeviceID = String.Empty;
            Resolution = 0;
            UserConfig = false;
        }
        #endregion


        #region Public Methods

        public void Load()
        {
            XElement ConfigXElement = null;
            if (File.Exists(UserWebCamXmlPath ))
            {
                ConfigXElement = XElement.Load(UserWebCamXmlPath);
                // The flag first records which file was found, but a parseable UserConfig element
                // inside the file overrides it.
                UserConfig = true;
            }
            else if (File.Exists( CommonWebCamXmlPath ))
            {
                ConfigXElement = XElement.Load(CommonWebCamXmlPath);
                UserConfig = false;
            }

            if (ConfigXElement != null)
            {
                XElement element = ConfigXElement.Element("UserConfig");
                bool userConfig;
                // An element missing from the file, or one Boolean.TryParse can't read, leaves the
                // flag that the file location gave.
                if (element != null && Boolean.TryParse( element.Value, out userConfig) )
                {
                    UserConfig = userConfig;
                }
                element = ConfigXElement.Element("Device");
                if (element != null)
                {
                    // This is a DirectShow moniker string, which CaptureFromDevice matches against
                    // the moniker strings of installed devices.
                    DeviceID = element.Value;
                }
                element = ConfigXElement.Element("Resolution");
                if (element != null)
                {
                    int resolution;
                    if (Int32.TryParse(element.Value, out resolution))
                    {
                        // An index into the device's capability list, not a pixel height.
                        Resolution = resolution;
                    }
                    else
                    {
                        // Text that does not parse as an integer falls back to index 0, the
                        // narrowest frame size; a missing element keeps the current value.
                        Resolution = 0;
                    }
                }
            }
        }

        public void Save()
        {
            XElement webCamConfig = new XElement
            (
                "Configuration",
                new XElement("Device", DeviceID),
                new XElement("Resolution", Resolution),
                new XElement("UserConfig", UserConfig)
            );

            // The element order is Device, Resolution, UserConfig. Load looks elements up by name,
            // so the order does not matter when reading.
            if (UserConfig)
            {
                if (File.Exists(UserWebCamXmlPath))
                {
                    File.Delete(UserWebCamXmlPath);
                }

                // The HubCapp Peripheral Agent folder may not exist on first save, and
                // XElement.Save needs the directory to be present.
                string sDirectory = Path.GetDirectoryName(UserWebCamXmlPath);
                if (!Directory.Exists(sDirectory))
                {
                    Directory.CreateDirectory(sDirectory);
                }
                webCamConfig.Save(UserWebCamXmlPath);
            }
            else
            {
                if (File.Exists(CommonWebCamXmlPath))
                {
                    File.Delete(CommonWebCamXmlPath);
                }

                // The per-user file is removed because it would take precedence over the common
                // file on the next Load.
                if (File.Exists(UserWebCamXmlPath))
                {
                    File.Delete(UserWebCamXmlPath);
                }

                string sDirectory = Path.GetDirectoryName(CommonWebCamXmlPath);
                if (!Directory.Exists(sDirectory))
                {
                    Directory.CreateDirectory(sDirectory);
                }
                webCamConfig.Save(CommonWebCamXmlPath);
            }
        }
        #endregion

        /// <summary>
        /// Paths are built once per process from the special folders, with backslash separators.
        /// </summary>
        private static readonly string UserWebCamXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\HubCapp Peripheral Agent\\Client WebCam Setup.xml";
        private static readonly string CommonWebCamXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\HubCapp Peripheral Agent\\Client WebCam Setup.xml";
        public string DeviceID { get; set; }
        public int Resolution { get; set; }
        public bool UserConfig { get; set; }
    }
}

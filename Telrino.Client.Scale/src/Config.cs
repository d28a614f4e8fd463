/*
 * Keeps the scale's connection settings in one of two XML files and copies them to and from public
 * properties. A new instance starts with built-in defaults. Load overlays whatever elements the
 * chosen file holds, and Save writes every property under a Configuration root. Read converts each
 * element back using the property's current value as both the type and the fallback, so a file
 * written by Save reads back to the same values. The file Save writes is decided by UserConfig at
 * the time of the call, not by which file was loaded.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Xml.Linq;

namespace Telrino.Client.Scale
{
    /// <summary>
    /// Scale settings persisted as XML, per user when UserConfig is set, otherwise machine-wide.
    /// </summary>
    internal class Config
    {
        #region Constructor
        public Config()
        {
            // With no settings file at all, Load changes nothing, so the scale stays on the
            // internal test interface and these serial values.
            CurrentInterface = InterfaceType.InternalTest;
            CurrentScale = SerialScaleType.MettlerToledo;
            CurrentSerialPort = "COM1";
            CurrentBPS = 9600;
            CurrentParity = Parity.None;
            CurrentDataBits = 8;
            CurrentStopBits = StopBits.One;
            CurrentDevicePath = String.Empty;
            CurrentHostName = String.Empty;
            RxExpression = String.Empty;
            TxExpression = String.Empty;
            CurrentLogStatus = false;
            UserConfig = false;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The per-user file wins over the machine-wide file; a missing or unreadable element keeps
        /// the value it had.
        /// </summary>
        public void Load()
        {
            XElement ConfigXElement = null;
            // Only one file is read, so values missing from the per-user file are not filled in
            // from the machine-wide file.
            if (File.Exists(UserScaleXmlPath))
            {
                // XElement.Load is not inside a try, so a file that is not well-formed XML makes
                // Load throw; only failures converting single elements fall back.
                ConfigXElement = XElement.Load(UserScaleXmlPath);
                UserConfig = true;
            }
            else if (File.Exists(CommonScaleXmlPath))
            {
                ConfigXElement = XElement.Load(CommonScaleXmlPath);
                UserConfig = false;
            }

            if (ConfigXElement != null)
            {
                // This is read first, so the stored flag overrides the one set by which file was
                // found. A per-user file holding false makes the next Save write machine-wide and
                // delete that per-user file.
                UserConfig = Read(ConfigXElement, "UserConfig", UserConfig);
                CurrentInterface = Read(ConfigXElement, "CurrentInterface", CurrentInterface);
                CurrentScale = Read(ConfigXElement, "CurrentScale", CurrentScale);
                CurrentSerialPort = Read(ConfigXElement, "CurrentSerialPort", CurrentSerialPort);
                CurrentBPS = Read(ConfigXElement, "CurrentBPS", CurrentBPS);
                CurrentParity = Read(ConfigXElement, "CurrentParity", CurrentParity);
                CurrentDataBits = Read(ConfigXElement, "CurrentDataBits", CurrentDataBits);
                CurrentStopBits = Read(ConfigXElement, "CurrentStopBits", CurrentStopBits);
                CurrentDevicePath = Read(ConfigXElement, "CurrentDevicePath", CurrentDevicePath);
                CurrentHostName = Read(ConfigXElement, "CurrentHostName", CurrentHostName);
                RxExpression = Read(ConfigXElement, "RxExpression", RxExpression);
                TxExpression = Read(ConfigXElement, "TxExpression", TxExpression);
                CurrentLogStatus = Read(ConfigXElement, "CurrentLogStatus", CurrentLogStatus);
            }
        }

        public void Save()
        {
            XElement scaleConfig = new XElement
            (
                "Configuration",
                new XElement("CurrentInterface", CurrentInterface),
                new XElement("CurrentScale", CurrentScale),
                new XElement("CurrentSerialPort", CurrentSerialPort),
                new XElement("CurrentBPS", CurrentBPS),
                new XElement("CurrentParity", CurrentParity),
                new XElement("CurrentDataBits", CurrentDataBits),
                new XElement("CurrentStopBits", CurrentStopBits),
                new XElement("CurrentDevicePath", CurrentDevicePath),
                new XElement("CurrentHostName", CurrentHostName),
                new XElement("RxExpression", RxExpression),
                new XElement("TxExpression", TxExpression),
                new XElement("CurrentLogStatus", CurrentLogStatus),
                new XElement("UserConfig", UserConfig)
            );

            // Saving machine-wide also removes the per-user file, because Load prefers it.
            if (File.Exists(UserScaleXmlPath))
            {
                File.Delete(UserScaleXmlPath);
            }
            // When UserConfig is true, the per-user file deleted above is written again here with
            // the new values.
            string path = UserConfig ? UserScaleXmlPath : CommonScaleXmlPath;
            string sDirectory = Path.GetDirectoryName(path);
            if (!Directory.Exists(sDirectory))
            {
                Directory.CreateDirectory(sDirectory);
            }
            scaleConfig.Save(path);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Reads one element as the type of its fallback (text, number, flag or enum name).
        /// </summary>
        private static T Read<T>(XElement root, string name, T fallback)
        {
            XElement element = root.Element(name);
            if (element == null)
            {
                return fallback;
            }
            try
            {
                if (typeof(T).IsEnum)
                {
                    // Save writes enum names such as None or One, and Enum.Parse turns them back.
                    // An unknown name throws, and the catch returns the fallback.
                    return (T)Enum.Parse(typeof(T), element.Value);
                }
                // For an int fallback, "9600" becomes 9600, while "abc" throws and keeps the
                // earlier value, such as 9600 from the constructor.
                return (T)Convert.ChangeType(element.Value, typeof(T));
            }
            catch (Exception)
            {
                return fallback;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Both paths end in the same folder and file name; only the base folder differs.
        /// </summary>
        private static readonly string UserScaleXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\HubCapp Peripheral Agent\\Scale Setup.xml";
        private static readonly string CommonScaleXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\HubCapp Peripheral Agent\\Scale Setup.xml";

        public InterfaceType CurrentInterface { get; set; }
        public SerialScaleType CurrentScale { get; set; }
        public string CurrentSerialPort { get; set; }
        public int CurrentBPS { get; set; }
        public Parity CurrentParity { get; set; }
        public int CurrentDataBits { get; set; }
        public StopBits CurrentStopBits { get; set; }
        public string CurrentDevicePath { get; set; }
        public string CurrentHostName { get; set; }
        public string RxExpression { get; set; }
        public string TxExpression { get; set; }
        public bool CurrentLogStatus { get; set; }
        /// <summary>
        /// This one flag both chooses the file Save writes and is stored inside that file.
        /// </summary>
        public bool UserConfig { get; set; }
        #endregion
    }
}

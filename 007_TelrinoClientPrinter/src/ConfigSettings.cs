using System.Drawing.Printing;

namespace Telrino.Client.Printer
{
    /// <summary>
    /// Snapshot of the printer choices shown to the user: installed printers, thermal widget index
    /// and the three selected printers.
    /// </summary>
    internal class ConfigSettings
    {
        public ConfigSettings()
        {
        }
        /// <summary>
        /// An empty userName is passed through to every ConfigFile lookup as is.
        /// </summary>
        public ConfigSettings(ConfigFile config, string userName = "")
        {
            // Copied into an array so the list stays fixed even if printers are added or removed
            // later.
            printers = new string[PrinterSettings.InstalledPrinters.Count];
            for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                printers[i] = PrinterSettings.InstalledPrinters[i];
            switch (config.GetCurrentFormat(userName))
            {
                //zebra and eltron both use thermal printer format widget so grab value to select the widget
                case (int)OutputFormat.Eltron:
                case (int)OutputFormat.Zebra:
                // Any format not listed, including None, falls back to the thermal widget at index
                // 0.
                default:
                    thermalFormat = 0; //TPLSettingsWidget
                    break;
                // Widget indexes 0, 1 and 2 must match the order of the settings widgets that read
                // thermalFormat.
                case (int)OutputFormat.Datamax:
                    thermalFormat = 1; //DMPLSettingsWidget
                    break;
                case (int)OutputFormat.ESCP:
                    thermalFormat = 2; //POSSettingsWidget
                    break;
            }
            thermalPrinter = config.GetCurrentPrinter(userName);
            laserPrinter = config.GetCurrentLaserPrinter(userName);
            formPrinter = config.GetCurrentFormPrinter(userName);
            userConfig = config.UserConfig;
        }
        public string[] printers { get; set; }
        public int thermalFormat { get; set; }
        public string thermalPrinter { get; set; }
        public string laserPrinter { get; set; }
        public string formPrinter { get; set; }
        public bool userConfig { get; set; }
    }
}

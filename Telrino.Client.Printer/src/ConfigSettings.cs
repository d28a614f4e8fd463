/*
 * Gathers a user's printer configuration for display: the names of all installed printers, the
 * thermal format as a list index, the user's thermal, laser and form printers, and the config's
 * UserConfig flag. The parameterless constructor leaves every property at its default, so printers
 * is null and thermalFormat is 0.
 */
using System.Drawing.Printing;

namespace Telrino.Client.Printer
{
    internal class ConfigSettings
    {
        public ConfigSettings()
        {
        }
        public ConfigSettings(ConfigFile config, string userName = "")
        {
            // Names are copied in the order InstalledPrinters returns them. With no printers
            // installed the array is empty, not null.
            printers = new string[PrinterSettings.InstalledPrinters.Count];
            for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                printers[i] = PrinterSettings.InstalledPrinters[i];
            // The page's format list: 0 Eltron, 1 Zebra, 2 Datamax, as WebConfigHandler saves them.
            switch (config.GetCurrentFormat(userName))
            {
                // Any format not listed, including None, shows Eltron at index 0.
                case (int)OutputFormat.Eltron:
                default:
                    thermalFormat = 0;
                    break;
                case (int)OutputFormat.Zebra:
                    thermalFormat = 1;
                    break;
                case (int)OutputFormat.Datamax:
                    thermalFormat = 2;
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

using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Telrino.Client.Scale
{
    /// <summary>
    /// The settings page model: the saved values plus the choices its lists offer. Enums travel
    /// as numbers, which are the positions in Interfaces and Scales.
    /// </summary>
    internal class ConfigSettings : Config
    {
        /// <summary>
        /// Reads the saved settings afresh and adds the serial ports present now.
        /// </summary>
        public static ConfigSettings LoadFromConfig()
        {
            ConfigSettings settings = new ConfigSettings();
            settings.Load();
            settings.SerialPorts = new List<string>(SerialPort.GetPortNames());
            settings.Interfaces = new List<string>(Enum.GetNames(typeof(InterfaceType)));
            settings.Scales = new List<string>(Enum.GetNames(typeof(SerialScaleType)));
            return settings;
        }

        #region Properties

        public List<string> SerialPorts { get; set; }
        public List<string> Interfaces { get; set; }
        public List<string> Scales { get; set; }

        #endregion
    }
}

/*
 * Holds the settings exchanged with the configuration page as JSON. The connection state is fixed
 * at construction, and the remaining values are copied from a Config by LoadFromConfig.
 */
using System;


namespace Telrino.Client.ClientAgent
{
    class ConfigSettings
    {
        public ConfigSettings(bool connected)
        {
            Connected = connected;
        }

        public void LoadFromConfig(Config config)
        {
            HubCappServer = config.HubCappServer;
            HubCappMachine = config.HubCappMachine;
            HubCappLicense = config.HubCappLicense;
            UserConfig = config.UserConfig;
            // MachineName always comes from the local machine, never from Config.
            MachineName = Environment.MachineName;
        }

        public string MachineName { get; set; }
        public string HubCappMachine { get; set; }
        public string HubCappLicense { get; set; }
        public bool Connected { get; set; }
        public string HubCappServer { get; set; }
        public bool UserConfig { get; set; }
    }
}

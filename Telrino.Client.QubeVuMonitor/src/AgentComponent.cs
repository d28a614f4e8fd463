using HubCapp.API;
using Telrino.Client.Base;
using Telrino.Client.QubeVu;

namespace Telrino.Client.QubeVuMonitor
{
    /// <summary>
    /// Hands the host one lazily created connector, so every GetConnector call after the first
    /// returns it and ignores the server argument.
    /// </summary>
    public class AgentComponent: IAgentComponent
    {
        /// <summary>
        /// Loads the station settings once: the machine-wide file, then the per-user file, whose
        /// values win where it exists.
        /// </summary>
        public AgentComponent()
        {
            var config = new Config();
            config.Load(false);
            config.Load(true);
        }

        private QubeVuMonitorConnector Connector { get; set; }

        public HubCappConnector GetConnector(HubCappServer server)
        {
            if (Connector == null)
                Connector = new QubeVuMonitorConnector(server);
            return Connector;
        }

        public IWebConfigHandler GetWebConfigHandler()
        {
            return null;
        }

        public void OnApplicationTerminating()
        {
            // Sends the stopping notice only while a channel is live.
            if (Connector != null && Connector.IsConnected())
                Connector.Send("Stopping");
        }
    }
}

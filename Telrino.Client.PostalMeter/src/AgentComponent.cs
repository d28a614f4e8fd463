/*
 * Gives the agent host one postal meter connector and one web config handler, each created on
 * first request and reused afterwards, and disconnects the meter on shutdown.
 */
namespace Telrino.Client.PostalMeter
{
    using HubCapp.API;
    using Telrino.Client.Base;

    public class AgentComponent : IAgentComponent
    {
        private WebConfigHandler ConfigHandler { get; set; }

        private PostalMeterConnector Connector { get; set; }

        /// <summary>
        /// The server argument is used only on the first call; later calls return the existing
        /// connector whatever server is passed.
        /// </summary>
        public HubCappConnector GetConnector(HubCappServer server)
        {
            if (null == Connector)
            {
                Connector = new PostalMeterConnector(server);
            }
            return Connector;
        }

        public IWebConfigHandler GetWebConfigHandler()
        {
            if (null == ConfigHandler)
            {
                ConfigHandler = new WebConfigHandler();
            }
            return ConfigHandler;
        }

        /// <summary>
        /// Runs only if a connector was created, and any disconnect error is discarded so
        /// termination continues.
        /// </summary>
        public void OnApplicationTerminating()
        {
            if (Connector != null)
            {
                try
                {
                    Connector.DisconnectMeter(true);
                }
                catch { }
            }
        }
    }
}

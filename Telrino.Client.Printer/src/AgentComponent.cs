using HubCapp.API;
using Telrino.Client.Base;

namespace Telrino.Client.Printer
{
    /// <summary>
    /// C# implementation of the agent component interface
    /// </summary>
    public class AgentComponent : IAgentComponent
    {
        /// <summary>
        /// Create the agent component
        /// </summary>
        public AgentComponent()
        {
            // Loaded once here, before any connector or handler exists, so both receive the same
            // already-loaded settings object.
            Config = new ConfigFile();
            Config.LoadConfiguration();
        }

        #region Exposed methods

        /// <summary>
        /// Create or get the connector that maintains the connection to the http api server 
        /// on this local machine.
        /// </summary>
        /// <param name="server">The HubCapp server from server manager</param>
        /// <returns>Return the print connector.</returns>
        public HubCappConnector GetConnector(HubCappServer server)
        {
            if (null == Connector)
            {
                // Created only on the first call; later calls return this same connector and
                // ignore their server argument, so one connection serves the whole component. The
                // check is not locked, so two threads calling at once could each create one.
                Connector = new PrintConnector(server, Config);
            }
            return Connector;
        }

        /// <summary>
        /// Get or create the renderer web config file handler
        /// </summary>
        /// <returns>Webconfig handler object</returns>
        public IWebConfigHandler GetWebConfigHandler()
        {
            if (null == ConfigHandler)
            {
                // Shares the one loaded configuration with the connector rather than reading its
                // own copy.
                ConfigHandler = new WebConfigHandler(Config);
            }
            return ConfigHandler;
        }


        /// <summary>
        /// Called by the renderer when its about to terminate. Closes the server connection.
        /// </summary>
        public void OnApplicationTerminating()
        {
            if (null != Connector)
            {
                // Disconnect is only attempted on a live connection; if no connector was ever
                // requested, termination does nothing.
                if (Connector.IsConnected())
                {
                    Connector.Disconnect();
                }
            }

        }

        #endregion

        #region private properties
        /// <summary>
        /// Handler for the renderer web configuration
        /// </summary>
        private WebConfigHandler ConfigHandler { get; set; }

        /// <summary>
        /// The master connector to the api server
        /// </summary>
        private PrintConnector Connector { get; set; }

        /// <summary>
        /// Get the configuration object to pass to different classes that needs it.
        /// </summary>
        private ConfigFile Config { get; set; }
        #endregion
    }
}

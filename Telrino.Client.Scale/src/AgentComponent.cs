using HubCapp.API;
using Telrino.Client.Base;

namespace Telrino.Client.Scale
{
    /// <summary>
    /// Entry point the peripheral agent uses to obtain the scale's connector and settings
    /// handler; each is created lazily once and reused.
    /// </summary>
    public class AgentComponent : IAgentComponent
    {
        #region IAgentComponent Implementation

        /// <summary>
        /// Later calls return the first connector whatever server is passed.
        /// </summary>
        public HubCappConnector GetConnector(HubCappServer server)
        {
            if (Connector == null)
            {
                Connector = new ScaleConnector(server);
            }
            return Connector;
        }

        /// <summary>
        /// The handler asks for the connector when settings are saved, so it reaches one created
        /// after the handler.
        /// </summary>
        public IWebConfigHandler GetWebConfigHandler()
        {
            if (ConfigHandler == null)
            {
                ConfigHandler = new WebConfigHandler(() => Connector);
            }
            return ConfigHandler;
        }

        public void OnApplicationTerminating()
        {
            if (Connector != null && Connector.IsConnected())
            {
                Connector.Disconnect();
            }
        }
        #endregion

        #region Private Members

        private WebConfigHandler ConfigHandler { get; set; }
        private ScaleConnector Connector { get; set; }

        #endregion
    }
}

/*
 * Creates one WebCam when the component is constructed and loads its saved settings into it. It
 * then creates the connector and the web config handler on first request, and both share that
 * WebCam, so settings saved through the page are used by later captures without reloading.
 * OnApplicationTerminating stops the capture device first, then disconnects the connector if one
 * was created and reports itself connected.
 */
namespace Telrino.Client.WebCam
{
    /// <summary>
    /// This is the AgentComponent implementation for the WebCam component.
    /// </summary>
    public class AgentComponent : Telrino.Client.Base.IAgentComponent
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public AgentComponent()
            : base()
        {
            // Config must be assigned before Load is called, because Load fills the object that
            // Capture reads its device and resolution from.
            WebCam = new WebCam();
            WebCam.Config            = new Config();
            WebCam.Config.Load();
        }
        #endregion

        #region IAgentComponent Implementation

        /// <summary>
        /// Return our connector instance.
        /// </summary>
        /// <param name="server">HubCapp server instance.</param>
        public HubCapp.API.HubCappConnector GetConnector(HubCapp.API.HubCappServer server)
        {
            // The connector is created once and cached, so the server passed on any later call is
            // ignored.
            if( Connector == null )
            {
                Connector = new WebCamConnector(server, WebCam);
            }

            return Connector;
        }

        /// <summary>
        /// Return our web config handler instance.
        /// </summary>
        public Client.Base.IWebConfigHandler GetWebConfigHandler()
		{
            if (ConfigHandler == null)
            {
                // The handler is handed the same WebCam, so settings it writes into WebCam.Config
                // are the ones the connector's captures read.
                ConfigHandler = new WebConfigHandler(WebCam);
            }

            return ConfigHandler;
        }

        public void OnApplicationTerminating()
        {
            if (WebCam != null)
            {
                // Stop unhooks the frame handler and blocks until the capture thread ends; it does
                // nothing if no device was ever opened.
                WebCam.Stop();
            }

             // If GetConnector was never called, Connector is null and there is nothing to
             // disconnect.
             if (Connector != null && Connector.IsConnected())
            {
                Connector.Disconnect();
            }
        }

        #endregion

        #region Private Members

        private WebConfigHandler ConfigHandler { get; set; }
        private WebCamConnector Connector { get; set; }
        private WebCam WebCam { get; set; }

        #endregion
    }
}

using HubCapp.API;

namespace Telrino.Client.Base
{
    /// <summary>
    /// A device module the agent loads: its hub connector, its settings pages and its shutdown.
    /// </summary>
    public interface IAgentComponent
    {
        HubCappConnector GetConnector(HubCappServer server);

        IWebConfigHandler GetWebConfigHandler();

        void OnApplicationTerminating();
    }
}

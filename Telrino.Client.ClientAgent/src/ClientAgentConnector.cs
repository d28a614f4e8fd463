using System;
using System.Reflection;
using HubCapp.API;

namespace Telrino.Client.ClientAgent
{
    /// <summary>
    /// Hub-side identity of the agent itself under the name "PeripheralAgent"; reports its version
    /// on connect and on request.
    /// </summary>
    class ClientAgentConnector : HubCappConnector
    {
        /// <summary>
        /// Contructor
        /// </summary>
        public ClientAgentConnector(HubCappServer server):
            base(server, "PeripheralAgent")
        {
            base.OnConnected += ConnectionComplete;
        }

        /// <summary>
        /// Called to complete the connection process
        /// </summary>
        private void ConnectionComplete()
        {
            Send("Started", VersionInfo);
        }

        /// <summary>
        /// Called when the connector is disconnecting
        /// </summary>
        public void Disconnecting()
        {
            // Notifies the hub before the server drops all connections.
            Send("Stopping", null);
        }

        /// <summary>
        /// Send back installed version of the software.
        /// </summary>
        [HubCappHandler]
        public void GetVersion()
        {
            Send("Version", VersionInfo);
        }


        /// <summary>
        /// Called when client should send update version and active status of all modules.
        /// </summary>
        [HubCappHandler]
        public void Initiate()
        {
            Send("Started", VersionInfo);
        }

        private string VersionInfo
        {
            get
            {
                Version version = Version;

                return string.Format("{0}{1}{2}{3}", version.Major, version.Minor.ToString("00"), version.Build.ToString("00"), version.Revision.ToString("00"));
                
            }
        }

        private Version Version
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();

                return assembly.GetName().Version;
            }

        }
    }
}

/*
 * Forwards QubeVu status changes to the HubCapp server as "Status" messages, sends "Ready" on
 * every connect, and lets hub handlers start or stop QubeVu polling; the status subscription is
 * made once, in the constructor.
 */
using HubCapp.API;
using Telrino.Client.QubeVu;

namespace Telrino.Client.QubeVuMonitor
{
    class QubeVuMonitorConnector : HubCappConnector
    {
        public QubeVuMonitorConnector(HubCappServer server)
            : base(server, "QubeVuStatusMonitor")
        {
            QubeVuComponent.StatusChanged += new QubeVuComponent.StatusChangedEvent(OnStatusChanged);
            this.OnConnected += new ConnectionHandler(SendReady);
        }

        private void SendReady()
        {
            this.Send("Ready");
        }

        [HubCappHandler]
        private void StatusMonitorStart()
        {
            QubeVuComponent.StartPoll();
        }

        [HubCappHandler]
        private void StatusMonitorStop()
        {
            QubeVuComponent.EndPoll();
        }

        void OnStatusChanged(MonitorStatus status)
        {
            try
            {
                // Any exception from Send is discarded, so it never propagates back to whatever
                // raised StatusChanged.
                Send("Status", status);
            }
            catch
            {
            }
        }
    }
}

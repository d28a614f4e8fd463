/*
 * Shows the agent's tray icon and its context menu, and swaps the icon image to reflect the
 * connection state. Display must run once after construction: it sets the image and tooltip and
 * builds the menu that Connected and ConnectButtonVisible rely on. Choosing Configure raises the
 * Configure event for any subscriber. Choosing Exit hides the icon and ends the Windows Forms
 * message loop. Dispose releases the NotifyIcon.
 */
using Telrino.Client.ClientAgent.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Telrino.Client.ClientAgent
{
    /// <summary>
    /// Signature of the Configure event: no arguments and no result.
    /// </summary>
    internal delegate void ConfigureHandler();

    class ProcessIcon : IDisposable
    {
        #region Init

        NotifyIcon notifyIcon;

        public ProcessIcon()
        {
            // Instantiate the NotifyIcon object.
            notifyIcon = new NotifyIcon();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void Display()
        {
            notifyIcon.Icon = Telrino.Client.ClientAgent.Properties.Resources.hubcapp_disconnected;
            notifyIcon.Text = "HubCapp Peripheral Agent"; // NotifyIcon.Text has a maximum length of 63 characters
            notifyIcon.Visible = true;

            notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            var item = new ToolStripMenuItem();
            item.Name = "Configure`";
            item.Text = "Configure";
            item.Click += ConfigureClick;
            notifyIcon.ContextMenuStrip.Items.Add(item);

            item = new ToolStripMenuItem();
            item.Text = "Exit";
            item.Click += new System.EventHandler(Exit_App);
            notifyIcon.ContextMenuStrip.Items.Add(item);
        }

        #endregion

        public event ConfigureHandler Configure;

        /// <summary>
        /// Calling this before Display throws, because ConnectButtonVisible reads the menu that
        /// Display creates.
        /// </summary>
        public void Connected()
        {
            notifyIcon.Icon = Telrino.Client.ClientAgent.Properties.Resources.hubcapp_connected;
            ConnectButtonVisible(false);
        }

        public void Disconnected()
        {
            // HubCapp is disconnected to the cloud
            notifyIcon.Icon = Telrino.Client.ClientAgent.Properties.Resources.hubcapp_disconnected;
        }

        /// <summary>
        /// Uses the same image as Disconnected, so an unlicensed agent and a disconnected one look
        /// identical in the tray.
        /// </summary>
        public void LicenseError()
        {
            // the HubCapp is not licensed
            notifyIcon.Icon = Telrino.Client.ClientAgent.Properties.Resources.hubcapp_disconnected;
        }

        private void ConfigureClick(Object sender, EventArgs e)
        {
            // The null check makes a click with no subscriber do nothing instead of throwing.
            if (Configure != null)
            {
                Configure.Invoke();
            }
        }

        public void ConnectButtonVisible(bool visible)
        {
            // Searches only top-level items (false skips sub-items) and changes visibility only
            // when exactly one item is named "Connect"; with zero or several matches nothing
            // changes.
            var connectItems = notifyIcon.ContextMenuStrip.Items.Find("Connect", false);
            if (connectItems != null && connectItems.Length == 1)
            {
                connectItems[0].Visible = visible;
            }
        }

        public void Dispose()
        {
            notifyIcon.Dispose();
        }

        public void Exit_App(object sender, EventArgs e)
        {
            // Hiding the icon first removes it from the notification area immediately, rather than
            // leaving it there after the process ends.
            notifyIcon.Visible = false;
            Application.Exit();
        }
    }
}

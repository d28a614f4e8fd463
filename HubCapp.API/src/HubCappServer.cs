/*
 * Keeps one long-poll connection to a HubCapp gateway at the server URL plus "/api" and passes
 * received messages to registered connectors by channel. Connect opens a connection and stores its
 * ConnectionID, then Subscribe registers a connector's channel and starts Poll. Poll's
 * asynchronous callback, ProcessPollResponse, dispatches messages and polls again. A one-shot
 * 10-second timer, restarted after each tick, retries failed connections by replaying the saved
 * connectors and aborts a poll outstanding for 120 seconds. Connectors, ConnectionID,
 * ConnectionState and _polling are shared by callers, the timer thread and the poll callback, and
 * status events fire only on real state changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Timers;
using Microsoft.Win32;
using Timer = System.Timers.Timer;

namespace HubCapp.API
{
    public sealed class HubCappServer
    {
        #region Delegates

        #endregion

        #region Defines

        /// <summary>
        /// Seconds a poll may stay outstanding before the timer aborts it; compared against now
        /// minus LastPoll.
        /// </summary>
        private static readonly int PollingTimeout = 120;
        /// <summary>
        /// Static, so every HubCappServer instance shares this one lock; timer ticks and URL
        /// changes take it so a reconnect and a URL swap cannot interleave.
        /// </summary>
        private static readonly object reconnecting = new object();
        #endregion

        #region Declarations
        /// <summary>
        /// 1 while a poll request is outstanding, 0 otherwise; changed only through Interlocked so
        /// Poll, the poll callback and TerminatePoll agree on a single outstanding poll.
        /// </summary>
        private long _polling;
        /// <summary>
        /// Kept so TerminatePoll can abort the in-flight poll; the callback clears it.
        /// </summary>
        private HttpWebRequest PollRequest;
        /// <summary>
        /// Null means no retry/watchdog timer is running; Connect creates it, and licence errors
        /// and Disconnect remove it.
        /// </summary>
        private Timer ConnectionTimer;

        #endregion

        #region Events

        /// <summary>
        /// Raised from the ConnectionState setter, so handlers may run on the timer or
        /// poll-callback thread.
        /// </summary>
        public event ConnectionStatusChangeHandler OnConnectionStatusChange;
        #endregion

        #region Properties
        private DateTime LastPoll { get; set; }
        private string ServerUrl { get; set; }
        internal string ClientKey { get; private set; }
        internal string LicenseKey { get; private set; }
        #endregion

        #region Construction / Destruction

        /// <summary>
        /// Validates all three settings and throws HubCappConfigurationException before the rest of
        /// the state is set up; no network request is made here.
        /// </summary>
        public HubCappServer(string serverUrl, string licenseKey, string clientKey)
        {
            ServerUrl = serverUrl;
            LicenseKey = licenseKey;
            ClientKey = clientKey;
            // Set before validation: the finalizer's Disconnect reads it even when this constructor
            // throws.
            Connectors = new List<HubCappConnector>();

            ThrowIfNotConfigured();

            ConnectionState = ConnectionState.Disconnected;
            BaseURL = string.Format("{0}/api", CheckProtocol(ServerUrl));
            ConnectionID = null;
            _polling = 0;
            Logger = new Logger(ServerUrl);
            ConnectionTimer = null;
            // A time a day ahead makes now minus LastPoll negative, so the watchdog cannot fire
            // before the first real poll stamps it.
            LastPoll = DateTime.Now.AddDays(1); // set for now to avoid error

            try
            {
                // A system suspend then marks the connection broken, so the timer reconnects after
                // resume.
                SystemEvents.PowerModeChanged += PowerModeChanged;
            }
            catch (InvalidOperationException)
            {
                // no message loop - this can happen in services. This just means we cannot register for power mode changed events.
            }
        }

        private HubCappServer()
        {
        }

        /// <summary>
        /// Runs Disconnect, which sends a disconnect request when still connected and notifies
        /// every registered connector.
        /// </summary>
        ~HubCappServer()
        {
            Disconnect();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Ignored while connected; otherwise all three values are replaced and then validated, so
        /// an invalid value is already stored when the exception is thrown.
        /// </summary>
        public void ChangeSettings(string serverUrl, string licenseKey, string clientKey)
        {
            if (IsConnected() == false)
            {
                ServerUrl = serverUrl;
                LicenseKey = licenseKey;
                ClientKey = clientKey;

                ThrowIfNotConfigured();
                // Disconnects and rebuilds BaseURL from the new URL under the shared lock.
                ChangeUrl(serverUrl);
            }
        }

        public bool IsConnected()
        {
            return ConnectionState == ConnectionState.Connected;
        }

        public bool IsLicenseError()
        {
            return ConnectionState == ConnectionState.LicenseError;
        }

        /// <summary>
        /// Makes a synchronous request to /version; when no response is read, GatewayVersion
        /// returns "unknown", which System.Version.Parse rejects with a FormatException.
        /// </summary>
        public System.Version GetVersion()
        {
            ThrowIfNotConfigured();
            return System.Version.Parse(GatewayVersion());
        }

        public void DisconnectAll()
        {
            Disconnect();
        }

        private void ThrowIfNotConfigured()
        {
            // server url
            if (string.IsNullOrEmpty(ServerUrl))
            {
                throw new HubCappConfigurationException("The ServerUrl property cannot be blank or null.");
            }

            // lic key
            if (string.IsNullOrEmpty(LicenseKey))
            {
                throw new HubCappConfigurationException("The LicenseKey property cannot be blank or null.");
            }

            // client key
            if (string.IsNullOrEmpty(ClientKey))
            {
                throw new HubCappConfigurationException("The ClientKey property cannot be blank or null.");
            }
            // valid uri?
            try
            {
                // The Uri constructor throws UriFormatException for an unparsable string; it is
                // wrapped as the inner exception below.
                Uri check = new Uri(CheckProtocol(ServerUrl));
            }
            catch (Exception e)
            {
                throw new HubCappConfigurationException("The ServerUrl property must be a valid URL.", e);
            }
        }
        #endregion

        #region Private methods

        private string BaseURL { get; set; }
        private string ConnectionID { get; set; }
        private List<HubCappConnector> Connectors { get; set; }
        private Logger Logger { get; set; }
        private ConnectionState _connectionState;
        /// <summary>
        /// The setter raises the event only on a real change, so repeated ConnectionError
        /// assignments from several threads produce one notification.
        /// </summary>
        private ConnectionState ConnectionState
        {
            get
            {
                return _connectionState;
            }
            set
            {
                if (value != _connectionState)
                {
                    _connectionState = value;
                    if (OnConnectionStatusChange != null)
                    {
                        OnConnectionStatusChange(_connectionState);
                    }
                }
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread under the shared lock. In ConnectionError it
        /// retries every saved connector; otherwise it acts as a watchdog for a stuck poll.
        /// </summary>
        private void OnConnectionTimer(object sender, ElapsedEventArgs e)
        {
            lock (reconnecting)
            {
                if (ConnectionState == ConnectionState.ConnectionError)
                {
                    // terminate polling
                    TerminatePoll();

                    // attempt to reconnect & resubscribe to all connectors
                    if (Connectors.Count > 0)
                    {
                        // The list is emptied before reconnecting because Subscribe refuses
                        // connectors that are already in Connectors.
                        HubCappConnector[] connectors = Connectors.ToArray();
                        Connectors.Clear();
                        // Reconnect stops at the first failure, leaving later connectors
                        // unattempted.
                        if (Reconnect(connectors) == false)
                        {
                            // reload because we couldn't connect
                            Connectors = connectors.ToList();
                        }
                    }
                }
                else
                {
                    // check polling
                    if (Interlocked.Read(ref _polling) == 1)
                    {
                        DateTime now = DateTime.Now;
                        TimeSpan diff = now - LastPoll;
                        // A poll stamped 125 seconds ago meets the 120-second limit and is
                        // aborted; that sets ConnectionError, so the next tick reconnects.
                        if (diff.TotalSeconds >= PollingTimeout)
                        {
                            TerminatePoll();
                        }
                    }
                }
                // restart timer, unless a licence error or Disconnect removed it
                if (ConnectionTimer != null)
                {
                    // AutoReset is false, so each Start yields one tick; restarting only after the
                    // work is done keeps ticks from overlapping.
                    ConnectionTimer.Start();
                }
            }
        }

        private void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                if (IsConnected())
                {
                    // Dropping the ID and setting ConnectionError hands recovery to the timer's
                    // reconnect path.
                    ConnectionID = null;
                    ConnectionState = ConnectionState.ConnectionError;
                }
            }
        }

        /// <summary>
        /// Holding the lock keeps a timer reconnect from using the old BaseURL mid-change.
        /// </summary>
        private void ChangeUrl(string url)
        {
            lock (reconnecting)
            {
                Disconnect();
                ServerUrl = url;
                BaseURL = string.Format("{0}/api", CheckProtocol(ServerUrl));
            }
        }

        private string GatewayVersion()
        {
            HubCappWebRequest request = HubCappWebRequest.Create(BaseURL + "/version");
            VersionResponse response = request.SendRequest<VersionResponse>();
            if (response != null)
            {
                return response.Version;
            }
            return "unknown";
        }

        /// <summary>
        /// Connects the connectors in order and returns false at the first failure or on any
        /// exception; connectors before that point stay subscribed.
        /// </summary>
        private bool Reconnect(HubCappConnector[] connectors)
        {
            try
            {
                foreach (HubCappConnector connector in connectors)
                {
                    if (Connect(connector) == false)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// When already connected this only subscribes. Otherwise it starts the timer, requests
        /// /connect, stores the connection ID and subscribes. A network failure queues the
        /// connector for the timer and returns false; a licence error stops retries and is
        /// rethrown.
        /// </summary>
        internal bool Connect(HubCappConnector connector)
        {
            try
            {
                if (IsConnected())
                {
                    return Subscribe(connector);
                }
                // start connection check timer
                if (ConnectionTimer == null)
                {
                    // 10000 ms, so retries and watchdog checks run every 10 seconds.
                    ConnectionTimer = new Timer(10000);
                    ConnectionTimer.AutoReset = false;
                    ConnectionTimer.Elapsed += OnConnectionTimer;
                    ConnectionTimer.Start();
                }
                HubCappWebRequest request = HubCappWebRequest.Create(BaseURL +
                                                                     "/connect?licenseKey=" + Uri.EscapeDataString(LicenseKey) +
                                                                     "&clientKey=" + Uri.EscapeDataString(ClientKey)
                                                                    );
                ConnectionResponse response = request.SendRequest<ConnectionResponse>();
                ConnectionState = ConnectionState.Connected;
                ConnectionID = response.connectionID;
                Logger.Write(request, ConnectionID);
                return Subscribe(connector);
            }
            catch (WebException)
            {
                // could not connect to server
                ConnectionID = null;
                // LastPoll is stamped only on the first failure, when nothing is queued yet and
                // the state was not already ConnectionError.
                if (Connectors.Count == 0 &&
                    ConnectionState != ConnectionState.ConnectionError)
                {
                    LastPoll = DateTime.Now;
                }
                ConnectionState = ConnectionState.ConnectionError;
                // Queued so the next timer tick retries it.
                Connectors.Add(connector);
                return false;
            }
            catch (HubCappLicenseException)
            {
                // bad license
                ConnectionID = null;
                // With the timer gone, no further reconnect attempts are made after a licence
                // rejection.
                RemoveConnectionTimer();
                ConnectionState = ConnectionState.LicenseError;
                throw;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false for a connector already registered. Otherwise it sends /subscribe, then
        /// registers the connector, notifies it and starts a poll. A channel licence rejection
        /// notifies the connector and returns true, so Reconnect moves on to the next one. A
        /// network failure returns false without adding the connector to Connectors.
        /// </summary>
        private bool Subscribe(HubCappConnector connector)
        {
            try
            {
                if (Connectors.Contains(connector))
                {
                    return false;
                }
                HubCappWebRequest request = HubCappWebRequest.Create(BaseURL +
                                                                     "/subscribe?connectionID=" + ConnectionID +
                                                                     "&channel=" + Uri.EscapeDataString(connector.ChannelName)
                                                                    );
                request.SendRequest();
                Logger.Write(request, "Success");
                Connectors.Add(connector);
                connector.Connected();
                // Poll does nothing while a poll is outstanding, so one request serves every
                // subscribed channel.
                Poll();
                return true;
            }
            catch (HubCappLicenseException)
            {
                // can't subscribe to this channel for some reason
                connector.LicenseError();
                return true;
            }
            catch (WebException)
            {
                // could not connect to server
                ConnectionID = null;
                if (Connectors.Count == 0 &&
                    ConnectionState != ConnectionState.ConnectionError)
                {
                    LastPoll = DateTime.Now;
                }
                ConnectionState = ConnectionState.ConnectionError;
                return false;
            }
        }

        /// <summary>
        /// Acts only for a registered connector while connected; the connector is removed from the
        /// list even when the request fails.
        /// </summary>
        private void Unsubscribe(HubCappConnector connector)
        {
            if (Connectors.Contains(connector) && IsConnected())
            {
                HubCappWebRequest request = HubCappWebRequest.Create(BaseURL +
                                                                     "/unsubscribe?connectionID=" + ConnectionID +
                                                                     "&channel=" + Uri.EscapeDataString(connector.ChannelName)
                                                                    );
                try
                {
                    request.SendRequest();
                }
                catch (HubCappException)
                {
                }
                catch (WebException)
                {
                }
                finally
                {
                    Connectors.Remove(connector);
                    Logger.Write(request, "Success");
                }
            }
        }

        /// <summary>
        /// Polls only when connected with at least one connector. Interlocked.Exchange both sets
        /// the flag and reports whether a poll was already running, so concurrent calls start one
        /// request.
        /// </summary>
        private void Poll()
        {
            if (IsConnected() && Connectors.Count > 0)
            {
                if (Interlocked.Exchange(ref _polling, 1) == 0) // not polling - now we will be polling
                {
                    PollRequest = (HttpWebRequest)WebRequest.Create(BaseURL + "/poll?connectionID=" + ConnectionID);
                    PollRequest.KeepAlive = false;
                    PollRequest.ContentType = "application/json; charset=utf-8";
                    PollRequest.Method = "GET";
                    Logger.Write(PollRequest, string.Empty);
                    // Start time read by the watchdog in OnConnectionTimer.
                    LastPoll = DateTime.Now;
                    // Asynchronous; ProcessPollResponse runs on a thread-pool thread when the
                    // response arrives or the request is aborted.
                    PollRequest.BeginGetResponse(ProcessPollResponse, PollRequest);
                }
            }
            else
            {
                Interlocked.Exchange(ref _polling, 0);
            }
        }

        /// <summary>
        /// Clears the flag first so the Poll call below can start the next request. Each message
        /// goes to every connector whose channel matches: with messages for "a" and "b" and two
        /// connectors on "a", both get the "a" data and "b" is not delivered. Polling continues
        /// unless the status is Disconnected.
        /// </summary>
        private void ProcessPollResponse(IAsyncResult result)
        {
            Interlocked.Exchange(ref _polling, 0);
            PollRequest = null;
            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                PollingResponse pollResponse;
                using (WebResponse response = request.EndGetResponse(result))
                {
                    var reader = new StreamReader(response.GetResponseStream());
                    pollResponse = JsonSerializer.Deserialize<PollingResponse>(reader.ReadToEnd());
                }
                if (pollResponse.Status == PollingStatus.Data &&
                    Connectors.Count > 0)
                {
                    foreach (MessagePayload message in pollResponse.Messages)
                    {
                        // Iterates a copy so handlers that add or remove connectors do not break
                        // the enumeration.
                        foreach (HubCappConnector connector in Connectors.ToArray())
                        {
                            if (connector.ChannelName == message.Channel)
                            {
                                connector.OnDataReceived(message.Data);
                            }
                        }
                    }
                }
                if (pollResponse.Status != PollingStatus.Disconnected)
                {
                    Poll(); // poll again
                }
            }
            catch (WebException wex)
            {
                if (wex.Status == WebExceptionStatus.ProtocolError)
                {
                    var code = ((HttpWebResponse)wex.Response).StatusCode;
                    // HTTP 403 is treated as a licence rejection: DisconnectAll notifies
                    // connectors and removes the timer, so polling and retries both end.
                    if (code == HttpStatusCode.Forbidden)
                    {
                        // Bad lic
                        DisconnectAll();
                        ConnectionID = null;
                        ConnectionState = ConnectionState.LicenseError;
                        Logger.Write(((HttpWebResponse)wex.Response).StatusDescription);
                        return;
                    }
                }
                // Other failures leave recovery to the timer's reconnect path.
                ConnectionID = null;
                ConnectionState = ConnectionState.ConnectionError;
                Logger.Write(wex);
            }
            catch (Exception eX)
            {
                // unknown
                ConnectionID = null;
                ConnectionState = ConnectionState.ConnectionError;
                Logger.Write(eX);
            }
        }

        /// <summary>
        /// Acts only while a poll is outstanding: it marks the connection broken and aborts the
        /// request. The abort makes EndGetResponse throw a WebException in the callback, which sets
        /// ConnectionError again without a second event.
        /// </summary>
        private void TerminatePoll()
        {
            // No matter what, if polling exit
            if (Interlocked.Read(ref _polling) == 1)
            {
                Interlocked.Exchange(ref _polling, 0);
                ConnectionID = null;
                ConnectionState = ConnectionState.ConnectionError;
                if (PollRequest != null)
                {
                    PollRequest.Abort();
                    PollRequest = null;
                }
            }
        }

        /// <summary>
        /// When connected, it sends /disconnect, ignores its failures, clears all state and sets
        /// Disconnected. When not connected, it does the same local cleanup without a request or
        /// state change, so an error or licence state is kept.
        /// </summary>
        private void Disconnect()
        {
            if (IsConnected())
            {
                HubCappWebRequest request = HubCappWebRequest.Create(BaseURL + "/disconnect?connectionID=" + ConnectionID);
                try
                {
                    request.SendRequest();
                }
                catch (HubCappException)
                {
                }
                catch (WebException)
                {
                }
                finally
                {
                    ConnectionID = null;
                    RemoveConnectionTimer();
                    foreach (HubCappConnector connector in Connectors)
                    {
                        connector.Disconnected();
                    }
                    Connectors.Clear();
                    Logger.Write(request, "Success");
                    ConnectionState = ConnectionState.Disconnected;
                }
            }
            else
            {
                ConnectionID = null;
                RemoveConnectionTimer();
                foreach (HubCappConnector connector in Connectors)
                {
                    connector.Disconnected();
                }
                Connectors.Clear();
            }
        }

        /// <summary>
        /// Acts only when connected and the connector is registered; the last connector triggers a
        /// full disconnect, and any other is just unsubscribed.
        /// </summary>
        internal void Disconnect(HubCappConnector connector)
        {
            if (IsConnected() && Connectors.Contains(connector))
            {
                if (Connectors.Count == 1)
                {
                    Disconnect();
                }
                else
                {
                    Unsubscribe(connector);
                }
                connector.Disconnected();
            }
        }

        /// <summary>
        /// Publishes only when connected and the channel is not blank; clientKey and ConnectionID
        /// are appended only when not blank. For example, channel "a b" with no client key gives
        /// "/publish?channel=a%20b&amp;connectionID=…". Request exceptions propagate to the caller.
        /// </summary>
        internal bool Publish(string message, string channel, string clientKey)
        {
            if (IsConnected() && !string.IsNullOrWhiteSpace(channel))
            {
                try
                {
                    string url = string.Format("{0}/publish?channel={1}",
                                               BaseURL,
                                               Uri.EscapeDataString(channel)
                                               );
                    if (string.IsNullOrWhiteSpace(clientKey) == false)
                    {
                        url += string.Format("&clientKey={0}", Uri.EscapeDataString(clientKey));
                    }
                    if (string.IsNullOrWhiteSpace(ConnectionID) == false)
                    {
                        url += string.Format("&connectionID={0}", ConnectionID);
                    }
                    HubCappWebRequest request = HubCappWebRequest.Create(url);
                    int response = request.SendRequest(message);
                    Logger.Write(request, message, response.ToString());
                    return true;
                }
                catch
                {
                    throw;
                }
            }
            return false;
        }

        internal bool IsConnectorConnected(HubCappConnector connector)
        {
            return IsConnected() && Connectors.Contains(connector);
        }

        /// <summary>
        /// Setting the field to null is what stops OnConnectionTimer from restarting a tick already
        /// in progress.
        /// </summary>
        private void RemoveConnectionTimer()
        {
            if (ConnectionTimer != null)
            {
                ConnectionTimer.Elapsed -= OnConnectionTimer;
                ConnectionTimer.Stop();
                ConnectionTimer.Dispose();
                ConnectionTimer = null;
            }
        }

        internal string CheckProtocol(string serverUrl)
        {
            string scheme = serverUrl.ToLower();

            if (!scheme.StartsWith("http://") && !scheme.StartsWith("https://"))
            {
                serverUrl = "https://" + serverUrl;
            }
            return serverUrl;
        }

        #endregion

    }

    #region Encapsulation Classes

    /// <summary>
    /// Body of the /connect response; the ID is appended to later subscribe, poll and disconnect
    /// URLs.
    /// </summary>
    internal class ConnectionResponse
    {
        #region Properties
        public string connectionID { get; set; }
        #endregion
    }

    internal class MessagePayload
    {
        public string Channel { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// Status decides both dispatch (Data) and whether to poll again (anything but Disconnected).
    /// </summary>
    internal class PollingResponse
    {
        public PollingStatus Status { get; set; }
        public int Count { get; set; }
        public List<MessagePayload> Messages { get; set; }
    }

    internal class VersionResponse
    {
        public string Version { get; set; }
    }

    internal class HubCappMessage
    {
        public string methodName;
        public string payLoad;
    }

    /// <summary>
    /// Inside this namespace this class hides System.Version, which is why GetVersion names
    /// System.Version explicitly.
    /// </summary>
    internal class Version
    {
        public string VersionString;
        public Version(string version)
        {
            VersionString = version;
        }
    }
    #endregion

}

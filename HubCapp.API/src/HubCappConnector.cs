using System;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace HubCapp.API
{
    /// <summary>
    /// Base of every channel connector: subscribes its channel through the shared server, hands
    /// each received message to the method marked [HubCappHandler] under that name or alias, and
    /// publishes replies on the channel.
    /// </summary>
    public abstract class HubCappConnector
    {
        #region Declarations
        private bool _licensed = true;
        #endregion

        #region Events
        public event ConnectionHandler OnConnected;
        #endregion

        #region Properties
        public string ChannelName { get; private set; }
        private HubCappServer Server { get; set; }
        /// <summary>
        /// The context current where the connector was created (a UI thread's, for handlers that
        /// need it); null runs handlers on the thread that received the message.
        /// </summary>
        private SynchronizationContext Context { get; set; }
        #endregion

        #region Construction / Destruction
        protected HubCappConnector(HubCappServer server, string channelName)
        {
            Server = server;
            ChannelName = channelName;
            Context = SynchronizationContext.Current;
        }
        #endregion

        #region Public methods
        public bool Connect()
        {
            return Server.Connect(this);
        }

        public void Disconnect()
        {
            Server.Disconnect(this);
        }

        public bool IsConnected()
        {
            return Server.IsConnectorConnected(this);
        }

        /// <summary>
        /// False once the gateway refused this channel or the whole connection for its licence.
        /// </summary>
        public bool IsLicensed()
        {
            return _licensed && !Server.IsLicenseError();
        }

        public bool Send(string method)
        {
            return Send(method, null);
        }

        public bool Send(string method, object data)
        {
            return Send(method, data, ChannelName, null);
        }

        /// <summary>
        /// Publishes the method and its data, serialised as JSON, on the channel; the response
        /// token addresses the reply to the client that asked.
        /// </summary>
        public bool Send(string method, object data, string channel, string responseToken)
        {
            return Publish(method, data == null ? null : JsonSerializer.Serialize(data), channel, responseToken);
        }

        public bool Error(string message)
        {
            return Error(message, ChannelName, null);
        }

        public bool Error(string message, string channel, string responseToken)
        {
            return Publish("Error", message, channel, responseToken);
        }
        #endregion

        #region Internal methods
        internal void Connected()
        {
            _licensed = true;
            if (OnConnected != null)
            {
                OnConnected();
            }
        }

        internal void Disconnected()
        {
        }

        internal void LicenseError()
        {
            _licensed = false;
        }

        /// <summary>
        /// Reads a HubCappMessage and calls the handler named by its methodName, passing the
        /// payload read as the handler's one parameter when it has one, through the creator's context
        /// where there is one.
        /// </summary>
        internal void OnDataReceived(string data)
        {
            HubCappMessage message = JsonSerializer.Deserialize<HubCappMessage>(data);
            MethodInfo handler = GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttributes<HubCappHandlerAttribute>()
                    .Any(a => m.Name == message.methodName || (a.Alias != null && a.Alias == message.methodName)));
            if (handler == null)
            {
                return;
            }
            if (Context == null)
            {
                Run(handler, message.payLoad);
            }
            else
            {
                Context.Send(state => Run(handler, message.payLoad), null);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Calls the handler; what it throws is published as an error on the channel.
        /// </summary>
        private void Run(MethodInfo handler, string payLoad)
        {
            try
            {
                ParameterInfo[] parameters = handler.GetParameters();
                object[] arguments = parameters.Length == 0
                    ? null
                    : new[] { JsonSerializer.Deserialize(parameters[0].ParameterType, payLoad) };
                handler.Invoke(this, arguments);
            }
            catch (Exception ex)
            {
                Error((ex.InnerException ?? ex).Message);
            }
        }

        private bool Publish(string method, string payLoad, string channel, string responseToken)
        {
            HubCappMessage message = new HubCappMessage() { methodName = method, payLoad = payLoad };
            return Server.Publish(JsonSerializer.Serialize(message), channel, responseToken);
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Telrino.Client.Base;
using Telrino.Client.Scale;
using Telrino.Client.Printer;
using Telrino.Client.PostalMeter;
using Telrino.Client.WebCam;
using Telrino.Client.QubeVuMonitor;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Threading;

namespace Telrino.Client.ClientAgent
{
    class AppContext : ApplicationContext
    {
        /// <summary>
        /// Contructor
        /// </summary>
        public AppContext()
        {
            // HubCappServer stays null until all three settings are present and the server object
            // is built; DisconnectAll, IsServerVersionValid and ConnectionSettingChanged all
            // branch on that null.
            this.HubCappServer = null;

            ProcessIcon = new ProcessIcon();
         
            try
            {                
                // Setup supplies the port range used by StartConfigListener, and Config supplies
                // the server, license and machine values; a load failure from either jumps to the
                // catch below before anything else is wired.
                ProgramSetup = new Setup();
                ProgramSetup.Load();

                Config = new Config();
                Config.Load();

                AgentConnector = null;

                // The handler gets this same list object while it is still empty; the components
                // added later in LoadAgentComponents become visible to it because the list is
                // shared, not copied.
                AgentComponents = new List<IAgentComponent>();

                WebConfigHandler = new WebConfigHandler(Config);
                WebConfigHandler.AgentComponents = AgentComponents;

                ProcessIcon.Configure += new ConfigureHandler(Configure);

                Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

                Initialize();
            }
            catch (Exception e)
            {
                // On any startup failure the error is shown and the tray icon is still displayed,
                // so the process keeps a visible presence even though initialization stopped
                // partway.
                MessageBox.Show(e.Message);
                ProcessIcon.Display();
            }
        }

        /// <summary>
        /// Open config page for editing of config
        /// </summary>
        private void Configure()
        {
            // The page address is built from the listener's local URL, so this works only after
            // StartConfigListener has created the listener.
            Process.Start(ConfigListener.LocalUrl + "config.html");
        }

        /// <summary>
        /// Executes when the application terminates
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Application_ApplicationExit(object sender, EventArgs e)
        {
            // The null-conditional covers a constructor that failed before StartConfigListener
            // ran.
            ConfigListener?.Terminate();

            foreach (IAgentComponent component in AgentComponents)
            {
                component.OnApplicationTerminating();
            }
            // Components are told first, then DisconnectAll sends the agent connector's Stopping
            // message and drops all server connections.
            DisconnectAll();
            ProcessIcon.Dispose();         
        }      

        /// <summary>
        /// Initialize the application
        /// </summary>
        private void Initialize()
        {
            // TLS 1.0, 1.1 and 1.2 are enabled process-wide before any HubCapp server object is
            // created, so the later connections negotiate with these protocols.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // Display ProcessIcon to start
            ProcessIcon.Display();
            InitializeServer();
        }

        /// <summary>
        /// Load agent components locally
        /// </summary>
        private void LoadAgentComponents()
        {

            // Instantiate Agent Components
            AgentComponents.Add(new Scale.AgentComponent());
            AgentComponents.Add(new Telrino.Client.Printer.AgentComponent());
            AgentComponents.Add(new Telrino.Client.PostalMeter.AgentComponent());
            AgentComponents.Add(new Telrino.Client.WebCam.AgentComponent());
            AgentComponents.Add(new Telrino.Client.QubeVuMonitor.AgentComponent());

        }      

        /// <summary>
        /// Initialize the server portion of the application.
        /// </summary>
        private void InitializeServer()
        {            
            // Order matters: components must exist before the listener routes requests to them,
            // and before InitializeHubCap, whose LoadConnectors and ConnectAll iterate the
            // component list.
            LoadAgentComponents();
            
            StartConfigListener();

            InitializeHubCap();
            
        }

        /// <summary>
        /// Initialize HubCapp.
        /// </summary>
        private void InitializeHubCap()
        {
            // Subscribed even when settings are incomplete, so the first save from the config page
            // can create the server connection. The save arrives on the listener's thread and runs
            // on this one, so the connectors it creates hand their messages to this thread too.
            SynchronizationContext context = SynchronizationContext.Current;
            // SynchronizationContext.Send blocks the listener thread until
            // ConnectionSettingChanged finishes, so result is set before it is returned to the
            // config page.
            WebConfigHandler.ConnectionSettingChanged += () =>
            {
                string result = null;
                context.Send(state => result = ConnectionSettingChanged(), null);
                return result;
            };

            // All three settings must be non-empty; if any is missing no server object is created,
            // and the connection waits for a save from the config page.
            if (!string.IsNullOrEmpty(Config.HubCappServer) && !string.IsNullOrEmpty(Config.HubCappLicense) && !string.IsNullOrEmpty(Config.HubCappMachine))
            {
                try
                {
                    HubCappServer = new HubCapp.API.HubCappServer(Config.HubCappServer, Config.HubCappLicense, Config.HubCappMachine);
                    WebConfigHandler.HubCappServer = HubCappServer;
                    HubCappServer.OnConnectionStatusChange += OnHubCapConnectionStatusChange;

                    if (IsServerVersionValid())
                    {
                        LoadConnectors();
                        ConnectAll();
                        WebConfigHandler.ValidServerVersion = true;
                    }
                    else
                    {
                        WebConfigHandler.ValidServerVersion = false;
                        throw new Exception();
                    }                    
                }
                catch (Exception)
                {
                    // Any failure here, whether in construction, the version check or connecting,
                    // opens the config page in the browser so the user can correct the settings.
                    Configure();
                }
            }
        }

        /// <summary>
        /// Called when connection setting changes during running of application
        /// </summary>
        /// <returns></returns>
        private string ConnectionSettingChanged()
        {
            try
            {
                // A null server means startup skipped or failed to create it, so a fresh server
                // object is built and subscribed here.
                if (HubCappServer == null)
                {
                    // Config changed and failed, no longer have access to server, just try again.
                    HubCappServer = new HubCapp.API.HubCappServer(Config.HubCappServer, Config.HubCappLicense, Config.HubCappMachine);
                    WebConfigHandler.HubCappServer = HubCappServer;
                    HubCappServer.OnConnectionStatusChange += OnHubCapConnectionStatusChange;
                    if (IsServerVersionValid())
                    {
                        WebConfigHandler.ValidServerVersion = true;
                        LoadConnectors();
                        ConnectAll();
                    }
                    else
                    {
                        WebConfigHandler.ValidServerVersion = false;
                        return "The current HubCapp server version is not supported. Please contact an administrator.";
                    }
                }
                else
                {
                    // With an existing server object, the old connections are dropped before
                    // ChangeSettings, and the same object is reused so the status handler is not
                    // subscribed twice.
                    DisconnectAll();
                    HubCappServer.ChangeSettings(Config.HubCappServer, Config.HubCappLicense, Config.HubCappMachine);

                    if (IsServerVersionValid())
                    {
                        WebConfigHandler.ValidServerVersion = true;
                        // AgentConnector is still null if an earlier version check failed before
                        // LoadConnectors ever ran.
                        if (AgentConnector == null)
                        {
                            LoadConnectors();
                        }
                        ConnectAll();
                    }
                    else
                    {
                        WebConfigHandler.ValidServerVersion = false;
                        return "The current HubCapp server version is not supported. Please contact an administrator.";
                    }
                }

            }
            catch (Exception e)
            {
                // Errors are returned as text for the config page rather than thrown; the empty
                // string at the end means success.
                return e.Message;
            }
            return "";
        }
        
        /// <summary>
        /// Check to see if the HubCapp Server version is supported
        /// </summary>
        /// <returns></returns>
        private bool IsServerVersionValid()
        {
            if (HubCappServer != null &&
                HubCappServer.GetVersion() >= new Version("1.3.0.0"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Open listener for serving of html
        /// </summary>
        private void StartConfigListener()
        {
            // The listener is given the port range from Setup.
            ConfigListener = new ConfigListener(ProgramSetup.MinPortNumber, ProgramSetup.MaxPortNumber);
            ConfigListener.ProcessWebRequest += ProcessWebRequest;
        }

        /// <summary>
        /// Called when a web request is received.  If directory empty, just return page.  Otherwise handle and return the proper response.
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="resource"></param>
        /// <param name="method"></param>
        /// <param name="input"></param>
        private string ProcessWebRequest(string directory, string resource, string method, Stream input)
        {
            // Break up directory into components
            char[] charSeparators = new char[] { '/' };
            // Example: "/Scale/settings/" splits into ["Scale", "settings"], because empty entries
            // from the leading and trailing slashes are dropped.
            string[] directories = directory.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
            
            // An empty or slash-only directory serves the root resources.
            if (directories.Length == 0)
            {
                return WebConfigHandler.LoadResources(string.Empty, resource);
            }

            // Continuing the example, newDirectory becomes "settings", the path handed to
            // whichever handler is chosen.
            string newDirectory = string.Join("/", directories, 1, (directories.Length - 1));

            // The processor is lower-cased, so "HubCap" and "hubcap" both match the fixed cases
            // below.
            string processor = directories[0].ToLower();
            switch (processor)
            {
                case "hubcap":
                    return WebConfigHandler.ProcessWebRequest(newDirectory, resource, method, input);

                case "common":
                    return WebConfigHandler.LoadResources(newDirectory, resource); 
                    
                default:
                    // For other segments, the first component whose config info Name matches the
                    // segment case-insensitively handles the request; components without a web
                    // config handler are skipped.
                    foreach (IAgentComponent component in AgentComponents)
                    {
                        IWebConfigHandler configHandler = component.GetWebConfigHandler();

                        if (configHandler != null)
                        {
                            // Look for sub components
                            foreach (ClientConfigInfo configInfo in configHandler.GetClientConfigInfo())
                            {
                                if (string.Compare(configInfo.Name, directories[0].ToLower(), true) == 0)
                                {
                                    return configHandler.ProcessWebRequest(newDirectory, resource, method, input);
                                }
                            }
                        }
                    }                    
                    break;
            }
            // A segment matched by no case and no component reaches this throw, and the exception
            // leaves the method.
            throw new Exception();
        }

        /// <summary>
        /// Load and connect connectors.
        /// </summary>
        private void LoadConnectors()
        {
            // The agent connector is created only once and is kept across settings changes.
            if (AgentConnector == null)
            {
                AgentConnector = new ClientAgentConnector(HubCappServer);
            }

            foreach (IAgentComponent component in AgentComponents)
            {
                component.GetConnector(HubCappServer);
            }
        }

        /// <summary>
        /// Called to connect
        /// </summary>
        private void ConnectAll()
        {
            // The connect button is hidden before connecting; DisconnectAll does not show it
            // again.
            ProcessIcon.ConnectButtonVisible(false);
            AgentConnector.Connect();
            // Component connectors connect only after the agent connector reports both connected
            // and licensed; otherwise every connection is dropped.
            if (AgentConnector.IsConnected() && AgentConnector.IsLicensed()) // Connect then only go on if license valid
            {
                foreach (IAgentComponent component in AgentComponents)
                {
                    component.GetConnector(HubCappServer).Connect();
                }
            }
            else
            {
                DisconnectAll();
            }
        }

        /// <summary>
        /// Called to disconnect
        /// </summary>
        private void DisconnectAll()
        {
            if (HubCappServer != null)
            {
                if (AgentConnector != null)
                {
                    // Disconnecting sends the agent's Stopping message while the connection is
                    // still up, which is why it comes before HubCappServer.DisconnectAll.
                    AgentConnector.Disconnecting();
                }
                HubCappServer.DisconnectAll();
            }            
        }

        /// <summary>
        /// Called when HubCapp Server reports a change to the connection status.
        /// </summary>
        /// <param name="connection"></param>
        private void OnHubCapConnectionStatusChange(HubCapp.API.ConnectionState connection)
        {
            // ConnectionError and Disconnected both show the disconnected icon; any other state
            // leaves the icon unchanged.
            switch (connection)
            {
                case HubCapp.API.ConnectionState.LicenseError:
                    ProcessIcon.LicenseError();
                    break;

                case HubCapp.API.ConnectionState.ConnectionError:
                    ProcessIcon.Disconnected();
                    break;

                case HubCapp.API.ConnectionState.Disconnected:
                    ProcessIcon.Disconnected();
                    break;
                
                case HubCapp.API.ConnectionState.Connected:
                    ProcessIcon.Connected();
                    break;
                
                default:
                    break;
            }
        }

        #region members
        Config Config
        {
            get;
            set;
        }

        Setup ProgramSetup
        {
            get;
            set;
        }

        HubCapp.API.HubCappServer HubCappServer
        {
            get;
            set;
        }

        ClientAgentConnector AgentConnector
        {
            get;
            set;
        }
                
        ProcessIcon ProcessIcon
        {
            get;
            set;
        }

        ConfigListener ConfigListener
        {
            get;
            set;
        }
       
        List<IAgentComponent> AgentComponents
        {
            get;
            set;
        }

        WebConfigHandler WebConfigHandler
        {
            get;
            set;
        }

        #endregion

    }
}

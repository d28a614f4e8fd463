/*
 * Serves the agent's web configuration page. ProcessWebRequest answers settings reads and writes
 * and the server-version check, and LoadResources returns embedded page files, filling config.html
 * with one tab per component configuration. Config is given at construction, while AgentComponents
 * and HubCappServer are assigned later from outside. The first two components are treated as scale
 * and printer and always show their tabs. Other components show tabs only when a server is set and
 * their connector reports connected and licensed.
 */
using HubCapp.API;
using Telrino.Client.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Telrino.Client.ClientAgent
{
    /// <summary>
    /// Has the same shape as ProcessWebRequest, so that method can be passed where this delegate is
    /// expected.
    /// </summary>
    internal delegate string WebRequestHandler(string directory, string resource, string method, System.IO.Stream input);
    internal delegate string HubCapConnectionChanged();

    class WebConfigHandler : IWebConfigHandler
    {
        #region Factory

        /// <summary>
        /// AgentComponents starts null and must be assigned before a settings put or a config.html
        /// load, because both iterate it. A null HubCappServer is tolerated everywhere.
        /// </summary>
        public WebConfigHandler(Config config)
        {
            Config = config;
            AgentComponents = null;
            HubCappServer = null;
            ValidServerVersion = true;
        }

        #endregion

        #region IWebConfigHandler

        public List<Base.ClientConfigInfo> GetClientConfigInfo()
        {
            return null;
        }

        /// <summary>
        /// Routes on resource first, then on method, comparing against the lowercase "get" and
        /// "put" exactly. Any other combination, including a blank resource, falls through to a
        /// plain Exception.
        /// </summary>
        public string ProcessWebRequest(string directory, string resource, string method, Stream data)
        {
            if (!string.IsNullOrWhiteSpace(resource))
            {
                //  handle configuration requests
                if (resource == "settings")
                {
                    //  settings are being requested from the configuration page
                    if (method == "get")
                    {
                        return GetConfigData();
                    }

                    //  new setting data is being sent
                    else if (method == "put")
                    {
                        ComponentStatus componentStatus = new ComponentStatus();
                        // Config is updated in memory before the event fires, so the subscriber
                        // can reconnect with the new values. On error the values stay in memory
                        // but are not saved.
                        ExtractConfig(data);
                        // Invoking the event with no subscriber throws NullReferenceException, so
                        // a handler must be attached before any put.
                        componentStatus.errorMessage = ConnectionSettingChanged();
                        if (string.IsNullOrWhiteSpace(componentStatus.errorMessage))
                        {
                            Config.Save();
                        }
                        // Tabs are recomputed after the connection change, so the page learns
                        // which components now qualify.
                        componentStatus.enabledTabs = GetValidTabIDs();

                        return Json.ToJson(componentStatus);
                    }

                }
                else if (resource == "validserver")
                {
                    return Json.ToJson(ValidServerVersion);
                }

            }

            throw new Exception();
        }

        #endregion

        #region Private Methods

        private string GetConfigData()
        {
            // go out and get the settings for the configuration page
            ConfigSettings settings = new ConfigSettings(HubCapConnected());
            // The connection flag is taken at request time, from the current HubCappServer.
            settings.LoadFromConfig(Config);

            // serialize the settings to a string
            return Json.ToJson(settings);
        }

        private List<string> GetValidTabIDs()
        {
            List<string> tabs = new List<string>();

            //  go through the components
            foreach (IAgentComponent agentComponent in AgentComponents)
            {
                // Comparison is by reference against the objects at index 0 and 1. Those two
                // always contribute all their config names. Every other component must pass the
                // server, connector and handler checks below.
                if (agentComponent == ScaleAgentComponent || agentComponent == PrinterAgentComponent)
                {
                    IWebConfigHandler configHandler = agentComponent.GetWebConfigHandler();
                    foreach (ClientConfigInfo info in configHandler.GetClientConfigInfo())
                    {
                        tabs.Add(info.Name);
                    }
                }
                else
                {
                    //  go through the components
                    if (HubCappServer != null)
                    {

                        HubCappConnector connector = agentComponent.GetConnector(HubCappServer);
                        if (connector != null && connector.IsConnected() && connector.IsLicensed())
                        {
                            IWebConfigHandler configHandler = agentComponent.GetWebConfigHandler();
                            if (configHandler != null)
                            {
                                foreach (ClientConfigInfo info in configHandler.GetClientConfigInfo())
                                {
                                    tabs.Add(info.Name);
                                }
                            }
                        }
                    }
                }
            }

            return tabs;
        }

        /// <summary>
        /// Only these four values are copied from the request body; any Connected or MachineName it
        /// carries is ignored.
        /// </summary>
        private void ExtractConfig(Stream input)
        {
            ConfigSettings settings = Json.FromJson<ConfigSettings>(input);
            Config.HubCappServer = settings.HubCappServer;
            Config.HubCappLicense = settings.HubCappLicense;
            Config.HubCappMachine = settings.HubCappMachine;
            Config.UserConfig = settings.UserConfig;
        }

        /// <summary>
        /// Maps a URL directory and file name onto an embedded resource in this assembly. Binary
        /// types are returned as base64 text and other files as text; config.html additionally has
        /// its markers filled.
        /// </summary>
        public string LoadResources(string directory, string resource)
        {
            string content = string.Empty;
            // Example: directory "js/vendor-lib" becomes "js.vendor_lib", matching how embedded
            // resource names encode folders.
            string scriptPath = directory.Replace('/', '.').Replace('-', '_');

            // Determine path
            string assemblyName = typeof(Program).Namespace;
            // Example: that directory with resource "app.js" gives
            // "Telrino.Client.ClientAgent.Resources.js.vendor_lib.app.js". An empty directory
            // gives "Telrino.Client.ClientAgent.Resources.app.js".
            string resourcePath = $"{assemblyName}.Resources.{(string.IsNullOrEmpty(scriptPath) ? scriptPath : scriptPath + ".")}{resource}";

            try
            {
                // A resource name that does not exist yields a null stream, which makes the reader
                // constructor below throw.
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath))
                {
                    // determine if this is an image or font file to process the content as base64 data
                    string[] imageType = { ".png", ".woff", ".woff2", ".ttf" };
                    // The extension match is exact and case-sensitive, so ".PNG" is read as text.
                    if (imageType.Contains(Path.GetExtension(resource)))
                    {
                        using (var binaryReader = new BinaryReader(stream))
                        {
                            // Base64 lets binary content travel in the string return value.
                            content = Convert.ToBase64String(binaryReader.ReadBytes((int)stream.Length));
                        }
                    }
                    else
                    {
                        using (var textReader = new StreamReader(stream))
                        {
                            content = textReader.ReadToEnd();
                        }
                    }
                }

                //  modify the content
                if (resource == "config.html")
                {
                    content = ModifyContent(content);
                }

                return content;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// True only for the objects at index 0 or 1; null gives false.
        /// </summary>
        private bool IsDefaultComponent(IAgentComponent component)
        {
            if (component != null)
            {
                if (component == ScaleAgentComponent || component == PrinterAgentComponent)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds three HTML fragments from every component's config entries and substitutes them,
        /// plus the assembly version, into the page's markers. A marker missing from the page
        /// leaves the content unchanged.
        /// </summary>
        private string ModifyContent(string content)
        {
            //  markers
            string scriptMarker = string.Empty;
            string titleMarker = string.Empty;
            string pageMarker = string.Empty;

            // Numbers each entry that has content, whether its title is shown or hidden. Only
            // entry 1 gets the active title and the visible page. Example: two scale entries and
            // one printer entry count 1, 2, 3, so only the first scale entry starts active.
            int count = 1;

            //  go through the components
            foreach (IAgentComponent agentComponent in AgentComponents)
            {
                //  flags indicate if this handler is shown
                bool showTitle = false;

                //  get the config handler
                IWebConfigHandler configHandler = agentComponent.GetWebConfigHandler();

                if (IsDefaultComponent(agentComponent))
                {
                    showTitle = true;
                }
                else
                {
                    //  go through the components
                    if (HubCappServer != null)
                    {
                        HubCappConnector connector = agentComponent.GetConnector(HubCappServer);
                        if (connector != null && connector.IsConnected() && connector.IsLicensed())
                        {
                            showTitle = true;
                        }
                    }
                }

                //  get the components config
                if (configHandler != null)
                {
                    //  each componet might return more than one configuration
                    foreach (ClientConfigInfo info in configHandler.GetClientConfigInfo())
                    {
                        // An entry with blank Content adds no script, title or page and does not
                        // advance count.
                        if (!string.IsNullOrWhiteSpace(info.Content))
                        {
                            if (info.Links != null)
                            {
                                //  add the script
                                foreach (string link in info.Links)
                                {
                                    // Script tags accumulate across all components in order, so a
                                    // link repeated by two entries produces two tags.
                                    scriptMarker += string.Format("<script type='text/javascript' src='{0}'></script>", link);
                                }
                            }

                            //  add the configuration title
                            titleMarker += string.Format("<li data-pagename='{0}' {1} style='{2}'>{3}</li>",
                                                         info.Name, //  0                          
                                                         count == 1 ? "class='active'" : string.Empty, // 1
                                                         showTitle ? string.Empty : "display:none", // 2
                                                         info.Title); // 3

                            //  add the configuration content
                            pageMarker += string.Format("<div id='{0}' class='inner-content-wrap {1}'>{2}</div>",
                                                        info.Name,
                                                        count == 1 ? "" : "content-hidden",
                                                        info.Content);

                            count += 1;
                        }
                    }
                }
            }

            //  replace the content markers
            content = content.Replace("@@VERSION_INFO@@", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            content = content.Replace("@@SCRIPT_MARKER@@", scriptMarker);
            content = content.Replace("@@TITLE_MARKER@@", titleMarker);
            content = content.Replace("@@PAGE_MARKER@@", pageMarker);

            return content;
        }

        #endregion

        #region Private Methods

        private bool HubCapConnected()
        {
            // False whenever no server has been assigned.
            return HubCappServer != null && HubCappServer.IsConnected();
        }

        #endregion

        #region Properties

        Config Config { get; set; }
        public List<IAgentComponent> AgentComponents { get; set; }
        public HubCappServer HubCappServer { get; set; }
        public bool ValidServerVersion { get; set; }

        /// <summary>
        /// Position-based: AgentComponents needs at least two entries, or reading these throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private IAgentComponent ScaleAgentComponent { get { return AgentComponents[0]; } }
        private IAgentComponent PrinterAgentComponent { get { return AgentComponents[1]; } }

        #endregion

        #region Events

        /// <summary>
        /// The returned string is treated as an error message. A blank result means the change
        /// succeeded and Config is saved.
        /// </summary>
        public event HubCapConnectionChanged ConnectionSettingChanged;

        #endregion
    }
}

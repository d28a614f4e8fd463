/*
 * Serves the scale settings tab to the shared web configuration host. GetClientConfigInfo
 * describes one tab whose HTML comes from an embedded resource. ProcessWebRequest answers each
 * later request by first loading an embedded resource of that name, and treats "settings" as a
 * command only when that load throws. A get returns the saved settings, with the present serial
 * ports and the enum names, as JSON. A put saves the posted values, tells the running connector,
 * and writes the station config when the station interface is chosen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Base = Telrino.Client.Base;

namespace Telrino.Client.Scale
{
    /// <summary>
    /// Serves the scale settings tab: page files come from embedded resources, and "settings"
    /// reads (get) or saves (put) the scale's setup.
    /// </summary>
    internal class WebConfigHandler : Base.IWebConfigHandler
    {
        #region Constructor
        /// <summary>
        /// The connector is kept as a factory and called on each save, so the save reaches whatever
        /// connector exists at that moment.
        /// </summary>
        public WebConfigHandler(Func<ScaleConnector> connector)
        {
            Connector = connector;
        }
        #endregion

        #region IWebConfigHandler Implementation

        public List<Base.ClientConfigInfo> GetClientConfigInfo()
        {
            // The page HTML is read each time this runs, so a missing scaleconfig.html resource
            // throws here.
            Base.ClientConfigInfo info = new Base.ClientConfigInfo()
            {
                Name = "Scale",
                Title = "Scale",
                Links = new List<string>()
                {
                    "scale/scaleconfig.js"
                },
                Content = LoadFromResources("scaleconfig.html")
            };

            return new List<Base.ClientConfigInfo>() { info };
        }

        /// <summary>
        /// An embedded resource with the requested name is tried first; only when none exists is
        /// "settings" treated as a command.
        /// </summary>
        public string ProcessWebRequest(string directory, string resource, string method, Stream data)
        {
            if (!String.IsNullOrWhiteSpace(resource))
            {
                try
                {
                    return LoadFromResources(resource);
                }
                catch (Exception ex)
                {
                    // Any failure to load the resource reaches this check, not only a missing one;
                    // any other name, or any method other than get or put, rethrows.
                    if (resource == "settings")
                    {
                        if (method == "get")
                        {
                            return Base.Json.ToJson(ConfigSettings.LoadFromConfig());
                        }
                        if (method == "put")
                        {
                            SaveConfigData(data);
                            // A put answers with an empty body once saved.
                            return String.Empty;
                        }
                    }
                    throw ex;
                }
            }
            // A null or blank resource name is rejected.
            throw new Exception();
        }
        #endregion

        #region Private Members
        private string LoadFromResources(string resource)
        {
            // For an assembly named A, "scaleconfig.html" is looked up as
            // "A.Resources.scaleconfig.html".
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(String.Format("{0}.Resources.{1}", Assembly.GetExecutingAssembly().GetName().Name, resource)))
            {
                if (stream == null)
                {
                    throw new Exception();
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Saves the posted values, hands them to the running scale, and for the station also
        /// writes the address the station monitor polls.
        /// </summary>
        private void SaveConfigData(Stream data)
        {
            ConfigSettings settings = Base.Json.FromJson<ConfigSettings>(data);
            // If saving throws, neither the connector nor the station config is touched.
            settings.Save();

            ScaleConnector connector = Connector();
            // The factory may yield null; then only the saved settings change.
            if (connector != null)
            {
                connector.ConfigChanged();
            }

            if (settings.CurrentInterface == InterfaceType.QubeVu)
            {
                Telrino.Client.QubeVu.Config qubeVuConfig = new Telrino.Client.QubeVu.Config();
                qubeVuConfig.IPAddress = settings.CurrentHostName;
                qubeVuConfig.Enabled = true;
                // The station file is saved under the scale settings' UserConfig flag.
                qubeVuConfig.Save(settings.UserConfig);
            }
        }

        private Func<ScaleConnector> Connector { get; set; }
        #endregion
    }
}

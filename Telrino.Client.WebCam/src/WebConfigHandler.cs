/*
 * Serves the webcam settings page in the agent's web configuration: embedded resources by name,
 * plus JSON endpoints for anything that isn't embedded. ProcessWebRequest always tries the
 * embedded resource first and falls back to the settings and capture endpoints only when that
 * lookup throws. Settings reads go through ConfigSettings.Load with the shared WebCam's Config.
 * Writes copy three fields into that Config and save it, so the next capture uses them without a
 * reload.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using Base = Telrino.Client.Base;
using Telrino.Client.QubeVu;

namespace Telrino.Client.WebCam
{
    internal class WebConfigHandler : Base.IWebConfigHandler
    {
        #region Constructor
        public WebConfigHandler( WebCam webCam )
        {
            WebCam = webCam;
        }
        #endregion

        #region IWebConfigHandler Implementation

        /// <summary>
        /// Return our ClientConfigInfo required to let the user manage our settings.
        /// </summary>
        public List<Client.Base.ClientConfigInfo> GetClientConfigInfo()
        {
            Base.ClientConfigInfo info = new Base.ClientConfigInfo()
            {
                Name = "WebCam",
                Title = "WebCam",
                Links = new List<string>()
                {
                    "webcam/config.js"
                },
                Content = LoadFromResources("config.html")
            };

            // The page's script link is listed separately, and the browser is expected to fetch it
            // back through ProcessWebRequest.
            return new List<Base.ClientConfigInfo>() { info };
        }

        /// <summary>
        /// Handle our web requests.
        /// </summary>
        public string ProcessWebRequest( string directory, string resource, string method, Stream data )
        {
            // A blank or missing resource name is rejected with an exception that has no message.
            if (!String.IsNullOrWhiteSpace(resource))
            {
                try
                {
                    return LoadFromResources(resource);
                }
                catch( Exception ex )
                {
                    // The endpoint names are reached only because no embedded resource with that
                    // name exists.
                    switch (resource)
                    {
                        case "settings":
                            // The method is compared case-sensitively, so only lowercase "get" and
                            // "put" match.
                            if (method == "get")
                            {
                                return GetConfigData();
                            }
                            if (method == "put")
                            {
                                SaveConfigData(data);
                                return String.Empty;
                            }
                            break;

                        case "capture":
                            return TestCapture(data);
                    }

                    // A settings request with any other method, or an unknown name, fails with the
                    // resource lookup's exception.
                    throw ex;
                }
            }
            throw new Exception();
        }
        #endregion

        #region Private Members
        private string LoadFromResources(string resource)
        {
            String content = String.Empty;
            // For config.html this looks up "<assembly name>.Resources.config.html", the manifest
            // name under which the Resources folder's files are embedded.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(String.Format("{0}.Resources.{1}", Assembly.GetExecutingAssembly().GetName().Name, resource)))
            {
                if (stream == null)
                {
                    // The exception for a missing resource is what tells ProcessWebRequest to try
                    // its named endpoints.
                    throw new Exception();
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    content = reader.ReadToEnd();
                }
            }
            return content;
        }

        private string GetConfigData()
        {
            return Base.Json.ToJson(ConfigSettings.Load(WebCam.Config));
        }

        private void SaveConfigData(Stream data)
        {
            // Only the three scalar fields are copied back; any device list sent by the page is
            // ignored.
            ConfigSettings settings = Base.Json.FromJson<ConfigSettings>(data);
            WebCam.Config.DeviceID = settings.DeviceID;
            WebCam.Config.Resolution = settings.Resolution;
            WebCam.Config.UserConfig = settings.UserConfig;
            // Save writes only the file the UserConfig flag selects, and the in-memory values
            // already hold the new settings.
            WebCam.Config.Save();
        }

        private string TestCapture(Stream data)
        {
            CaptureData capture = Base.Json.FromJson<CaptureData>(data);

            // Tests the page's current choice without saving it. A QubeVu selection uses the
            // posted address, anything else is treated as a moniker.
            return WebCam.Capture(capture.Device, capture.ResolutionOffset, capture.QubeVuAddress);
        }

        private WebCam WebCam { get; set; }

        /// <summary>
        /// This is the JSON body the page posts to the capture endpoint. ResolutionOffset is an
        /// index into the device's frame sizes sorted by width.
        /// </summary>
        private class CaptureData
        {
            public string Device { get; set; }
            public int ResolutionOffset { get; set; }
            public string QubeVuAddress { get; set; }
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Telrino.Client.ClientAgent
{
    /// <summary>
    /// Local web listener for the configuration page: takes the first free port in the range and
    /// hands every request to ProcessWebRequest, writing back the string it returns.
    /// </summary>
    class ConfigListener
    {
        #region Defines

        /// <summary>
        /// Port range used when Setup.xml gives no bounds.
        /// </summary>
        private const int DefaultMinPortNumber = 8000;
        private const int DefaultMaxPortNumber = 18000;

        /// <summary>
        /// How long Terminate waits for the listener to close.
        /// </summary>
        private static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Extensions whose content the handler returns as base64 text (see WebConfigHandler.LoadResources).
        /// </summary>
        private static readonly string[] binaryTypes = { ".png", ".woff", ".woff2", ".ttf" };

        private static readonly Dictionary<string, string> contentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html; charset=utf-8" },
            { ".htm", "text/html; charset=utf-8" },
            { ".js", "application/javascript; charset=utf-8" },
            { ".css", "text/css; charset=utf-8" },
            { ".png", "image/png" },
            { ".woff", "font/woff" },
            { ".woff2", "font/woff2" },
            { ".ttf", "font/ttf" },
        };

        #endregion

        #region Declarations

        private HttpListener listener;
        private Thread listenerThread;

        #endregion

        #region Construction

        /// <summary>
        /// Starts listening on the first free port from min to max; 0 for either bound means unset.
        /// </summary>
        public ConfigListener(int minPortNumber, int maxPortNumber)
        {
            int min = minPortNumber > 0 ? minPortNumber : DefaultMinPortNumber;
            int max = maxPortNumber > 0 ? maxPortNumber : Math.Max(min, DefaultMaxPortNumber);

            for (int port = min; port <= max && listener == null; port++)
            {
                string prefix = string.Format("http://127.0.0.1:{0}/", port);
                HttpListener candidate = new HttpListener();
                candidate.Prefixes.Add(prefix);
                try
                {
                    candidate.Start();
                    listener = candidate;
                    LocalUrl = prefix;
                }
                catch (Exception)
                {
                    // port taken, try the next one
                    candidate.Close();
                }
            }
            if (listener == null)
            {
                throw new Exception(string.Format("No free port between {0} and {1} for the configuration page.", min, max));
            }

            listenerThread = new Thread(Listen);
            listenerThread.IsBackground = true;
            listenerThread.Start();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Stops listening; calling it again does nothing. The close runs on a thread of its own,
        /// so the agent's exit does not wait on one that never ends.
        /// </summary>
        public void Terminate()
        {
            HttpListener stopping = Interlocked.Exchange(ref listener, null);
            if (stopping != null)
            {
                Thread closing = new Thread(stopping.Close);
                closing.IsBackground = true;
                closing.Start();
                closing.Join(CloseTimeout);
            }
        }

        #endregion

        #region Private methods

        private void Listen()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    // listener closed
                    return;
                }
                Respond(context);
            }
        }

        /// <summary>
        /// "/scale/settings" is passed as directory "/scale/" and resource "settings".
        /// </summary>
        private void Respond(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                int split = path.LastIndexOf('/') + 1;
                string directory = path.Substring(0, split);
                string resource = path.Substring(split);
                string extension = Path.GetExtension(resource);

                string content = ProcessWebRequest(directory, resource, context.Request.HttpMethod.ToLower(), context.Request.InputStream);

                byte[] data = Array.IndexOf(binaryTypes, extension) >= 0
                    ? Convert.FromBase64String(content)
                    : Encoding.UTF8.GetBytes(content ?? string.Empty);

                string contentType;
                response.ContentType = contentTypes.TryGetValue(extension, out contentType) ? contentType : "application/json; charset=utf-8";
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
            catch (Exception)
            {
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                    // client went away
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Base url of the page, ending in "/".
        /// </summary>
        public string LocalUrl { get; private set; }

        #endregion

        #region Events

        public event WebRequestHandler ProcessWebRequest;

        #endregion
    }
}

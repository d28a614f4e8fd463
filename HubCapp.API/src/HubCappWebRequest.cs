/*
 * Sends HTTP requests to one fixed URI and turns the replies into values. Create builds an
 * instance, callers may fill RequestHeaders, then call a SendRequest overload. Each call builds a
 * fresh HttpWebRequest with keep-alive off. The POST overload sends a UTF-8 JSON body and parses
 * the reply as an int. The GET overloads either ignore the body or read it through GetResponse and
 * return it raw or JSON-deserialized. In all of them a non-OK status raises a WebException, and
 * HandleWebException turns a 403 into a HubCappLicenseException.
 */
using System.IO;
using System.Net;
using System.Text;

namespace HubCapp.API
{
    /// <summary>
    ///     HTTP Web request for HubCapp clients
    /// </summary>
    internal class HubCappWebRequest
    {
        private HubCappWebRequest() { }

        private HubCappWebRequest(string requestUri)
        {
            RequestUri = requestUri;
            RequestHeaders = new WebHeaderCollection();
        }

        public string RequestUri { get; private set; }
        public WebHeaderCollection RequestHeaders { get; private set; }

        public static HubCappWebRequest Create(string requestUri)
        {
            return new HubCappWebRequest(requestUri);
        }

        public int SendRequest(string request)
        {
            var responseText = string.Empty;
            // A new request object is built on every call, so one instance can be reused for any
            // number of sends to the same URI.
            var webRequest = (HttpWebRequest) WebRequest.Create(RequestUri);
            if (RequestHeaders.Count > 0)
            {
                webRequest.Headers = RequestHeaders;
            }
            // Keep-alive is off, so the connection closes after each reply instead of being pooled
            // for the next call.
            webRequest.KeepAlive = false;
            webRequest.ContentType = "application/json; charset=utf-8";
            webRequest.Method = "POST";
            var data = Encoding.UTF8.GetBytes(request);
            // The length is the byte count, not the character count; for example "é" is one
            // character but two UTF-8 bytes.
            webRequest.ContentLength = data.Length;
            // The body is written outside the try, so a failure while opening or writing the
            // request stream skips HandleWebException and reaches the caller unchanged.
            using (var stream = webRequest.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            try
            {
                using (var webResponse = (HttpWebResponse) webRequest.GetResponse())
                {
                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        // This WebException is caught by the catch below; it has no ProtocolError
                        // status, so HandleWebException lets it through and it is rethrown.
                        throw new WebException(webResponse.StatusDescription);
                    }
                    // The decoder follows the charset the server names in its reply, not the
                    // UTF-8 used for the request; a reply that names none is read as JSON's UTF-8.
                    using (var reader = new StreamReader(webResponse.GetResponseStream(), GetEncoding(webResponse)))
                    {
                        responseText = reader.ReadToEnd();
                    }
                }
            }
            catch (WebException ex)
            {
                // A 403 throws a license exception from inside this handler; any other error
                // returns here and the original exception is rethrown.
                HandleWebException(ex);
                throw;
            }
            // The reply must be a bare JSON number; for example a body of "42" yields 42.
            return JsonSerializer.Deserialize<int>(responseText);
        }

        /// <summary>
        ///     Perform a web request with no response
        /// </summary>
        public void SendRequest()
        {
            var webRequest = (HttpWebRequest) WebRequest.Create(RequestUri);
            if (RequestHeaders.Count > 0)
            {
                webRequest.Headers = RequestHeaders;
            }
            webRequest.KeepAlive = false;
            webRequest.Method = "GET";
            webRequest.ContentType = "application/json; charset=utf-8";
            try
            {
                using (var webResponse = (HttpWebResponse) webRequest.GetResponse())
                {
                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new WebException(webResponse.StatusDescription);
                    }
                }
            }
            catch (WebException ex)
            {
                HandleWebException(ex);
                throw;
            }
        }

        /// <summary>
        ///     Perform a web request of data type T
        /// </summary>
        public T SendRequest<T>()
        {
            var responseText = GetResponse();
            // A string result skips JSON parsing, so a plain-text body is returned as-is instead
            // of having to be a quoted JSON string.
            if (typeof(T) == typeof(string))
            {
                return (T)(object)responseText;      // Cast &/or box to appease compiler
            }
            else
            {
                return JsonSerializer.Deserialize<T>(responseText);
            }
        }

        private string GetResponse()
        {
            var responseText = string.Empty;
            var webRequest = (HttpWebRequest) WebRequest.Create(RequestUri);
            if (RequestHeaders.Count > 0)
            {
                webRequest.Headers = RequestHeaders;
            }
            webRequest.Method = "GET";
            webRequest.KeepAlive = false;
            webRequest.ContentType = "application/json; charset=utf-8";
            try
            {
                using (var webResponse = (HttpWebResponse) webRequest.GetResponse())
                {
                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new WebException(webResponse.StatusDescription);
                    }
                    using (var stream = webResponse.GetResponseStream())
                    {
                        using (var reader = new StreamReader(stream, GetEncoding(webResponse)))
                        {
                            responseText = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                HandleWebException(ex);
                throw;
            }
            return responseText;
        }

        private static byte[] GetData(string message)
        {
            return Encoding.UTF8.GetBytes(message);
        }

        /// <summary>
        /// The charset the reply names, else JSON's UTF-8.
        /// </summary>
        private static Encoding GetEncoding(HttpWebResponse webResponse)
        {
            // The check lowercases the header first, so "Charset=" also matches. For
            // "application/json; charset=ISO-8859-1", the decoder comes from the CharacterSet
            // property.
            return webResponse.ContentType.ToLowerInvariant().Contains("charset=") ? Encoding.GetEncoding(webResponse.CharacterSet) : Encoding.UTF8;
        }

        private void HandleWebException(WebException ex)
        {
            // GetResponse reports 4xx and 5xx replies as ProtocolError and attaches the response,
            // which is where the status code is read.
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                var status = ((HttpWebResponse)ex.Response).StatusCode;
                if (status == HttpStatusCode.Forbidden)
                {
                    throw new HubCappLicenseException(((HttpWebResponse)ex.Response).StatusDescription);
                }
            }
        } 
    }
}

// STAND-IN: the hub gateway that HubCapp.API talks to. The real gateway is a server that
// commands other machines and decides licences; this plain stand-in only answers the version
// check and refuses every connect, as a licence server's stand-in must.
using System;
using System.Net;
using System.Text;

namespace Stubs.HubGateway
{
    /// <summary>
    /// Usage: HubGateway.exe PORT [VERSION]. Listens on 127.0.0.1:PORT until the process ends and
    /// answers the version check with VERSION (1.3.0.0).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", int.Parse(args[0])));
            listener.Start();
            string version = args.Length > 1 ? args[1] : "1.3.0.0";
            Console.WriteLine("Hub gateway stand-in on port {0}", args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
                HttpListenerResponse response = context.Response;
                if (path == "/api/version")
                {
                    byte[] body = Encoding.UTF8.GetBytes("{\"Version\":\"" + version + "\"}");
                    response.ContentType = "application/json; charset=utf-8";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else if (path == "/api/connect")
                {
                    response.StatusCode = 403;
                    response.StatusDescription = "The licence key is not valid for this client.";
                }
                else
                {
                    response.StatusCode = 404;
                }
                response.Close();
            }
        }
    }
}

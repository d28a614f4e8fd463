using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Telrino.Tests
{
    /// <summary>
    /// Starts a stand-in program's Main on a background thread, on a free loopback port.
    /// </summary>
    internal static class StubHost
    {
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Runs main with the port first, then the extra arguments, and waits until the port answers.
        /// </summary>
        public static int Start(Action<string[]> main, params string[] extra)
        {
            int port = FreePort();
            string[] args = new string[extra.Length + 1];
            args[0] = port.ToString();
            extra.CopyTo(args, 1);
            new Thread(() => main(args)) { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return port;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
            throw new TimeoutException("stand-in did not start on port " + port);
        }

        /// <summary>
        /// Runs action, and again, up to 20 times in all, while a file that it opens is held open
        /// elsewhere in this process.
        /// </summary>
        public static void RetryWhileFileShared(Action action)
        {
            for (int tries = 1; ; tries++)
            {
                try
                {
                    action();
                    return;
                }
                catch (IOException) when (tries < 20)
                {
                    Thread.Sleep(50);
                }
            }
        }

        private static readonly Lazy<string> gateway = new Lazy<string>(
            () => "http://127.0.0.1:" + Start(Stubs.HubGateway.Program.Main));

        /// <summary>
        /// The hub gateway stand-in's url, started once for every test.
        /// </summary>
        public static string GatewayUrl
        {
            get { return gateway.Value; }
        }
    }
}

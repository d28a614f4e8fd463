// STAND-IN: the networked postage meter that msoneproxy talks to. The real meter is a device;
// this plain stand-in keeps one meter in memory (Meter.cs), answers the request envelopes that
// msoneproxy sends on the request port, and pushes event envelopes to the clients of the push port.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.MsOneMeter
{
    /// <summary>
    /// Usage: MsOneMeter.exe PORT [PUSHPORT [split|drop]]. Listens on 127.0.0.1:PORT for requests and
    /// on 127.0.0.1:PUSHPORT (default PORT + 1) for event channels, until the process ends. As over a
    /// poor link, split sends each push in two writes, the second from half-way through its last
    /// envelope; drop sends half of each reply and then closes the connection.
    /// </summary>
    public static class Program
    {
        private const string EndTag = "</MS1ApiRequest>";

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            int pushPort = args.Length > 1 ? int.Parse(args[1]) : port + 1;
            TcpListener push = new TcpListener(IPAddress.Loopback, pushPort);
            push.Start();
            string mode = args.Length > 2 ? args[2] : string.Empty;
            Meter meter = new Meter(push, mode == "split");
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Meter stand-in on port {0}, push port {1}", port, pushPort);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(meter, client, mode == "drop")) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Reads UTF-16 text from one connection and answers every complete request envelope in it,
        /// until the client closes the connection.
        /// </summary>
        private static void Serve(Meter meter, TcpClient client, bool drop)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                Decoder decoder = Encoding.Unicode.GetDecoder();
                StringBuilder text = new StringBuilder();
                byte[] buffer = new byte[10000];
                char[] chars = new char[buffer.Length];
                try
                {
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        text.Append(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));
                        int end;
                        while ((end = text.ToString().IndexOf(EndTag, StringComparison.Ordinal)) >= 0)
                        {
                            string request = text.ToString(0, end + EndTag.Length);
                            text.Remove(0, end + EndTag.Length);
                            byte[] reply = Encoding.Unicode.GetBytes(meter.Answer(request));
                            stream.Write(reply, 0, drop ? reply.Length / 4 * 2 : reply.Length);
                            if (drop)
                            {
                                return;
                            }
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}

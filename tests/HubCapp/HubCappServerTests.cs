/*
 * Tests the HubCapp.API library directly. It checks HubCappServer's settings checks, its version
 * read and its refused connect against the gateway at StubHost.GatewayUrl. It also checks how
 * HubCappWebRequest decodes a JSON reply. Received messages are handed to a connector through
 * Deliver, which the agent tests reuse, and they reach the handlers marked with HubCappHandler by
 * method name or alias.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using HubCapp.API;
using Microsoft.CSharp;
using Newtonsoft.Json;
using Xunit;

namespace Telrino.Tests.HubCapp
{
    public class HubCappServerTests
    {
        /// <summary>
        /// A connector defined here for the dispatch test; components test their own connectors.
        /// </summary>
        private class EchoConnector : HubCappConnector
        {
            /// <summary>
            /// Each handler call appends here, so the list's order is the order in which handlers
            /// ran.
            /// </summary>
            public readonly List<object> Received = new List<object>();

            /// <summary>
            /// The base receives the server and the connector's name, "Echo".
            /// </summary>
            public EchoConnector(HubCappServer server) : base(server, "Echo")
            {
            }

            /// <summary>
            /// A private method is still dispatched to. With no Alias, it is reached by its own
            /// name.
            /// </summary>
            [HubCappHandler]
            private void Ping()
            {
                Received.Add("ping");
            }

            /// <summary>
            /// With Alias set, the handler answers to "Rate" and, as the dispatch test shows, still
            /// to TakeRate. Its double is read from the message's payload.
            /// </summary>
            [HubCappHandler(Alias = "Rate")]
            public void TakeRate(double rate)
            {
                Received.Add(rate);
            }
        }

        /// <summary>
        /// Hands a message to the connector as the server's poll loop does.
        /// </summary>
        internal static void Deliver(HubCappConnector connector, string method, object payLoad = null)
        {
            // The payload is serialized on its own and then embedded as a string, so payLoad is
            // JSON text inside the JSON message. For example, 0.563 travels as the string "0.563".
            string payLoadText = payLoad == null ? null : JsonConvert.SerializeObject(payLoad);
            connector.OnDataReceived(JsonConvert.SerializeObject(new { methodName = method, payLoad = payLoadText }));
        }

        [Fact]
        public void GetVersionReadsTheGatewayVersion()
        {
            // The arguments are the server URL, the licence key and the client key; here they only
            // need to be non-blank.
            HubCappServer server = new HubCappServer(StubHost.GatewayUrl, "licence", "machine");
            Assert.Equal(new System.Version(1, 3, 0, 0), server.GetVersion());
        }

        /// <summary>
        /// Each row leaves one argument empty or null, in the constructor's order, and expects the
        /// message that names that property. The empty URL and the null client key both count as
        /// blank.
        /// </summary>
        [Theory]
        [InlineData("", "licence", "machine", "The ServerUrl property cannot be blank or null.")]
        [InlineData("http://127.0.0.1:1", "", "machine", "The LicenseKey property cannot be blank or null.")]
        [InlineData("http://127.0.0.1:1", "licence", null, "The ClientKey property cannot be blank or null.")]
        public void BlankSettingsThrowConfigurationError(string url, string licence, string machine, string message)
        {
            HubCappConfigurationException error = Assert.Throws<HubCappConfigurationException>(
                () => new HubCappServer(url, licence, machine));
            Assert.Equal(message, error.Message);
        }

        /// <summary>
        /// In a process of its own: this test host ignores what a finalizer throws.
        /// </summary>
        [Fact]
        public void ARefusedServerIsFinalizedWithoutError()
        {
            // A fresh file name for each run keeps repeated or parallel runs from clashing on the
            // executable.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "finalize-" + Guid.NewGuid().ToString("N") + ".exe");
            // The executable is written beside HubCapp.API.dll in the test folder, so the child
            // process finds the library next to itself.
            CompilerParameters options = new CompilerParameters(new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HubCapp.API.dll") }, exe) { GenerateExecutable = true };
            // The child builds a server with a blank licence, so the constructor throws and the
            // object is left for the finalizer. Collecting and waiting for pending finalizers runs
            // it before the program ends. An exception escaping a finalizer ends the process, so
            // exit code 0 shows none escaped.
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "class Finalize { static void Main() { try { new HubCapp.API.HubCappServer(\"x\", \"\", \"m\"); } catch (System.Exception) { }"
                + " System.GC.Collect(); System.GC.WaitForPendingFinalizers(); } }");
            // Compile errors are checked first, so a broken build is reported as such rather than
            // as a failed run.
            Assert.Empty(built.Errors);
            try
            {
                using (Process run = Process.Start(new ProcessStartInfo("mono", exe) { UseShellExecute = false }))
                {
                    run.WaitForExit();
                    Assert.Equal(0, run.ExitCode);
                }
            }
            finally
            {
                File.Delete(exe);
            }
        }

        [Fact]
        public void ConnectIsRefusedByTheLicenceCheck()
        {
            // Subscribing before Connect records every state change the attempt raises.
            // Assert.Single then requires exactly one, LicenseError.
            HubCappServer server = new HubCappServer(StubHost.GatewayUrl, "licence", "machine");
            List<ConnectionState> states = new List<ConnectionState>();
            server.OnConnectionStatusChange += states.Add;
            EchoConnector connector = new EchoConnector(server);

            Assert.Throws<HubCappLicenseException>(() => connector.Connect());

            Assert.Equal(ConnectionState.LicenseError, Assert.Single(states));
            Assert.True(server.IsLicenseError());
            Assert.False(connector.IsLicensed());
            Assert.False(connector.IsConnected());
        }

        [Fact]
        public void AJsonReplyThatNamesNoCharsetIsReadAsUtf8()
        {
            string json = "{\"Version\":\"Z\u00fcrich\"}";
            int port = StubHost.FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                // One asynchronous accept serves the single request: it writes the UTF-8 bytes as
                // application/json and closes the response.
                listener.BeginGetContext(result =>
                {
                    HttpListenerResponse response = listener.EndGetContext(result).Response;
                    byte[] body = Encoding.UTF8.GetBytes(json);
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                    response.Close();
                }, null);

                // The returned text must equal the JSON exactly, which checks the decoding.
                Assert.Equal(json, HubCappWebRequest.Create("http://127.0.0.1:" + port + "/api/version").SendRequest<string>());
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void ReceivedMessageRunsTheMarkedHandlerByNameOrAlias()
        {
            EchoConnector connector = new EchoConnector(new HubCappServer(StubHost.GatewayUrl, "licence", "machine"));

            // Ping is reached by name, Rate by alias with 0.563, and TakeRate by method name with
            // 1.5. An unknown name and a null name must pass without throwing or running anything,
            // so Received ends with exactly three entries.
            Deliver(connector, "Ping");
            Deliver(connector, "Rate", 0.563);
            Deliver(connector, "TakeRate", 1.5);
            Deliver(connector, "Unknown");
            Deliver(connector, null);

            Assert.Equal(new object[] { "ping", 0.563, 1.5 }, connector.Received);
        }
    }
}

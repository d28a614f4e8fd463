/*
 * Tests how the settings listener picks its port and answers requests, without starting the agent.
 * Setup reads the port range from Setup.xml beside the program. ConfigListener is built directly
 * on a range: it moves past a port already in use, answers through its ProcessWebRequest handler,
 * and stops through Terminate.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Telrino.Client.ClientAgent;
using Xunit;

namespace Telrino.Tests.ClientAgent
{
    /// <summary>
    /// The settings page's port choice (Setup.xml and the listener) and how the listener answers;
    /// Setup.xml beside the program is the agent tests' too, hence their collection.
    /// </summary>
    [Collection("QubeVu")]
    public class ConfigListenerTests
    {
        /// <summary>
        /// With MaxPortNumber unreadable ("x") and MinPortNumber 8500, Load makes the maximum the
        /// minimum plus ten thousand: 8500 + 10000 = 18500.
        /// </summary>
        [Fact]
        public void SetupMinimumAloneGivesATenThousandPortRange()
        {
            string file = AppDomain.CurrentDomain.BaseDirectory + "Setup.xml";
            File.WriteAllText(file, "<Setup><ConfigListner><MinPortNumber>8500</MinPortNumber><MaxPortNumber>x</MaxPortNumber></ConfigListner></Setup>");
            Setup setup = new Setup();
            // Setup.xml is deleted in finally so that a failed Load does not leave it behind for
            // the agent tests, which write the same path.
            try
            {
                setup.Load();
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Equal(8500, setup.MinPortNumber);
            Assert.Equal(18500, setup.MaxPortNumber);
        }

        [Fact]
        public void ListenerSkipsABusyPortAndSendsBinaryResourcesAsBytes()
        {
            // Port 0 lets the system choose a free port, and keeping it bound makes the bottom of
            // the listener's range busy.
            TcpListener busy = new TcpListener(IPAddress.Loopback, 0);
            busy.Start();
            int port = ((IPEndPoint)busy.LocalEndpoint).Port;
            ConfigListener listener = new ConfigListener(port, port + 20);
            string seen = null;
            // The handler records the directory, the resource and the method as the listener
            // passes them, and returns the four bytes as Base64 text. The listener must send them
            // back as raw bytes with Content-Type image/png.
            listener.ProcessWebRequest += (directory, resource, method, input) =>
            {
                seen = directory + "|" + resource + "|" + method;
                return Convert.ToBase64String(new byte[] { 137, 80, 78, 71 });
            };
            try
            {
                // A LocalUrl on a different port shows the listener moved past the busy one within
                // its 21-port range.
                Assert.NotEqual("http://127.0.0.1:" + port + "/", listener.LocalUrl);
                using (WebClient client = new WebClient())
                {
                    Assert.Equal(new byte[] { 137, 80, 78, 71 }, client.DownloadData(listener.LocalUrl + "common/img/logo.png"));
                    Assert.Equal("image/png", client.ResponseHeaders["Content-Type"]);
                }
                Assert.Equal("/common/img/|logo.png|get", seen);
            }
            finally
            {
                listener.Terminate();
                busy.Stop();
            }
        }

        /// <summary>
        /// The agent's exit does not wait on a listener that cannot close: here another thread holds
        /// its lock.
        /// </summary>
        [Fact]
        public void TerminateReturnsWhenTheListenerCannotClose()
        {
            // Reflection reaches the HttpListener through ConfigListener's private field listener,
            // then that HttpListener's private _internalLock.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            ConfigListener listener = new ConfigListener(StubHost.FreePort(), 0);
            object listenerLock = typeof(HttpListener).GetField("_internalLock", flags)
                .GetValue(typeof(ConfigListener).GetField("listener", flags).GetValue(listener));
            ManualResetEventSlim held = new ManualResetEventSlim();
            ManualResetEventSlim release = new ManualResetEventSlim();
            // A second thread takes that lock and keeps it until release is set. held.Wait ensures
            // the lock is taken before Terminate runs.
            new Thread(() =>
            {
                lock (listenerLock)
                {
                    held.Set();
                    release.Wait();
                }
            }).Start();
            held.Wait();
            try
            {
                // Terminate runs on a pool thread so the test can bound it at 30 s instead of
                // hanging with it.
                Assert.True(Task.Run(() => listener.Terminate()).Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                // Setting release in finally frees the holder thread whatever the assertion gave.
                release.Set();
            }
        }
    }
}

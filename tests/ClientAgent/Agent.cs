using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;
using AppContext = Telrino.Client.ClientAgent.AppContext;

namespace Telrino.Tests.ClientAgent
{
    /// <summary>
    /// The agent as Program.Main runs it: its AppContext on an STA thread's message loop, with the
    /// settings page on a free port (Setup.xml beside the program); left through the tray menu's Exit.
    /// </summary>
    internal sealed class Agent : IDisposable
    {
        /// <summary>
        /// Every agent runs on this one thread: Mono's WinForms ends only the message loop of the
        /// thread that first used it.
        /// </summary>
        private static readonly BlockingCollection<Action> runs = new BlockingCollection<Action>();
        private static readonly Lazy<Control> ui = new Lazy<Control>(StartUiThread);

        private readonly ManualResetEventSlim ended = new ManualResetEventSlim();
        private readonly Control invoker = ui.Value;
        private AppContext context;

        /// <summary>
        /// Starts the agent with the given Setup.xml text, by default one naming a free port; a
        /// message box that the start shows is closed as the user would close it.
        /// </summary>
        public Agent(string setupText = null)
        {
            int port = StubHost.FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            string setup = AppDomain.CurrentDomain.BaseDirectory + "Setup.xml";
            File.WriteAllText(setup, setupText ?? string.Format("<Setup><ConfigListner><MinPortNumber>{0}</MinPortNumber><MaxPortNumber>{0}</MaxPortNumber></ConfigListner></Setup>", port));
            ManualResetEventSlim started = new ManualResetEventSlim();
            runs.Add(() =>
            {
                context = new AppContext();
                started.Set();
                Application.Run(context);
                ended.Set();
            });
            int waited = 0;
            while (!started.Wait(TimeSpan.FromSeconds(1)) && ++waited < 60)
            {
                CloseMessageBoxes();
            }
            bool up = started.IsSet;
            File.Delete(setup);
            Assert.True(up, "the agent did not start");
        }

        /// <summary>
        /// Closes the open forms (a message box is one) from the agent's thread.
        /// </summary>
        private void CloseMessageBoxes()
        {
            invoker.BeginInvoke((Action)(() =>
            {
                foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    form.Close();
                }
            }));
        }

        private static Control StartUiThread()
        {
            Control control = null;
            ManualResetEventSlim made = new ManualResetEventSlim();
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                made.Set();
                foreach (Action run in runs.GetConsumingEnumerable())
                {
                    run();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            made.Wait();
            return control;
        }

        public string Url { get; private set; }

        /// <summary>
        /// True while the agent's message loop runs.
        /// </summary>
        public bool Running
        {
            get { return !ended.IsSet; }
        }

        /// <summary>
        /// A private member of the agent: "ProcessIcon.notifyIcon" walks one member per name.
        /// </summary>
        public object Member(string path)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            object owner = context;
            foreach (string name in path.Split('.'))
            {
                PropertyInfo property = owner.GetType().GetProperty(name, flags);
                owner = property != null ? property.GetValue(owner) : owner.GetType().GetField(name, flags).GetValue(owner);
            }
            return owner;
        }

        /// <summary>
        /// Runs the action on the agent's thread.
        /// </summary>
        public void Invoke(Action action)
        {
            invoker.Invoke(action);
        }

        public NotifyIcon TrayIcon
        {
            get { return (NotifyIcon)Member("ProcessIcon.notifyIcon"); }
        }

        public string Request(string path, string method = "GET", object body = null)
        {
            using (WebClient client = new WebClient())
            {
                return method == "GET"
                    ? client.DownloadString(Url + path)
                    : client.UploadString(Url + path, method, JsonConvert.SerializeObject(body));
            }
        }

        /// <summary>
        /// The status of a request that fails with one.
        /// </summary>
        public HttpStatusCode FailedStatus(string path)
        {
            WebException error = Assert.Throws<WebException>(() => Request(path));
            return ((HttpWebResponse)error.Response).StatusCode;
        }

        /// <summary>
        /// Clicks the tray menu's Exit on the agent's thread and waits for its message loop to end.
        /// </summary>
        public void Exit()
        {
            Invoke(() =>
            {
                foreach (ToolStripItem item in TrayIcon.ContextMenuStrip.Items)
                {
                    if (item.Text == "Exit")
                    {
                        item.PerformClick();
                    }
                }
            });
            Assert.True(ended.Wait(TimeSpan.FromSeconds(30)), "the agent did not end");
        }

        public void Dispose()
        {
            if (Running)
            {
                Exit();
            }
        }
    }
}

/*
 * Drives the agent program end to end. Each test builds an Agent, which runs the program's
 * AppContext on a shared UI thread with its settings page on a free port. The test then talks to
 * it over HTTP, reads its private members by reflection and leaves through the tray menu's Exit.
 * xUnit creates a new instance for each test and disposes it afterwards, so the saved settings
 * files are deleted both before and after every test, and no test sees another's saved settings.
 * Most tests use the gateway at StubHost.GatewayUrl; one starts a gateway process of its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using HubCapp.API;
using Newtonsoft.Json.Linq;
using Telrino.Tests.HubCapp;
using Xunit;

namespace Telrino.Tests.ClientAgent
{
    /// <summary>
    /// The agent program started as Program.Main starts it, through its settings page and tray menu.
    /// It creates the station monitor, whose settings are static, hence the collection.
    /// </summary>
    [Collection("QubeVu")]
    public class AgentTests : IDisposable
    {
        /// <summary>
        /// Index 0 is the per-user settings file, which the tests write and check. Index 1 is the
        /// machine-wide file, which only the licence test checks.
        /// </summary>
        private static readonly string[] SettingsFiles =
        {
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\HubCapp Peripheral Agent\\HubCapp Peripheral Agent Setup.xml",
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\HubCapp Peripheral Agent\\HubCapp Peripheral Agent Setup.xml"
        };

        /// <summary>
        /// The tabs always listed: the scale's and the printer's three.
        /// </summary>
        private static readonly string[] DefaultTabs = { "Scale", "Printer", "Documents", "Labels" };

        /// <summary>
        /// Calling Dispose here clears any settings file an earlier run left behind, before this
        /// test starts its agent.
        /// </summary>
        public AgentTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            foreach (string file in SettingsFiles)
            {
                // File.Delete does not throw when the file itself is absent, so this can run
                // before every test whether or not a save happened.
                File.Delete(file);
            }
        }

        /// <summary>
        /// The served page must have no "@@" left in it. The exact markup is pinned: Scale is the
        /// active tab and Printer is shown. PostalMeter and WebCam are listed but hidden with
        /// display:none. Each component's script is linked even when its tab is hidden.
        /// </summary>
        [Fact]
        public void PageHoldsEveryComponentTabShowingScaleAndPrinter()
        {
            using (Agent agent = new Agent())
            {
                Assert.True(agent.TrayIcon.Visible);

                string page = agent.Request("config.html");

                Assert.DoesNotContain("@@", page);
                Assert.Contains("<li data-pagename='Scale' class='active' style=''>Scale</li>", page);
                Assert.Contains("<li data-pagename='Printer'  style=''>Printers</li>", page);
                Assert.Contains("<li data-pagename='PostalMeter'  style='display:none'>Postal Meter</li>", page);
                Assert.Contains("<li data-pagename='WebCam'  style='display:none'>WebCam</li>", page);
                Assert.Contains("<div id='Scale' class='inner-content-wrap '><form id=\"scaleForm\"", page);
                Assert.Contains("<div id='PostalMeter' class='inner-content-wrap content-hidden'>", page);
                foreach (string script in new[] { "scale/scaleconfig.js", "printer/printerconfig.js", "postalmeter/postalmeterconfig.js", "webcam/config.js" })
                {
                    Assert.Contains("<script type='text/javascript' src='" + script + "'></script>", page);
                }
            }
        }

        /// <summary>
        /// The settings file is written before the agent starts so the agent reads it at start. The
        /// test expects the saved values back, HubCappMachine as an empty string, MachineName taken
        /// from Environment.MachineName, and Connected false.
        /// </summary>
        [Fact]
        public void SettingsGetReturnsTheSavedValuesAndTheMachineName()
        {
            // the machine is left blank, so the agent does not connect at start
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFiles[0]));
            // The file holds the server, the licence and UserConfig, with no HubCappMachine
            // element.
            File.WriteAllText(SettingsFiles[0], "<Configuration><HubCappServer>" + StubHost.GatewayUrl + "</HubCappServer>"
                                                + "<HubCappLicense>licence</HubCappLicense><UserConfig>True</UserConfig></Configuration>");
            using (Agent agent = new Agent())
            {
                JObject settings = JObject.Parse(agent.Request("hubcap/settings"));

                Assert.Equal(StubHost.GatewayUrl, (string)settings["HubCappServer"]);
                Assert.Equal("licence", (string)settings["HubCappLicense"]);
                Assert.Equal("", (string)settings["HubCappMachine"]);
                Assert.True((bool)settings["UserConfig"]);
                Assert.Equal(Environment.MachineName, (string)settings["MachineName"]);
                Assert.False((bool)settings["Connected"]);
            }
        }

        /// <summary>
        /// An empty licence is refused with the same message that HubCappServer's constructor gives
        /// for a blank LicenseKey (see BlankSettingsThrowConfigurationError). The default tabs are
        /// still listed, and nothing is written to the per-user file.
        /// </summary>
        [Fact]
        public void SettingsPutWithABlankFieldReturnsTheConfigurationError()
        {
            using (Agent agent = new Agent())
            {
                JObject status = JObject.Parse(agent.Request("hubcap/settings", "PUT",
                    new { HubCappServer = StubHost.GatewayUrl, HubCappLicense = "", HubCappMachine = "machine", UserConfig = true }));

                Assert.Equal("The LicenseKey property cannot be blank or null.", (string)status["errorMessage"]);
                Assert.Equal(DefaultTabs, status["enabledTabs"].ToObject<string[]>());
                Assert.False(File.Exists(SettingsFiles[0]));
            }
        }

        /// <summary>
        /// After the refused connect, the reply carries the licence error and the HubCappServer
        /// read from the agent reports IsLicenseError. The tray icon is a different Icon object,
        /// and neither settings file exists.
        /// </summary>
        [Fact]
        public void SettingsPutAtTheGatewayIsRefusedByTheLicenceCheck()
        {
            using (Agent agent = new Agent())
            {
                // The icon is captured before the PUT so that Assert.NotSame, which compares
                // references, can show the PUT replaced it.
                Icon startIcon = agent.TrayIcon.Icon;

                JObject status = JObject.Parse(agent.Request("hubcap/settings", "PUT",
                    new { HubCappServer = StubHost.GatewayUrl, HubCappLicense = "licence", HubCappMachine = "machine", UserConfig = true }));

                // the version check passed, the connect was refused
                Assert.Equal("true", agent.Request("hubcap/validserver"));
                Assert.Equal("The licence key is not valid for this client.", (string)status["errorMessage"]);
                Assert.Equal(DefaultTabs, status["enabledTabs"].ToObject<string[]>());
                Assert.True(((HubCappServer)agent.Member("HubCappServer")).IsLicenseError());
                Assert.NotSame(startIcon, agent.TrayIcon.Icon);
                Assert.False(File.Exists(SettingsFiles[0]));
                Assert.False(File.Exists(SettingsFiles[1]));
            }
        }

        /// <summary>
        /// Saving the same rejected gateway twice must give the unsupported-version error both
        /// times, with validserver answering false after each save. A repeated save of a server
        /// already refused must not pass.
        /// </summary>
        [Fact]
        public void AnUnsupportedGatewaySavedTwiceStaysRejected()
        {
            // The gateway process is started with the argument 1.2.0.0. StubHost.Start returns its
            // port, which is appended to the loopback address.
            string gateway = "http://127.0.0.1:" + StubHost.Start(Stubs.HubGateway.Program.Main, "1.2.0.0");
            using (Agent agent = new Agent())
            {
                for (int i = 0; i < 2; i++)
                {
                    JObject status = JObject.Parse(agent.Request("hubcap/settings", "PUT",
                        new { HubCappServer = gateway, HubCappLicense = "licence", HubCappMachine = "machine", UserConfig = true }));

                    Assert.Equal("The current HubCapp server version is not supported. Please contact an administrator.", (string)status["errorMessage"]);
                    Assert.Equal("false", agent.Request("hubcap/validserver"));
                }
            }
        }

        /// <summary>
        /// A message that the poll loop hands on while the agent's thread is busy waits for it.
        /// </summary>
        [Fact]
        public void HubMessagesRunOnTheAgentsThread()
        {
            using (Agent agent = new Agent())
            {
                // The PUT's reply is not read; it only configures the agent with the gateway
                // settings before the connector is taken.
                agent.Request("hubcap/settings", "PUT",
                    new { HubCappServer = StubHost.GatewayUrl, HubCappLicense = "licence", HubCappMachine = "machine", UserConfig = true });
                // AgentConnector is a private member of AppContext, reached by reflection through
                // Agent.Member.
                HubCappConnector connector = (HubCappConnector)agent.Member("AgentConnector");
                Task delivered = null;
                // early starts true so that the assertion fails if the invoked action never ran.
                bool early = true;

                // While this action runs, the agent's thread is blocked in delivered.Wait(1000).
                // early ends false only if the delivery cannot complete while that thread is busy.
                // Once Invoke returns, the thread is free and the delivery must finish within 10
                // seconds.
                agent.Invoke(() =>
                {
                    delivered = Task.Run(() => HubCappServerTests.Deliver(connector, "GetVersion"));
                    early = delivered.Wait(1000);
                });

                Assert.False(early);
                Assert.True(delivered.Wait(10000));
            }
        }

        /// <summary>
        /// The Postal Meter tab's script, run by node on a bare page that fetches from the agent.
        /// </summary>
        [Fact]
        public void PostalMeterTabShowsARefusedImport()
        {
            using (Agent agent = new Agent())
            {
                // The script builds a minimal page for node. getElementById returns one plain
                // object per id, created on first use, so the tab script's handlers and outputs
                // land on those objects. fetch is wrapped to put the agent's URL in front of each
                // request URL. After the served postalmeterconfig.js, the script calls pm-import's
                // onchange with one file whose text resolves to 'not xml'. It polls every 50 ms
                // until pm-result has a textContent, logs it once, and keeps node alive with a 60
                // s timer.
                string script = "var fields = {}; function field(id) { return fields[id] || (fields[id] = {}); }"
                    + "global.document = { readyState: 'complete', getElementById: field };"
                    + "var agentFetch = fetch; global.fetch = function (url, options) { return agentFetch('" + agent.Url + "' + url, options); };"
                    + agent.Request("postalmeter/postalmeterconfig.js")
                    + "field('pm-import').onchange.call({ files: [{ text: function () { return Promise.resolve('not xml'); } }] });"
                    + "var shown = setInterval(function () { if ('textContent' in field('pm-result')) { console.log(field('pm-result').textContent); clearInterval(shown); } }, 50);"
                    + "setTimeout(function () { }, 60000);";
                // No script file is given, so node reads the program from standard input; closing
                // stdin after writing lets node run it.
                ProcessStartInfo start = new ProcessStartInfo("node") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
                using (Process node = Process.Start(start))
                {
                    node.StandardInput.Write(script);
                    node.StandardInput.Close();
                    // Only the first output line is read: the value the poll logged. The wait is
                    // bounded at 20 s, and node is killed either way because the 60 s timer would
                    // keep it running.
                    Task<string> shown = node.StandardOutput.ReadLineAsync();
                    bool answered = shown.Wait(TimeSpan.FromSeconds(20));
                    node.Kill();

                    Assert.True(answered, "the tab showed nothing");
                    Assert.Equal("Import failed.", shown.Result);
                }
            }
        }

        /// <summary>
        /// The first path segment picks the component. scale/settings reaches the scale's settings,
        /// whose Interfaces include InternalTest. An unknown segment such as nothing gives status
        /// 500.
        /// </summary>
        [Fact]
        public void RequestsGoToTheComponentNamedByTheFirstSegment()
        {
            using (Agent agent = new Agent())
            {
                JObject scale = JObject.Parse(agent.Request("scale/settings"));
                Assert.Contains("InternalTest", scale["Interfaces"].ToObject<List<string>>());

                Assert.Equal(HttpStatusCode.InternalServerError, agent.FailedStatus("nothing/settings"));
            }
        }

        /// <summary>
        /// "&lt;Setup&gt;" alone is not well-formed XML, yet the agent must still start and show
        /// its icon; Agent's constructor closes any message box the start shows. There is no using
        /// block because Exit is called directly and Running is then checked.
        /// </summary>
        [Fact]
        public void ABrokenSetupFileStillShowsTheTrayIconWhoseExitEndsTheProgram()
        {
            Agent agent = new Agent("<Setup>");

            Assert.True(agent.TrayIcon.Visible);
            agent.Exit();
            Assert.False(agent.Running);
        }

        /// <summary>
        /// After Exit the loop has ended and the icon is hidden. A request now fails at connect
        /// rather than with an HTTP status, so the listener is closed.
        /// </summary>
        [Fact]
        public void ExitFromTheTrayMenuEndsTheProgram()
        {
            Agent agent = new Agent();

            agent.Exit();

            Assert.False(agent.Running);
            Assert.False(agent.TrayIcon.Visible);
            WebException error = Assert.Throws<WebException>(() => agent.Request("config.html"));
            Assert.Equal(WebExceptionStatus.ConnectFailure, error.Status);
        }
    }
}

/*
 * Drives the postal meter component end to end through its connector and its web settings handler,
 * with a demonstration meter, a networked meter fed by an imported device list, and a DM series
 * meter. Each test saves settings through the handler, has the connector deliver hub commands, and
 * then checks the meter registers or the text of the shared log. The log is the main evidence:
 * helpers read it through the handler's "log" resource and count exact phrases in it. The
 * constructor and Dispose both clear the loaded meter and the three files, so tests depend only on
 * what they create.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using HubCappServer = HubCapp.API.HubCappServer;
using Telrino.Client.PostalMeter;
using Telrino.Client.PostalMeter.Configuration;
using Telrino.Tests.HubCapp;
using Xunit;

namespace Telrino.Tests.PostalMeter
{
    /// <summary>
    /// The postal meter component: its connector reached from behind the hub's licence check, and
    /// its settings handler. The meter instance, the settings file and the log are shared, so every
    /// test starts from none of them.
    /// </summary>
    public class PostalMeterTests : IDisposable
    {
        /// <summary>
        /// The setup file sits beside the log file, so deleting both clears the saved settings and
        /// the log at once.
        /// </summary>
        private static readonly string SetupFile = Path.GetDirectoryName(Logger.LogFileName) + @"\Postal Meter Setup.xml";

        /// <summary>
        /// Two devices in file order, with B200 marked as the default; the attributes use single
        /// quotes, while the saved copy checked later has double quotes, so the import is written
        /// back as re-serialised XML rather than as the raw body.
        /// </summary>
        private const string Devices = "<configuration><devices><device machineId='A100' /><device machineId='B200' defaultDevice='true' /></devices></configuration>";

        private readonly AgentComponent component = new AgentComponent();

        private readonly WebConfigHandler handler;

        public PostalMeterTests()
        {
            // xUnit creates a new instance for every test, so this clears anything an earlier or
            // failed run left behind before the handler is built.
            Dispose();
            handler = (WebConfigHandler)component.GetWebConfigHandler();
        }

        public void Dispose()
        {
            MeterBase.UnloadMeter();
            File.Delete(SetupFile);
            File.Delete(Logger.LogFileName);
            // The device list is removed too, so the networked-meter tests only see meters they
            // imported themselves.
            File.Delete(MeterBase.PostalMeterConfigXmlPath);
        }

        #region Helpers

        private string Request(string resource, string method = "get", string body = "")
        {
            // The body is always wrapped in a stream, even when it is empty, so a "get" request
            // still passes a readable, empty stream.
            return handler.ProcessWebRequest("", resource, method, new MemoryStream(Encoding.UTF8.GetBytes(body)));
        }

        private static string Settings(MeterType type, string port = "", string name = "Front desk", MeterConnectionType connection = MeterConnectionType.USB, int timeout = 2)
        {
            // Doubled braces are literal JSON braces in string.Format. The enums are sent as their
            // numbers, and the description and log flag are always "Mail room" and true.
            return string.Format("{{\"CurrentType\":{0},\"CurrentConnectionType\":{1},\"CurrentComPort\":\"{2}\",\"CurrentName\":\"{3}\",\"CurrentDescription\":\"Mail room\",\"CurrentBatchModeTimeout\":{4},\"CurrentLogStatus\":true}}",
                                 (int)type, (int)connection, port, name, timeout);
        }

        /// <summary>
        /// Saves the settings, then connects a new connector to the meter they name.
        /// </summary>
        private PostalMeterConnector Connect(MeterType type, string port = "", int timeout = 2)
        {
            // A successful save returns null; a refused save returns a message instead, as the
            // name check shows.
            Assert.Null(Request("settings", "put", Settings(type, port, timeout: timeout)));
            PostalMeterConnector connector = (PostalMeterConnector)component.GetConnector(new HubCappServer(StubHost.GatewayUrl, "licence", "machine"));
            HubCappServerTests.Deliver(connector, "MeterConnect");
            return connector;
        }

        private string Log()
        {
            string log = null;
            // The log can still be open while the meter writes to it, so the read is retried until
            // the file is no longer held.
            StubHost.RetryWhileFileShared(() => log = Request("log"));
            return log;
        }

        private int Count(string text)
        {
            // The phrase is escaped so that its parentheses, dots and quotes match literally and
            // do not act as pattern syntax.
            return Regex.Matches(Log(), Regex.Escape(text)).Count;
        }

        private static MeterRegister Registers(MeterType type, string port = "")
        {
            // Reads the registers from the meter instance for this type and port.
            return MeterBase.GetInstance(type, port, false).GetMeterRegisters();
        }

        #endregion

        #region Demonstration meter

        [Fact]
        public void DemoMeterTripsAndMovesItsRegisters()
        {
            PostalMeterConnector connector = Connect(MeterType.InternalTest);
            Assert.True(MeterBase.IsConnected);

            HubCappServerTests.Deliver(connector, "TripMeter", 0.563);
            HubCappServerTests.Deliver(connector, "GetMeterRegisters");

            MeterRegister registers = Registers(MeterType.InternalTest);
            // Both registers stood at 1000: the trip adds 0.563 to the ascending register
            // (1000.563) and takes it from the descending one (999.437).
            Assert.Equal(1000.563, registers.Ascending);
            Assert.Equal(999.437, registers.Descending);
            Assert.Equal(1, registers.PieceCount);
            Assert.Contains("Calling TripMeter(0.563)", Log());
        }

        [Fact]
        public void DemoMeterLocksUnlocksAndDisconnects()
        {
            PostalMeterConnector connector = Connect(MeterType.InternalTest);

            HubCappServerTests.Deliver(connector, "LockMeter");
            HubCappServerTests.Deliver(connector, "UnlockMeter");
            HubCappServerTests.Deliver(connector, "MeterDisconnect", false);

            Assert.False(MeterBase.IsConnected);
            string log = Log();
            // The log shows the lock as DisableMeter and the unlock as EnableMeter, and this check
            // requires them in that order.
            Assert.True(log.IndexOf("Calling DisableMeter()") < log.IndexOf("Calling EnableMeter()"));
            Assert.Contains("Calling Dispose()", log);
            // No batch was opened, so disconnecting must not close one.
            Assert.DoesNotContain("Calling CloseBatch", log);
        }

        /// <summary>
        /// The demonstration batch gains a piece on each one-second poll up to five; with a
        /// two-second time-out the polling stops two polls after the last new piece.
        /// </summary>
        [Fact]
        public void DemoBatchUpdatesEachSecondThenTimesOut()
        {
            PostalMeterConnector connector = Connect(MeterType.InternalTest);

            HubCappServerTests.Deliver(connector, "OpenBatch", 0.563);
            // Waits up to 100 × 100 ms for the fifth piece; 5 × 0.563 = 2.815.
            for (int i = 0; i < 100 && Count("BatchStatus returned ('5', '2.815')") == 0; i++)
            {
                Thread.Sleep(100);
            }
            // Two pieces are 1.126, and each count appears exactly once because each poll reports
            // a new total.
            Assert.Equal(1, Count("BatchStatus returned ('2', '1.126')"));
            Thread.Sleep(3500);
            // Seven polls: five that each add a piece, plus two with no change before the
            // two-second time-out ends polling.
            Assert.Equal(7, Count("Calling BatchStatus"));

            HubCappServerTests.Deliver(connector, "CloseBatch");
            Assert.Contains("Calling CloseBatch", Log());
        }

        [Fact]
        public void ShutdownClosesTheBatchAndTheMeter()
        {
            PostalMeterConnector connector = Connect(MeterType.InternalTest);
            HubCappServerTests.Deliver(connector, "OpenBatch", 0.563);

            component.OnApplicationTerminating();

            Assert.False(MeterBase.IsConnected);
            int polls = Count("Calling BatchStatus");
            Thread.Sleep(1500);
            // If the count does not change over 1.5 s, more than one one-second poll interval,
            // then shutdown stopped the batch polling as well as closing it.
            Assert.Equal(polls, Count("Calling BatchStatus"));
            Assert.Contains("Calling CloseBatch", Log());
        }

        [Fact]
        public void BatchAfterADisconnectConnectsAgain()
        {
            PostalMeterConnector connector = Connect(MeterType.InternalTest);
            HubCappServerTests.Deliver(connector, "MeterDisconnect", false);

            HubCappServerTests.Deliver(connector, "OpenBatch", 0.563);

            Assert.True(MeterBase.IsConnected);
            // Initialize runs once for the first connect and once more when OpenBatch finds the
            // meter disconnected.
            Assert.Equal(2, Count("Calling Initialize"));
            HubCappServerTests.Deliver(connector, "MeterDisconnect", true);
        }

        [Fact]
        public void CallersAtOnceShareOneDriver()
        {
            for (int round = 0; round < 20; round++)
            {
                // The meter is unloaded every round, so each of the 20 rounds races on creating
                // the instance afresh.
                MeterBase.UnloadMeter();
                Barrier start = new Barrier(4);
                MeterBase[] drivers = new MeterBase[4];
                Thread[] threads = Enumerable.Range(0, 4).Select(i => new Thread(() =>
                {
                    // The barrier releases all four threads together so their GetInstance calls
                    // overlap.
                    start.SignalAndWait();
                    drivers[i] = MeterBase.GetInstance(MeterType.ConnectPlus, "A100", false);
                })).ToArray();
                Array.ForEach(threads, t => t.Start());
                Array.ForEach(threads, t => t.Join());

                Assert.All(drivers, driver => Assert.Same(drivers[0], driver));
            }
        }

        #endregion

        #region Networked meter

        [Fact]
        public void NetworkedMeterTripsOnlyWhenUnlockedInTapesOfAtMost9999()
        {
            Assert.Equal("Postal Meter config file successfully imported", Request("import", "put", Devices));
            PostalMeterConnector connector = Connect(MeterType.ConnectPlus, "A100");
            double before = Registers(MeterType.ConnectPlus, "A100").Ascending;

            HubCappServerTests.Deliver(connector, "LockMeter");
            HubCappServerTests.Deliver(connector, "TripMeter", 0.563);
            // While the meter is locked, the trip is refused and the register stays where it was.
            Assert.Equal(before, Registers(MeterType.ConnectPlus, "A100").Ascending);
            Assert.Contains("The meter is locked.", Log());

            HubCappServerTests.Deliver(connector, "UnlockMeter");
            HubCappServerTests.Deliver(connector, "TripMeter", 0.563);
            MeterRegister after = Registers(MeterType.ConnectPlus, "A100");
            Assert.Equal(before + 0.563, after.Ascending, 3);
            // The control sum always equals ascending plus descending.
            Assert.Equal(after.ControlSum, after.Ascending + after.Descending, 3);

            HubCappServerTests.Deliver(connector, "TripMeter", 250.0);
            MeterRegister large = Registers(MeterType.ConnectPlus, "A100");
            Assert.Equal(after.Ascending + 250, large.Ascending, 3);
            // 250 is split into two 99.99 tapes plus one tape for the remaining 50.02, which makes
            // three pieces.
            Assert.Equal(after.PieceCount + 3, large.PieceCount);
            Assert.Equal(2, Count("PrintTape(JobTypes.useCurrent, 99.99, 1)"));
        }

        /// <summary>
        /// The time-out counts from the last new piece: with three seconds, a trip made as the
        /// batch opens is seen on the next poll, and polling ends three polls later.
        /// </summary>
        [Fact]
        public void NetworkedBatchCountsTripsThenTimesOutAndCloses()
        {
            Request("import", "put", Devices);
            PostalMeterConnector connector = Connect(MeterType.ConnectPlus, "B200", 3);

            HubCappServerTests.Deliver(connector, "OpenBatch", 0.563);
            HubCappServerTests.Deliver(connector, "TripMeter", 0.563);
            // Waits up to 5 s for the poll that reports the trip: one piece at 0.563.
            for (int i = 0; i < 50 && Count("BatchStatus returned ('1', '0.563')") == 0; i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(3500);
            Assert.Equal(5, Count("Calling BatchStatus"));

            HubCappServerTests.Deliver(connector, "CloseBatch");
            HubCappServerTests.Deliver(connector, "MeterDisconnect", true);
            Assert.Contains("CloseBatch completed", Log());
            Assert.False(MeterBase.IsConnected);
        }

        [Fact]
        public void NetworkedMeterSettingsListAndTestTheImportedMeters()
        {
            // Before any import there is no device list, so the test is refused and the meter list
            // is empty.
            Assert.StartsWith("Unable to Connect: Please check the Meter is connected. The meter configuration file was not found",
                              Request("testconnection", "put", Settings(MeterType.ConnectPlus, "A100")));
            Assert.Equal("", Request("getconnectplusmeters", "put", Settings(MeterType.ConnectPlus)));

            Request("import", "put", Devices);
            Assert.Equal("A100,B200", Request("getconnectplusmeters", "put", Settings(MeterType.ConnectPlus)));
            // "unlisted" is not in the imported list, yet the report is for B200, which is the
            // device marked as default.
            string report = Request("testconnection", "put", Settings(MeterType.ConnectPlus, "unlisted"));
            Assert.Contains("State: Normal", report);
            Assert.Contains("Serial #: B200", report);
            Assert.EndsWith("Done." + Environment.NewLine, report);
            // A connection test leaves the meter disconnected afterwards.
            Assert.False(MeterBase.IsConnected);
        }

        #endregion

        #region DM series meter

        [Fact]
        public void DMMeterJobsEndInTheDriversLicenceRefusal()
        {
            Assert.Equal("Unable to Connect: Please check the Meter is connected. The meter interface failed to initialize.",
                         Request("testconnection", "put", Settings(MeterType.DMSeries)));
            Assert.Equal("Unable to Connect: Please check the Meter is connected. You have not entered a Serial Port Number.\r\n\r\nUnable to test invalid configuration",
                         Request("testconnection", "put", Settings(MeterType.DMSeries, connection: MeterConnectionType.Serial)));

            Connect(MeterType.DMSeries);
            string log = Log();
            Assert.Contains("Telrino.Client.PostalMeter.MeterException: The meter interface failed to initialize.", log);
            // Initialisation fails before any USB open is attempted.
            Assert.DoesNotContain("Calling OpenUSB", log);
            MeterException refusal = Assert.Throws<MeterException>(() => MeterBase.GetInstance(MeterType.DMSeries, "", false).InitializeMeter());
            // The refusal is marked as not retryable, so asking again would meet the same error.
            Assert.False(refusal.Retryable);
        }

        #endregion

        #region Settings handler

        [Fact]
        public void SettingsAreSavedAndReadBackButNeedAName()
        {
            // The defaults before anything is saved: the name "Postal Meter", no description, and
            // a 60 s batch time-out.
            Assert.Contains("\"CurrentName\":\"Postal Meter\",\"CurrentDescription\":null,\"CurrentBatchModeTimeout\":60", Request("settings"));
            Assert.Equal("Postal Meter name required", Request("settings", "put", Settings(MeterType.ConnectPlus, name: "")));
            // A settings request without a name is refused and nothing is written.
            Assert.False(File.Exists(SetupFile));

            Assert.Null(Request("settings", "put", Settings(MeterType.ConnectPlus, "COM3", connection: MeterConnectionType.Serial)));
            // The settings read back with ConnectPlus as 3 and Serial as 2, which are the enum
            // numbers Settings sent.
            Assert.Equal("{\"CurrentType\":3,\"CurrentConnectionType\":2,\"CurrentComPort\":\"COM3\",\"CurrentName\":\"Front desk\",\"CurrentDescription\":\"Mail room\",\"CurrentBatchModeTimeout\":2,\"CurrentLogStatus\":true}",
                         Request("settings"));
        }

        [Fact]
        public void ImportSavesTheDeviceListAndRefusesBadXml()
        {
            // An empty body returns null and, as the check below shows, saves no file.
            Assert.Null(Request("import", "put", ""));
            Assert.ThrowsAny<System.Xml.XmlException>(() => Request("import", "put", "<configuration>"));
            Assert.False(File.Exists(MeterBase.PostalMeterConfigXmlPath));

            Request("import", "put", Devices);
            Assert.Contains("machineId=\"B200\"", File.ReadAllText(MeterBase.PostalMeterConfigXmlPath));
        }

        [Fact]
        public void PageSerialPortsAndLogAreServed()
        {
            // An unknown resource throws instead of returning a message.
            Assert.ThrowsAny<Exception>(() => Request("unknown"));

            Assert.Equal(string.Join(",", SerialPort.GetPortNames()), Request("getserialports"));

            // The log is empty because Dispose deleted it; a connection test to the demo meter is
            // enough to write to it.
            Assert.Equal("", Request("log"));
            Request("testconnection", "put", Settings(MeterType.InternalTest));
            Assert.Contains("Calling Initialize(\"Demo Meter\")", Request("log"));
        }

        #endregion
    }
}

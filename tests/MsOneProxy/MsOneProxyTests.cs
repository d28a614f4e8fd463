/*
 * Runs the msoneproxy library against meter processes started through StubHost. One meter is set
 * up with the configuration built lazily below, and most tests open its default device meter1.
 * They call the manager classes (FundsManager, JobManager, Scheduler, PPM) on it and close it in
 * finally, since the connector and the meter's state are shared by every test. Other tests start a
 * meter of their own in a named mode and open meter2 on it by host and port. The event tests use
 * ProxyAsyncService on a meter's push port.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using msoneproxy;
using Xunit;

namespace Telrino.Tests.MsOneProxy
{
    /// <summary>
    /// Runs the library against the meter stand-in. ProxyConnector loads its configuration once per
    /// process, so every test here shares the one written below, and the meter's state.
    /// </summary>
    public class MsOneProxyTests
    {
        private const string Meter = "meter1";

        /// <summary>
        /// string.Format fills {0} with the meter's request port and {1} with its push port. Both
        /// devices point at the same meter: meter2 is listed first, and meter1 is marked as the
        /// default.
        /// </summary>
        private const string Config =
            "<configuration><devices>" +
            "<device machineIndex=\"1\" machineId=\"meter2\" password=\"two\" hostEntry=\"127.0.0.1\" ipAddress=\"127.0.0.1\" port=\"{0}\" timeout=\"5000\" asyncport=\"{1}\" isIPV6=\"false\" defaultDevice=\"false\" />" +
            "<device machineIndex=\"2\" machineId=\"meter1\" password=\"one\" hostEntry=\"127.0.0.1\" ipAddress=\"127.0.0.1\" port=\"{0}\" timeout=\"5000\" asyncport=\"{1}\" isIPV6=\"false\" defaultDevice=\"true\" />" +
            "</devices></configuration>";

        /// <summary>
        /// Runs on the first use of Connector, and Lazy's default mode builds it once even under
        /// concurrent first use. It starts one meter with a free push port and writes the
        /// configuration into a fresh temp folder. It points ProxyConnector.ConfigPath there and
        /// takes Instance. The folder is deleted right after, so the configuration must already be
        /// read by the time Instance returns.
        /// </summary>
        private static readonly Lazy<ProxyConnector> connector = new Lazy<ProxyConnector>(() =>
        {
            int pushPort = StubHost.FreePort();
            // StubHost.Start returns the port the meter listens on; the push port is passed as the
            // meter's argument.
            int port = StubHost.Start(Stubs.MsOneMeter.Program.Main, pushPort.ToString());
            string folder = Path.Combine(Path.GetTempPath(), "msoneproxy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "msoneproxy.dll.config"), string.Format(Config, port, pushPort));
                ProxyConnector.ConfigPath = folder;
                return ProxyConnector.Instance;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        });

        private static ProxyConnector Connector
        {
            get { return connector.Value; }
        }

        [Fact]
        public void DeviceListComesFromTheConfigFileWithItsDefault()
        {
            // The devices keep the file's order, meter2 then meter1, and the default is the device
            // with defaultDevice="true".
            Assert.Equal(new[] { "meter2", "meter1" }, Connector.getDevices().Cast<Device>().Select(d => d.machineId));
            Assert.Equal(Meter, Connector.getDefaultDevice());
            Assert.Equal("two", Connector.getDevicePassword("meter2"));
        }

        [Fact]
        public void FundsManagerReadsTheFundsOfTheOpenDeviceUntilItIsClosed()
        {
            FundsManager funds = new FundsManager(Meter);
            Connector.open(true);
            decimal used = Amount(funds.getMeterFunds_FundsUsed(new getMeterFunds_FundsUsedINPara()).FundsUsed);
            decimal available = Amount(funds.getMeterFunds_FundsAvailable(new getMeterFunds_FundsAvailableINPara()).FundsAvailable);
            decimal controlSum = Amount(funds.getMeterInfo_controlSumField(new getMeterInfo_controlSumFieldINPara()).controlSum);
            Connector.close(Meter);

            // The control sum must equal funds used plus funds available. After close, the same
            // call must throw Exception itself, because Assert.Throws requires the exact type.
            Assert.Equal(controlSum, used + available);
            Assert.Throws<Exception>(() => funds.getMeterFunds_FundsUsed(new getMeterFunds_FundsUsedINPara()));
        }

        [Fact]
        public void JobManagerSelectsAJobAndReadsItsPostage()
        {
            JobManager jobs = new JobManager(Meter);
            Connector.open(Meter);
            try
            {
                // names[1] is selected so that the check covers a job other than the first; the
                // meter must list at least two jobs.
                string[] names = jobs.getJobNameList(new getJobNameListINPara()).jobNameList;
                jobs.setSelectedJob(new setSelectedJobINPara { jobName = names[1] });
                getCurrentJobInformationOUTPara current = jobs.getCurrentJobInformation(new getCurrentJobInformationINPara());

                Assert.Equal(names[1], current.jobName);
                Assert.Equal(current.postage, jobs.getJobPostage(new getJobPostageINPara()).postage);
            }
            finally
            {
                Connector.close(Meter);
            }
        }

        [Fact]
        public void SchedulerListsAScheduledTaskUntilItIsDeleted()
        {
            Scheduler scheduler = new Scheduler(Meter);
            Connector.open(Meter);
            try
            {
                // The id the meter assigns is read back, and the task must appear in the list with
                // its name and then be found by id with its start date.
                uint id = scheduler.scheduleTask(new scheduleTaskINPara { taskname = "nightly upload", startdate = "2026-01-01" }).taskid;
                Assert.Contains(scheduler.getTaskList(new getTaskListINPara()).taskitemlist, t => t.id == id && t.name == "nightly upload");
                Assert.Equal("2026-01-01", scheduler.getTaskByID(new getTaskByIDINPara { taskid = id }).startdate);

                Assert.True(scheduler.deleteTask(new deleteTaskINPara { taskid = id, taskidSpecified = true }).result);
                // After the delete the list may come back null, so it is replaced with an empty
                // array before the check.
                Assert.DoesNotContain((scheduler.getTaskList(new getTaskListINPara()).taskitemlist ?? new taskitem[0]), t => t.id == id);
            }
            finally
            {
                Connector.close(Meter);
            }
        }

        [Fact]
        public void PpmRateContextCarriesTheWeightAndTheJobRate()
        {
            Connector.open(Meter);
            try
            {
                // The weight goes in as the text "250" and must come back in the rate context as
                // the unsigned 250. baseRate.value must equal the job postage read in between.
                new JobManager(Meter).setWeight(new setWeightINPara { weigth = "250" });
                string postage = new JobManager(Meter).getJobPostage(new getJobPostageINPara()).postage;
                GetRateContextOutPara context = new PPM(Meter).GetRateContext(new GetRateContextInPara());

                Assert.Equal(250u, context.weight);
                Assert.Equal(postage, context.baseRate.value);
            }
            finally
            {
                Connector.close(Meter);
            }
        }

        [Fact]
        public void PushChannelDeliversTheMailRunEvent()
        {
            // The handler is attached before the device is opened and the print is issued, so the
            // event the print raises cannot be missed.
            ProxyAsyncService channel = Connector.openAsyncChannel(Meter);
            AsynchMsg received = null;
            ManualResetEvent arrived = new ManualResetEvent(false);
            channel.receivedDataEvent += message =>
            {
                received = message;
                arrived.Set();
            };
            Connector.open(Meter);
            try
            {
                new JobManager(Meter).cmdAction(new cmdActionINPara { action = "print" });

                // received is written before arrived is set, so it is filled once the wait
                // succeeds within 10 s.
                Assert.True(arrived.WaitOne(10000));
                Assert.Equal(AsynchMsgMailrunStatus.mailrunComplete, received.mailrunStatus);
            }
            finally
            {
                Connector.close(Meter);
            }
        }

        [Fact]
        public void DeviceErrorCodeSurfacesAsException()
        {
            Connector.open(Meter);
            try
            {
                Exception error = Assert.Throws<Exception>(
                    () => new JobManager(Meter).setSelectedJob(new setSelectedJobINPara { jobName = "no such job" }));
                Assert.Contains("ErrorCode: 3", error.Message);
            }
            finally
            {
                Connector.close(Meter);
            }
        }

        [Fact]
        public void DeviceChangesAreSavedToTheFileTheConfigurationCameFrom()
        {
            // getConfigFilePath gives a path with backslashes, which are turned into the
            // platform's separator. The file is emptied first, so a machineId found afterwards
            // must have been written by updateDeviceConfig.
            string path = Connector.getConfigFilePath().Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            try
            {
                File.WriteAllText(path, string.Empty);
                Connector.updateDeviceConfig();
                Assert.Contains("machineId=\"meter1\"", File.ReadAllText(path));
            }
            finally
            {
                // The whole folder is removed, along with the saved file.
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        [Fact]
        public void CallFailsWhenTheMeterClosesInTheMiddleOfItsReply()
        {
            // This meter runs in mode "drop", and meter2 is opened on it by explicit host and
            // port.
            int port = StubHost.Start(Stubs.MsOneMeter.Program.Main, StubHost.FreePort().ToString(), "drop");
            Connector.open("meter2", "127.0.0.1", port);
            try
            {
                // The call runs as a task so it can be bounded: its wait handle must signal within
                // 10 s, and the task must have ended faulted rather than hanging or succeeding.
                Task call = Task.Run(() => new FundsManager("meter2").getMeterFunds_FundsUsed(new getMeterFunds_FundsUsedINPara()));
                Assert.True(((IAsyncResult)call).AsyncWaitHandle.WaitOne(10000));
                Assert.True(call.IsFaulted);
            }
            finally
            {
                Connector.close("meter2");
            }
        }

        /// <summary>
        /// In mode "split", the number of events received must reach the piece count set before the
        /// print, 1 or 2.
        /// </summary>
        [Theory]
        [InlineData(1u)]
        [InlineData(2u)]
        public void PushChannelJoinsAnEventSplitBetweenTwoReads(uint pieces)
        {
            int received = 0;
            ProxyAsyncService channel = OpenOwnMeter("split", message => Interlocked.Increment(ref received));
            try
            {
                new JobManager("meter2").setPieceCount(new setPieceCountINPara { pieceCount = pieces });
                new JobManager("meter2").cmdAction(new cmdActionINPara { action = "print" });

                Assert.True(SpinWait.SpinUntil(() => received == pieces, 5000));
            }
            finally
            {
                Connector.close("meter2");
                // The device and the event channel are both closed, so the next test can open
                // meter2 again.
                channel.close();
            }
        }

        [Fact]
        public void PushChannelKeepsReadingAfterAHandlerFails()
        {
            int received = 0;
            // The handler throws on the first event only. The second print's event must still
            // arrive, so the channel keeps reading after a handler fails.
            ProxyAsyncService channel = OpenOwnMeter(string.Empty, message =>
            {
                if (Interlocked.Increment(ref received) == 1)
                {
                    throw new InvalidOperationException("first event refused");
                }
            });
            try
            {
                new JobManager("meter2").cmdAction(new cmdActionINPara { action = "print" });
                // The second print is issued only after the first event was handled, so the two
                // counts cannot overlap.
                Assert.True(SpinWait.SpinUntil(() => received == 1, 5000));
                new JobManager("meter2").cmdAction(new cmdActionINPara { action = "print" });

                Assert.True(SpinWait.SpinUntil(() => received == 2, 5000));
            }
            finally
            {
                Connector.close("meter2");
                channel.close();
            }
        }

        /// <summary>
        /// Starts a meter of its own in the given stand-in mode, opens "meter2" on it and an event
        /// channel to its push port that hands each event to handler.
        /// </summary>
        private static ProxyAsyncService OpenOwnMeter(string mode, ProxyAsyncService.dataReceivedDelegate handler)
        {
            // The push port is chosen here because both the meter and the channel need it: the
            // meter is given it, and ProxyAsyncService is built on it.
            int pushPort = StubHost.FreePort();
            Connector.open("meter2", "127.0.0.1", StubHost.Start(Stubs.MsOneMeter.Program.Main, pushPort.ToString(), mode));
            ProxyAsyncService channel = new ProxyAsyncService("127.0.0.1", pushPort, false);
            // The handler is attached before open so that no event arrives unhandled.
            channel.receivedDataEvent += handler;
            channel.open();
            return channel;
        }

        /// <summary>
        /// Amounts come back as text and are parsed with the invariant culture, so a culture that
        /// uses a comma as decimal separator cannot break the parse.
        /// </summary>
        private static decimal Amount(string text)
        {
            return decimal.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using HubCapp.API;
using Telrino.Client.QubeVu;
using Telrino.Client.QubeVuMonitor;
using Telrino.Tests.HubCapp;
using Xunit;

namespace Telrino.Tests.QubeVu
{
    /// <summary>
    /// The station settings and the poll are static, so every test that uses them is in the
    /// "QubeVu" collection and none runs beside another.
    /// </summary>
    [Collection("QubeVu")]
    public class QubeVuMonitorTests
    {
        private static readonly string UserSettings = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\HubCapp Peripheral Agent\QubeVu Setup.xml";

        private readonly BlockingCollection<MonitorStatus> seen = new BlockingCollection<MonitorStatus>();

        /// <summary>
        /// Saves the user settings, creates the monitor component as the agent does, starts the poll
        /// through its connector, runs the checks, then stops the poll and removes the settings.
        /// </summary>
        private void Monitor(string address, bool enabled, Action<HubCappConnector> checks)
        {
            new Config { IPAddress = address, Enabled = enabled }.Save(true);
            HubCappConnector connector = new AgentComponent().GetConnector(new HubCappServer(StubHost.GatewayUrl, "licence", "machine"));
            QubeVuComponent.StatusChangedEvent handler = seen.Add;
            QubeVuComponent.StatusChanged += handler;
            try
            {
                HubCappServerTests.Deliver(connector, "StatusMonitorStart");
                checks(connector);
            }
            finally
            {
                QubeVuComponent.EndPoll();
                // A poll in flight may still end with ERROR, after up to the 1 s status timeout;
                // the wait keeps that event out of the next test.
                Thread.Sleep(1500);
                QubeVuComponent.StatusChanged -= handler;
                File.Delete(UserSettings);
            }
        }

        private MonitorStatus Next()
        {
            MonitorStatus status;
            Assert.True(seen.TryTake(out status, 5000), "no status change");
            return status;
        }

        /// <summary>
        /// Writes the station's state file, trying again while the station has it open for reading.
        /// </summary>
        private static void WriteState(string stateFile, string text)
        {
            StubHost.RetryWhileFileShared(() => File.WriteAllText(stateFile, text));
        }

        [Fact]
        public void MonitorReportsStatusChangesAndNewBarcodesUntilStopped()
        {
            string stateFile = Path.GetTempFileName();
            File.WriteAllText(stateFile, "status=READY");
            try
            {
                Monitor(QubeVuComponentTests.Station("file=" + stateFile), true, connector =>
                {
                    Assert.Equal("READY", Next().Status);
                    WriteState(stateFile, "status=REMOVE\ncaptureId=2\nbarcode=PKG-1");
                    MonitorStatus status = Next();
                    Assert.Equal(new[] { "REMOVE", "PKG-1" }, new[] { status.Status, status.BarCode });
                    WriteState(stateFile, "status=READY");
                    Assert.Equal("READY", Next().Status);
                    // The same capture again: the barcode is not repeated.
                    WriteState(stateFile, "status=REMOVE");
                    status = Next();
                    Assert.Equal(new[] { "REMOVE", "" }, new[] { status.Status, status.BarCode });

                    HubCappServerTests.Deliver(connector, "StatusMonitorStop");
                    Thread.Sleep(500);
                    WriteState(stateFile, "status=IMAGING");
                    Assert.False(seen.TryTake(out status, 1000));
                });
            }
            finally
            {
                File.Delete(stateFile);
            }
        }

        [Fact]
        public void QuickStopAndStartKeepsOneMonitorLoop()
        {
            Monitor("127.0.0.1:" + StubHost.FreePort(), true, connector =>
            {
                Assert.Equal("ERROR", Next().Status);
                HubCappServerTests.Deliver(connector, "StatusMonitorStop");
                HubCappServerTests.Deliver(connector, "StatusMonitorStart");
                Thread.Sleep(500);
                MonitorStatus status;
                while (seen.TryTake(out status))
                {
                }

                // One loop fails a poll about every 200 ms.
                Thread.Sleep(1000);
                Assert.InRange(seen.Count, 1, 7);
            });
        }

        [Fact]
        public void DisabledStationIsReportedOnceAsNotConfigured()
        {
            Monitor("127.0.0.1:" + StubHost.FreePort(), false, connector =>
            {
                Assert.Equal("NOT CONFIGURED", Next().Status);
                MonitorStatus status;
                Assert.False(seen.TryTake(out status, 1000));
            });
        }

        [Fact]
        public void UnreachableStationIsReportedAsErrorOnEveryPoll()
        {
            Monitor("127.0.0.1:" + StubHost.FreePort(), true, connector =>
            {
                Assert.Equal("ERROR", Next().Status);
                Assert.Equal("ERROR", Next().Status);
            });
        }
    }
}

/*
 * Tests the scale component through each of its interfaces: serial models against a simulated
 * line, USB reports read from a temporary file, the station stub, and the fixed internal test
 * reading. It also covers the connector's background Weigh and the web settings handler. A Scale
 * either gets its Config set directly or reads settings saved to the common or user setup folder.
 * Dispose deletes those files and the report file after every test. The private static scale field
 * is reached by reflection so that tests can wait for the connector's background reading.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using HubCapp.API;
using Newtonsoft.Json.Linq;
using Telrino.Client.Scale;
using Telrino.Tests.HubCapp;
using Xunit;
using Scale = Telrino.Client.Scale.Scale;

namespace Telrino.Tests.ClientScale
{
    /// <summary>
    /// In the station tests' collection: saving the station interface writes the station settings
    /// those tests use, and none of these runs beside another.
    /// </summary>
    [Collection("QubeVu")]
    public class ScaleTests : IDisposable
    {
        private static readonly string SetupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "HubCapp Peripheral Agent");
        private static readonly string UserSetupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HubCapp Peripheral Agent");
        /// <summary>
        /// Each test instance has its own temporary file, which serves as the USB device path
        /// holding one report.
        /// </summary>
        private readonly string reportFile = Path.GetTempFileName();

        /// <summary>
        /// Removes the setup files a test saved, so no run sees another's settings.
        /// </summary>
        public void Dispose()
        {
            File.Delete(Path.Combine(SetupFolder, "Scale Setup.xml"));
            File.Delete(Path.Combine(UserSetupFolder, "Scale Setup.xml"));
            File.Delete(reportFile);
        }

        #region Helpers

        private static Scale SerialScale(SerialScaleType model, string port)
        {
            Scale scale = new Scale();
            // Every serial model gets the same transmit and receive expressions; the models tested
            // here are set by CurrentScale, with the port taken from the simulated line.
            scale.Config = new Config() { CurrentInterface = InterfaceType.Serial, CurrentScale = model, CurrentSerialPort = port, TxExpression = "W<CR>", RxExpression = "[x.xx] lb<CR>" };
            return scale;
        }

        /// <summary>
        /// A USB scale report: id, status, unit, exponent, weight low byte, weight high byte.
        /// </summary>
        private string Report(params byte[] report)
        {
            // Overwriting the file replaces the report, so a path reused by a later settings
            // change reads the new bytes.
            File.WriteAllBytes(reportFile, report);
            return reportFile;
        }

        /// <summary>
        /// The reading the connector's scale holds once its background Weigh has set it.
        /// </summary>
        private static Measurement WaitForWeight(string weight)
        {
            Scale scale = (Scale)typeof(ScaleConnector).GetField("Scale", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Weigh runs in the background, so this polls for up to 100 × 100 ms. On a time-out it
            // returns whatever reading is there, and the caller's assertion then fails with the
            // actual values.
            for (int i = 0; i < 100 && scale.Measurement.Weight != weight; i++)
            {
                Thread.Sleep(100);
            }
            return scale.Measurement;
        }

        private static HubCappServer Server()
        {
            return new HubCappServer(StubHost.GatewayUrl, "licence", "machine");
        }

        #endregion

        [Fact]
        public void WeighOnTheConnectorReadsTheConfiguredSerialScale()
        {
            using (SerialLine line = new SerialLine("PitneyBowesJ0JNJBImperial", "2.5"))
            {
                // The settings are saved before the component is created, so the connector picks
                // them up.
                new Config() { CurrentInterface = InterfaceType.Serial, CurrentScale = SerialScaleType.PitneyBowesJ0JNJBImperial, CurrentSerialPort = line.ScalePort }.Save();
                ScaleConnector connector = (ScaleConnector)new AgentComponent().GetConnector(Server());

                HubCappServerTests.Deliver(connector, "Weigh");

                Measurement measurement = WaitForWeight("2.5");
                Assert.Equal(new[] { "2.5", "2", "8" }, new[] { measurement.Weight, measurement.WeightMajor, measurement.WeightMinor });
            }
        }

        [Fact]
        public void InternalTestGivesItsFixedReading()
        {
            Scale scale = new Scale() { Config = new Config() { CurrentInterface = InterfaceType.InternalTest } };

            Assert.True(scale.Weigh());

            Assert.Equal(new[] { "1.5", "10", "11", "12" }, new[] { scale.Measurement.Weight, scale.Measurement.Length, scale.Measurement.Width, scale.Measurement.Height });
        }

        [Theory]
        [InlineData(SerialScaleType.PitneyBowesJ0JNJBImperial, "12.5", "12.5", "12", "8", "")]
        [InlineData(SerialScaleType.PitneyBowesJ0JNJBMetric, "1.25", "1.25", "1", "250", "")]
        [InlineData(SerialScaleType.DetectoAS410, "12.5", "12.5", "12", "8", "")]
        [InlineData(SerialScaleType.DetectoAS420D, "12.5", "12.5", "12", "8", "LB")]
        [InlineData(SerialScaleType.Fairbanks7024534, "12.5", "12.5", "12", "8", "LB")]
        [InlineData(SerialScaleType.MettlerToledo, "12.5", "12.5", "12", "8", "LB")]
        [InlineData(SerialScaleType.MettlerToledoPanther, "12.5", "12.5", "12", "8", "LB")]
        [InlineData(SerialScaleType.NCIWeightronics, "12.5", "12.5", "12", "8", "LB")]
        [InlineData(SerialScaleType.NCIWeightronics7815R, "12.5", "12.5", "12", "8", "LB")]
        [InlineData(SerialScaleType.SalterBrecknell335, "12.5", "12.5", "12", "8", "")]
        [InlineData(SerialScaleType.GenericDriver, "12.5", "12.5", "12", "8", "LB")]
        public void EachSerialModelReadsItsReply(SerialScaleType model, string sent, string weight, string major, string minor, string unit)
        {
            using (SerialLine line = new SerialLine(model.ToString(), sent))
            {
                Scale scale = SerialScale(model, line.ScalePort);

                Assert.True(scale.Weigh());

                Assert.Equal(new[] { weight, major, minor, unit }, new[] { scale.Measurement.Weight, scale.Measurement.WeightMajor, scale.Measurement.WeightMinor, scale.Measurement.WeightUoM });
            }
        }

        [Theory]
        [InlineData(SerialScaleType.ExpressCube150250)]
        [InlineData(SerialScaleType.QuantronixCubiscan150)]
        public void DimensioningModelsReadWeightAndDimensions(SerialScaleType model)
        {
            using (SerialLine line = new SerialLine(model.ToString(), "12.5", "10", "11", "12"))
            {
                Scale scale = SerialScale(model, line.ScalePort);

                Assert.True(scale.Weigh());

                Assert.Equal(new[] { "12.5", "10", "11", "12" }, new[] { scale.Measurement.Weight, scale.Measurement.Length, scale.Measurement.Width, scale.Measurement.Height });
            }
        }

        [Fact]
        public void AScaleInMotionIsReportedAndTheNextReadingStillWorks()
        {
            using (SerialLine moving = new SerialLine("MettlerToledoPanther", "motion"))
            {
                // A reply that reports motion throws an error instead of giving a weight.
                ScaleException error = Assert.Throws<ScaleException>(() => SerialScale(SerialScaleType.MettlerToledoPanther, moving.ScalePort).Weigh());
                Assert.Equal("Scale In Motion", error.Message);
            }
            using (SerialLine still = new SerialLine("MettlerToledoPanther", "3"))
            {
                // A fresh line with a steady reading weighs normally, so the motion error leaves
                // no lasting state.
                Assert.True(SerialScale(SerialScaleType.MettlerToledoPanther, still.ScalePort).Weigh());
            }
        }

        [Fact]
        public void ASalterScaleThatSendsNoFrameIsAnError()
        {
            // The device end plays a model that speaks only when asked, so no frame arrives.
            using (SerialLine silent = new SerialLine("MettlerToledo", "12.5"))
            {
                ScaleException error = Assert.Throws<ScaleException>(() => SerialScale(SerialScaleType.SalterBrecknell335, silent.ScalePort).Weigh());
                Assert.Equal("No weight could be read. The scale was not ready, out of range or mis-configured.", error.Message);
            }
        }

        [Theory]
        [InlineData(SerialScaleType.PitneyBowesJ0JNJBImperial)]
        [InlineData(SerialScaleType.PitneyBowesJ0JNJBMetric)]
        public void ZeroResetsTheModelsThatSupportIt(SerialScaleType model)
        {
            using (SerialLine line = new SerialLine(model.ToString(), "2.5"))
            {
                Scale scale = SerialScale(model, line.ScalePort);

                Assert.True(scale.Zero());

                Assert.True(scale.Weigh());
                // After the zero, the device end reports 0 even though it was set up with 2.5.
                Assert.Equal("0", scale.Measurement.Weight);
            }
        }

        [Fact]
        public void ZeroOnAnotherModelIsRefused()
        {
            // The internal test interface needs no device, so the refusal comes from the model
            // type alone.
            Scale scale = new Scale() { Config = new Config() { CurrentInterface = InterfaceType.InternalTest, CurrentScale = SerialScaleType.MettlerToledo } };

            ScaleException error = Assert.Throws<ScaleException>(() => scale.Zero());

            Assert.Equal("The requested zero operation is not supported for the configured scale type.", error.Message);
        }

        [Fact]
        public void UsbReadsAStableWeightInPounds()
        {
            // Status 4 (stable), unit 12 (lb), exponent -1, raw 125: 12.5 lb.
            Scale scale = new Scale() { Config = new Config() { CurrentInterface = InterfaceType.USB, CurrentDevicePath = Report(3, 4, 12, 0xFF, 125, 0) } };

            Assert.True(scale.Weigh());

            Assert.Equal(new[] { "12.5", "12", "8", "LB" }, new[] { scale.Measurement.Weight, scale.Measurement.WeightMajor, scale.Measurement.WeightMinor, scale.Measurement.WeightUoM });
        }

        [Fact]
        public void UsbRefusesAReportThatIsNotReady()
        {
            // Status 3: the weight is still moving.
            Scale scale = new Scale() { Config = new Config() { CurrentInterface = InterfaceType.USB, CurrentDevicePath = Report(3, 3, 12, 0xFF, 125, 0) } };

            Assert.Throws<ScaleException>(() => scale.Weigh());
            // A refused report leaves the measurement at "0" and not a partial value.
            Assert.Equal("0", scale.Measurement.Weight);
        }

        [Fact]
        public void QubeVuReadsTheStationsWeightAndDimensions()
        {
            string station = QubeVu.QubeVuComponentTests.Station("status=REMOVE", "length=30", "width=20", "height=10", "dimUnit=cm", "weight=12.5", "weightUnit=lb");
            Scale scale = new Scale() { Config = new Config() { CurrentInterface = InterfaceType.QubeVu, CurrentHostName = station } };

            Assert.True(scale.Weigh());

            // Without a scale factor, 12.5 lb is kept as it is, and centimetre dimensions pass
            // through unchanged.
            Assert.Equal(new[] { "12.5", "LB", "30", "20", "10", "cm" }, new[] { scale.Measurement.Weight, scale.Measurement.WeightUoM, scale.Measurement.Length, scale.Measurement.Width, scale.Measurement.Height, scale.Measurement.DimensionUoM });
        }

        [Fact]
        public void SavingTheStationInterfaceWritesTheStationSettings()
        {
            string stationSetup = Path.Combine(UserSetupFolder, "QubeVu Setup.xml");
            // Interface 3 is the station interface; with UserConfig true the station settings go
            // to the user folder that is read below.
            string put = "{\"CurrentInterface\":3,\"CurrentHostName\":\"127.0.0.1:8080\",\"UserConfig\":true}";
            try
            {
                new AgentComponent().GetWebConfigHandler().ProcessWebRequest("", "settings", "put", new MemoryStream(Encoding.UTF8.GetBytes(put)));

                XElement saved = XElement.Load(stationSetup);
                Assert.Equal(new[] { "127.0.0.1:8080", "true" }, new[] { saved.Element("IPAddress").Value, saved.Element("Enabled").Value });
            }
            finally
            {
                File.Delete(stationSetup);
            }
        }

        [Fact]
        public void SavedSettingsReachTheNextWeighWithoutARestart()
        {
            new Config() { CurrentInterface = InterfaceType.InternalTest }.Save();
            AgentComponent component = new AgentComponent();
            ScaleConnector connector = (ScaleConnector)component.GetConnector(Server());
            HubCappServerTests.Deliver(connector, "Weigh");
            Assert.Equal("1.5", WaitForWeight("1.5").Weight);

            // Status 2 with exponent 0 and raw weight 7 gives "7". The path is serialised with
            // JsonConvert so that its backslashes are escaped.
            string put = "{\"CurrentInterface\":1,\"CurrentDevicePath\":" + Newtonsoft.Json.JsonConvert.SerializeObject(Report(3, 2, 12, 0, 7, 0)) + "}";
            component.GetWebConfigHandler().ProcessWebRequest("", "settings", "put", new MemoryStream(Encoding.UTF8.GetBytes(put)));
            // The same connector is used, so the new settings reach this Weigh with no new
            // component.
            HubCappServerTests.Deliver(connector, "Weigh");

            Assert.Equal("7", WaitForWeight("7").Weight);
            // A get request passes no stream; the settings read back are the ones just saved.
            JObject settings = JObject.Parse(component.GetWebConfigHandler().ProcessWebRequest("", "settings", "get", null));
            Assert.Equal(1, (int)settings["CurrentInterface"]);
            Assert.Equal(reportFile, (string)settings["CurrentDevicePath"]);
        }
    }
}

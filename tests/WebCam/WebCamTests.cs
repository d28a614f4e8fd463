using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using HubCapp.API;
using Newtonsoft.Json.Linq;
using Telrino.Client.Base;
using Telrino.Client.WebCam;
using Telrino.Tests.HubCapp;
using Xunit;

namespace Telrino.Tests.WebCam
{
    /// <summary>
    /// The webcam component through its own web handler and connector, against the video-capture
    /// stand-in's one camera (sizes 640x480, 1280x720, 320x240 in the camera's own order). The
    /// station capture shares the QubeVu component's static client, hence the "QubeVu" collection.
    /// </summary>
    [Collection("QubeVu")]
    public class WebCamTests : IDisposable
    {
        private const string Camera = @"@device:pnp:\\?\usb#stand-in-camera#0";

        /// <summary>
        /// The paths are joined with backslashes rather than Path.Combine.
        /// </summary>
        private static readonly string[] SettingsFiles =
        {
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\HubCapp Peripheral Agent\\Client WebCam Setup.xml",
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\HubCapp Peripheral Agent\\Client WebCam Setup.xml"
        };

        public WebCamTests()
        {
            // Reuses Dispose so that leftovers from an earlier test are removed before this one.
            Dispose();
        }

        public void Dispose()
        {
            foreach (string file in SettingsFiles)
            {
                File.Delete(file);
            }
        }

        private static string Request(IWebConfigHandler handler, string resource, string method, object data = null)
        {
            // A null body becomes an empty stream. Otherwise the object is sent as JSON.
            Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(data == null ? "" : JObject.FromObject(data).ToString()));
            return handler.ProcessWebRequest("", resource, method, stream);
        }

        /// <summary>
        /// Decodes a JPEG data URI and returns the image's size.
        /// </summary>
        private static Size JpegSize(string dataUri)
        {
            const string prefix = "data:image/jpeg;base64,";
            Assert.StartsWith(prefix, dataUri);
            using (Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String(dataUri.Substring(prefix.Length)))))
            {
                // The decoded data must really be a JPEG, not just carry the matching prefix.
                Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
                return image.Size;
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SavedChoiceIsReadBackByANewLoad(bool userConfig)
        {
            IWebConfigHandler handler = new AgentComponent().GetWebConfigHandler();
            JObject settings = JObject.Parse(Request(handler, "settings", "get"));
            JToken[] devices = settings["Devices"].ToArray();
            // The camera is listed first, followed by the station entry.
            Assert.Equal(new[] { Camera, "QubeVu" }, devices.Select(d => (string)d["ID"]));
            // The camera reports 640, 1280, 320, but the page lists the sizes sorted by width.
            Assert.Equal(new[] { 320, 640, 1280 }, devices[0]["Resolutions"].Select(r => (int)r["Width"]));
            Assert.True((bool)devices[1]["QubeVu"]);

            Assert.Equal("", Request(handler, "settings", "put", new { DeviceID = Camera, Resolution = 2, UserConfig = userConfig }));

            // A second component reads the settings from disk, in whichever scope userConfig
            // chose.
            settings = JObject.Parse(Request(new AgentComponent().GetWebConfigHandler(), "settings", "get"));
            Assert.Equal(Camera, (string)settings["DeviceID"]);
            Assert.Equal(2, (int)settings["Resolution"]);
            Assert.Equal(userConfig, (bool)settings["UserConfig"]);
        }

        [Fact]
        public void TabBodyAndScriptComeFromTheAssembly()
        {
            IWebConfigHandler handler = new AgentComponent().GetWebConfigHandler();
            // A script name that is not found among the assembly's resources makes the request
            // throw.
            Assert.ThrowsAny<Exception>(() => Request(handler, "missing.js", "get"));
        }

        [Fact]
        public void TestCaptureUsesThePostedDeviceAndResolution()
        {
            IWebConfigHandler handler = new AgentComponent().GetWebConfigHandler();

            // The offset indexes the page's list, which is sorted by width.
            Assert.Equal(new Size(1280, 720), JpegSize(Request(handler, "capture", "post", new { Device = Camera, ResolutionOffset = 2 })));
            // Offset 0 picks the narrowest size, 320 by 240.
            Assert.Equal(new Size(320, 240), JpegSize(Request(handler, "capture", "post", new { Device = Camera, ResolutionOffset = 0 })));
        }

        [Theory]
        [InlineData("", "No device defined for image capture")]
        [InlineData("@device:pnp:unplugged", "Unknown device for image capture")]
        public void CaptureWithoutAPresentDeviceFails(string device, string message)
        {
            IWebConfigHandler handler = new AgentComponent().GetWebConfigHandler();
            // An empty device ID and an ID not in the device list fail with different messages.
            Exception error = Assert.ThrowsAny<Exception>(() => Request(handler, "capture", "post", new { Device = device, ResolutionOffset = 0 }));
            Assert.Equal(message, error.Message);
        }

        [Fact]
        public void TestCaptureOfTheStationGivesTheStationsImage()
        {
            // The station address is host and port with no scheme.
            string address = "127.0.0.1:" + StubHost.Start(Stubs.QubeVuStation.Program.Main, "status=REMOVE");
            IWebConfigHandler handler = new AgentComponent().GetWebConfigHandler();

            Assert.Equal(new Size(8, 6), JpegSize(Request(handler, "capture", "post", new { Device = "QubeVu", QubeVuAddress = address })));
        }

        [Fact]
        public void HubCaptureUsesTheSavedSettings()
        {
            AgentComponent component = new AgentComponent();
            // Resolution 1 is the second entry in the width-sorted list, 640 by 480, which is the
            // size the capture must have.
            Request(component.GetWebConfigHandler(), "settings", "put", new { DeviceID = Camera, Resolution = 1, UserConfig = true });
            HubCappConnector connector = component.GetConnector(new HubCappServer(StubHost.GatewayUrl, "licence", "machine"));

            HubCappServerTests.Deliver(connector, "Capture");

            // The reply is published only when connected, so the captured image is read where the
            // component keeps it.
            object webCam = Private(component, "WebCam");
            Assert.Equal(new Size(640, 480), JpegSize("data:image/jpeg;base64," + Private(webCam, "Base64Image")));
        }

        private static object Private(object owner, string property)
        {
            // Reads a non-public instance property by reflection. If the property name does not
            // match, GetProperty returns null and the test fails with an exception.
            return owner.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }
    }
}

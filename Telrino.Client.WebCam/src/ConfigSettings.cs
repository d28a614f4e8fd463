/*
 * Builds the model the settings page gets as JSON: the current Config values plus each DirectShow
 * video input device and its frame sizes, followed by a fixed QubeVu entry. The same type is read
 * back from the page when it saves. At that point only DeviceID, Resolution and UserConfig are
 * copied into Config, and the Devices list is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using AForge.Video.DirectShow;
using System;
using Telrino.Client.QubeVu;

namespace Telrino.Client.WebCam
{
    internal class ConfigSettings
    {
        /// <summary>
        /// Capture compares the requested device against this value to send the request to QubeVu
        /// instead of DirectShow.
        /// </summary>
        internal const String QubeVuDeviceName = "QubeVu";

        public static ConfigSettings Load(Config config)
        {
            ConfigSettings settings = new ConfigSettings();
            settings.DeviceID = config.DeviceID;
            settings.Resolution = config.Resolution;
            settings.UserConfig = config.UserConfig;
            settings.Devices = new List<DeviceInfo>();
            foreach (FilterInfo info in new FilterInfoCollection(FilterCategory.VideoInputDevice))
            {
                DeviceInfo device = new DeviceInfo();
                // A capture device is built here only to read its capabilities; it is never
                // started.
                VideoCaptureDevice capture = new VideoCaptureDevice(info.MonikerString);
                device.Name = info.Name;
                // The moniker is the ID the page sends back and the one that is stored as
                // Config.DeviceID.
                device.ID = info.MonikerString;
                device.QubeVu = false;
                device.Resolutions = new List<Resolution>();
                // Resolutions are listed in ascending width order, and the page's chosen index is
                // stored as Resolution. CaptureFromDevice indexes the same sorted order.
                foreach (var size in capture.VideoCapabilities.OrderBy( x => x.FrameSize.Width).Select( x => x.FrameSize))
                {
                    // With capabilities of widths 1280, 640 and 320, the list is 320, 640, 1280,
                    // and a stored Resolution of 1 means 640. OrderBy is stable, so sizes of equal
                    // width keep the device's own order, which is the same order the Capabilities
                    // property produces.
                    device.Resolutions.Add(new Resolution() { Height = size.Height, Width = size.Width });
                }
                settings.Devices.Add(device);
            }
            // The QubeVu entry is always added last, even when no webcams are found, and it has no
            // resolution list.
            settings.Devices.Add(new DeviceInfo() { Name = "QubeVu&reg", ID= QubeVuDeviceName, QubeVu=true, Resolutions = null });

            return settings;
        }

        #region Properties

        public string DeviceID { get; set; }

        public int Resolution { get; set; }

        public bool UserConfig { get; set; }

        public List<DeviceInfo> Devices { get; set; }

        #endregion
    }


    internal class DeviceInfo
    {
        
        public string Name { get; set; }

        public string ID { get; set; }

        public bool QubeVu { get; set; }

        public List<Resolution> Resolutions { get; set; }
    }

    internal class Resolution
    {
        public int Height { get; set; }

        public int Width { get; set; }
    }
}

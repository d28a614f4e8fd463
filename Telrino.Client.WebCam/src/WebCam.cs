/*
 * Captures one JPEG frame and returns it as a base64 data URI, either from a DirectShow device
 * through AForge or from the QubeVu component. For a DirectShow device, the offset overload takes
 * a lock, checks that the moniker is installed, and keeps, replaces or re-sizes the current
 * VideoCaptureDevice. The parameterless overload then starts the device, waits up to 5 seconds for
 * a frame and stops it again. Frames that arrive while CanCapture is false arm a timer. When the
 * timer fires it sets CanCapture, and the next frame is encoded and signals the waiting thread, so
 * the first frames after start are skipped.
 */
using System;
using System.Linq;
using System.Threading;
using AForge.Video;
using AForge.Video.DirectShow;
using System.Timers;
using System.Drawing;
using System.Drawing.Imaging;
using Telrino.Client.QubeVu;
using System.IO;


namespace Telrino.Client.WebCam
{
    class WebCam
    {
        #region Constructor
        public WebCam()
        {
            CanCapture = false;
            responseEvent = null;
            Delay = new System.Timers.Timer();
            Delay.Elapsed += new ElapsedEventHandler(Delay_Elapsed);
            // Interval starts at the timer's default of 100 ms, so adding 500 gives a settle delay
            // of 600 ms before a frame is accepted.
            Delay.Interval += 500;
        }

        #endregion

        private void Device_VideoSourceError(object sender, VideoSourceErrorEventArgs eventArgs)
        {
        }

        public void Start()
        {
            if (Device != null)
            {
                // Each Start adds the handler, and Stop removes an equal delegate, so repeated
                // capture cycles don't stack up handlers.
                Device.NewFrame += new NewFrameEventHandler(NewFrame);
                Device.Start();
            }
        }

        public void Stop()
        {
            if (Device != null)
            {
                Device.NewFrame -= new NewFrameEventHandler(NewFrame);
                Device.SignalToStop();
                // WaitForStop blocks until the capture thread exits, so no frame arrives after
                // Stop returns.
                Device.WaitForStop();
            }
        }

        /// <summary>
        /// Runs on AForge's capture thread while the caller waits in CaptureFromDevice.
        /// </summary>
        private void NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            if (CanCapture == true)
            {
                Image image = eventArgs.Frame;

                using (MemoryStream ms = new MemoryStream())
                {
                    image.Save(ms, ImageFormat.Jpeg);
                    Base64Image = Convert.ToBase64String(ms.ToArray());
                    // Clearing the flag means only the first frame after the delay is kept; later
                    // frames rearm the timer instead.
                    CanCapture = false;
                }


                if (responseEvent != null)
                {
                    responseEvent.Set();
                }
            }
            else
            {
                // Only the first skipped frame starts the timer, so the delay runs from that
                // frame, not from the latest one.
                if (!Delay.Enabled)
                {
                    Delay.Enabled = true;
                }
            }
        }

        public string Capture()
        {
            // Uses the saved device and resolution index. The QubeVu address is empty because
            // Config stores none.
            return Capture( Config.DeviceID, Config.Resolution, String.Empty);
        }

        public string Capture(string device, int resolutionOffset, string qubeVuAddress)
        {
            if (device == ConfigSettings.QubeVuDeviceName)
            {
                return CaptureFromQubeVu(qubeVuAddress);
            }
            else
            {
                return CaptureFromDevice(device, resolutionOffset);
            }
        }

        private string CaptureFromQubeVu(string qubeVuAddress)
        {
            try
            {
                return QubeVuComponent.GetImage(qubeVuAddress);
            }
            catch
            {
                throw;
            }
        }

        private string CaptureFromDevice(string device, int resolutionOffset)
        {
            // The lock object is static, so captures are serialized across all WebCam instances,
            // not just this one.
            lock (inUse)
            {
                try
                {
                    if (String.IsNullOrEmpty(device))
                    {
                        throw new Exception("No device defined for image capture");
                    }

                    FilterInfoCollection info = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                    bool found = false;
                    foreach (FilterInfo deviceInfo in info)
                    {
                        if (deviceInfo.MonikerString == device)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        throw new Exception("Unknown device for image capture");
                    }

                    
                    if (Device != null)
                    {
                        bool stop = false;
                        bool changeResolution = false;

                        // Source holds the moniker the current device was built from; a different
                        // moniker means a new device object.
                        if (Device.Source != device)
                        {
                            stop = true;
                        }
                        else if (resolutionOffset < Device.VideoCapabilities.Length)
                        {
                            // An offset at or beyond the capability count skips the resolution
                            // check, so an already-open device keeps its current resolution.
                            if (Capabilities[resolutionOffset] != Device.VideoResolution)
                            {
                                changeResolution = true;
                            }
                        }

                        if (stop || changeResolution)
                        {
                            Stop();

                            if (stop)
                            {
                                Device = new VideoCaptureDevice(device);
                            }

                            // Capabilities is read from Device at this point, so after a device
                            // switch the offset indexes the new device's sorted list.
                            Device.VideoResolution = Capabilities[resolutionOffset];
                        }
                    }
                    else
                    {
                        Device = new VideoCaptureDevice(device);

                        Device.VideoResolution = Capabilities[resolutionOffset];
                    }

                    return CaptureFromDevice();
                }
                catch
                {
                    // After any failure the device is stopped and dropped, so the next capture
                    // builds a new one.
                    if (Device != null)
                    {
                        Device.Stop();
                        Device = null;
                    }
                    throw;
                }
            }
        }

        private string CaptureFromDevice()
        {
            string image = String.Empty;
            
            if (Device != null)
            {
                // A timer armed by frames after the last capture must not skip this one's settle delay.
                Delay.Enabled = false;
                CanCapture = false;
                Start();
                // The event is published before Start's frames can set CanCapture, so the frame
                // handler finds it when a frame is accepted.
                using (responseEvent = new ManualResetEventSlim())
                {
                    // If no frame arrives within 5000 ms the method returns an empty string
                    // instead of throwing.
                    if (responseEvent.Wait(5000))
                    {
                        image = "data:image/jpeg;base64," + Base64Image;
                    }
                    CanCapture = false;
                }
                // Cleared after disposal so later frames see null and don't signal the old event.
                responseEvent = null;
            }

            // The device is stopped after every capture, so the camera only runs while a capture
            // is in progress.
            Stop();

            return image;
        }


        private void Delay_Elapsed(object sender, ElapsedEventArgs e)
        {
            // AutoReset is left at its default, so the timer is disabled here to fire once per
            // arming.
            CanCapture = true;
            Delay.Enabled = false;
        }

        internal Config Config { get; set; }
        private VideoCaptureDevice Device { get; set; }

        /// <summary>
        /// The device's capabilities in ascending width order, the order the settings page lists
        /// and the resolution offset indexes.
        /// </summary>
        private VideoCapabilities[] Capabilities
        {
            get { return Device.VideoCapabilities.OrderBy(x => x.FrameSize.Width).ToArray(); }
        }
        private string Base64Image { get; set; }
        private bool CanCapture { get; set; }
        private System.Timers.Timer Delay { get; set; }
        private ManualResetEventSlim responseEvent;
        private static readonly object inUse = new object();
    }
}

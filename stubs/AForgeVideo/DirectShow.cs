// STAND-IN: the DirectShow device side of the video-capture library (AForge.Video.DirectShow)
// that Telrino.Client.WebCam is written against, with only the members Telrino.Client.WebCam calls. A camera is a device, so this
// plain stand-in offers one camera with a few resolutions; once started it draws its own frames
// at the chosen size and raises them on a background thread until it is stopped.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading;

namespace AForge.Video.DirectShow
{
    /// <summary>
    /// Device categories that a FilterInfoCollection can enumerate.
    /// </summary>
    public static class FilterCategory
    {
        /// <summary>
        /// The DirectShow video input device category.
        /// </summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    /// <summary>
    /// One device: its display name and the moniker string that opens it.
    /// </summary>
    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    /// <summary>
    /// The devices present in a category: the stand-in camera for video input, none otherwise.
    /// </summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
            : base(category == FilterCategory.VideoInputDevice
                   ? new[] { new FilterInfo(VideoCaptureDevice.CameraName, VideoCaptureDevice.CameraMoniker) }
                   : new FilterInfo[0])
        {
        }
    }

    /// <summary>
    /// A frame size the device can deliver; two capabilities are equal when their sizes are.
    /// </summary>
    public class VideoCapabilities
    {
        internal VideoCapabilities(int width, int height)
        {
            FrameSize = new Size(width, height);
        }

        public Size FrameSize { get; private set; }

        public static bool operator ==(VideoCapabilities a, VideoCapabilities b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return ReferenceEquals(a, b);
            }
            return a.FrameSize == b.FrameSize;
        }

        public static bool operator !=(VideoCapabilities a, VideoCapabilities b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as VideoCapabilities;
        }

        public override int GetHashCode()
        {
            return FrameSize.GetHashCode();
        }
    }

    /// <summary>
    /// The stand-in camera opened by its moniker string.
    /// </summary>
    public class VideoCaptureDevice
    {
        internal const string CameraName = "Stand-in Camera";
        internal const string CameraMoniker = @"@device:pnp:\\?\usb#stand-in-camera#0";
        private const int FrameInterval = 40;

        private Thread thread;
        private ManualResetEvent stopEvent;

        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
            // The camera reports its sizes in its own order, not sorted; an unknown moniker has none.
            VideoCapabilities = deviceMoniker == CameraMoniker
                ? new[] { new VideoCapabilities(640, 480), new VideoCapabilities(1280, 720), new VideoCapabilities(320, 240) }
                : new VideoCapabilities[0];
        }

        public event NewFrameEventHandler NewFrame;

        public string Source { get; private set; }

        public VideoCapabilities[] VideoCapabilities { get; private set; }

        /// <summary>
        /// The size frames are drawn at; when unset the camera uses its first capability.
        /// </summary>
        public VideoCapabilities VideoResolution { get; set; }

        public void Start()
        {
            if (thread == null)
            {
                stopEvent = new ManualResetEvent(false);
                thread = new Thread(WorkerThread) { IsBackground = true, Name = CameraName };
                thread.Start();
            }
        }

        public void SignalToStop()
        {
            if (thread != null)
            {
                stopEvent.Set();
            }
        }

        public void WaitForStop()
        {
            if (thread != null)
            {
                thread.Join();
                thread = null;
                stopEvent.Close();
            }
        }

        public void Stop()
        {
            SignalToStop();
            WaitForStop();
        }

        /// <summary>
        /// Draws and raises a frame every FrameInterval milliseconds until stopped.
        /// </summary>
        private void WorkerThread()
        {
            VideoCapabilities resolution = VideoResolution ?? (VideoCapabilities.Length > 0 ? VideoCapabilities[0] : null);
            for (int frame = 0; resolution != null && !stopEvent.WaitOne(FrameInterval); frame++)
            {
                using (Bitmap bitmap = DrawFrame(resolution.FrameSize, frame))
                {
                    NewFrameEventHandler handler = NewFrame;
                    if (handler != null)
                    {
                        handler(this, new NewFrameEventArgs(bitmap));
                    }
                }
            }
        }

        /// <summary>
        /// Colour bars with a white block that moves one step each frame.
        /// </summary>
        private static Bitmap DrawFrame(Size size, int frame)
        {
            Color[] bars = { Color.White, Color.Yellow, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Blue };
            Bitmap bitmap = new Bitmap(size.Width, size.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                int barWidth = size.Width / bars.Length + 1;
                for (int i = 0; i < bars.Length; i++)
                {
                    using (Brush brush = new SolidBrush(bars[i]))
                    {
                        graphics.FillRectangle(brush, i * barWidth, 0, barWidth, size.Height);
                    }
                }
                int block = size.Height / 8;
                graphics.FillRectangle(Brushes.Black, 0, size.Height - 2 * block, size.Width, 2 * block);
                graphics.FillRectangle(Brushes.White, (frame * block / 2) % size.Width, size.Height - 3 * block / 2, block, block);
            }
            return bitmap;
        }
    }
}

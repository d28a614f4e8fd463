// STAND-IN: the event types of the video-capture library (AForge.Video) that Telrino.Client.WebCam is written
// against, with only the members Telrino.Client.WebCam uses. The library is not served by the package registry.
using System;
using System.Drawing;

namespace AForge.Video
{
    /// <summary>
    /// Called on the capture thread for every frame a video source produces.
    /// </summary>
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    /// <summary>
    /// Carries one frame; the frame belongs to the source and is disposed once the handlers return.
    /// </summary>
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }

    /// <summary>
    /// Describes a video source failure; Telrino.Client.WebCam names the type only.
    /// </summary>
    public class VideoSourceErrorEventArgs : EventArgs
    {
    }
}

/*
 * Registers a Capture handler on the HubCapp connection named ClientWebCam. The handler captures
 * with the saved settings and sends the resulting data URI back as CaptureImage. If the capture
 * throws, it reports the exception message through Error.
 */
using HubCapp.API;
using System;

namespace Telrino.Client.WebCam
{
    class WebCamConnector : HubCappConnector
    {

        public WebCamConnector(HubCappServer server, WebCam webCam) : base (server, "ClientWebCam")
        {
            WebCam = webCam;
        }

        /// <summary>
        /// Picture is captured and sent back.
        /// </summary>
        [HubCappHandler]
        private void Capture()
        {
            try
            {
                // A capture that times out yields an empty string, which is sent as-is rather than
                // reported as an error.
                Send( "CaptureImage",  WebCam.Capture());
            }
            catch( Exception ex )
            {
                Error( ex.Message );
            }
        }

        private WebCam WebCam { get; set; }
    }
}

/*
 * Exposes a shared scale to HubCapp clients. The Weigh and Zero handlers hand the work to a
 * background task and return at once, and that task sends a Weight or ZeroStatus message only when
 * the scale call returns true. Every connector instance uses one static Scale, and each
 * construction gives it a freshly loaded Config. Exceptions are reported back as Error messages.
 */
using HubCapp.API;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Telrino.Client.Scale
{
    class ScaleConnector : HubCappConnector
    {
        private static readonly object inUse = new object();

        /// <summary>
        /// Static, so a config loaded through any connector instance is what every instance weighs
        /// with.
        /// </summary>
        private static readonly Scale Scale = new Scale();

        public ScaleConnector(HubCappServer server) : base(server, "ClientScale")
        {
            // Each new connector replaces the shared scale's config object rather than reusing the
            // old one.
            Scale.Config = new Config();
            Scale.Config.Load();
        }

        internal void ConfigChanged()
        {
            if (Scale != null && Scale.Config != null)
            {
                Scale.Config.Load();
            }
        }

        /// <summary>
        /// Member names become the outgoing message names through ToString, so renaming one changes
        /// what clients receive.
        /// </summary>
        private enum MessageResponse
        {
            Weight,
            ZeroStatus,
            Version
        }

        [HubCappHandler]
        public void Weigh()
        {     
            Task.Factory.StartNew(() => { ProcessWeigh(); });
        }

        private void HandleException(Exception ex)
        {
            try
            {
                // If reporting the error itself throws, that failure is dropped so nothing escapes
                // the handler.
                Error(ex.Message);
            }
            catch (Exception) { }
        }

        private void ProcessWeigh()
        {
            try
            {
                // A false result sends no message, so the caller gets no reply at all.
                if (Scale.Weigh())
                {
                    Send(MessageResponse.Weight.ToString(), Scale.Measurement);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        [HubCappHandler]
        public void Zero()
        {
            Task.Factory.StartNew(() => { ProcessZero(); });
        }

        private void ProcessZero()
        {
            try
            {
                if (Scale.Zero())
                {
                    Send(MessageResponse.ZeroStatus.ToString(), true);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        [HubCappHandler]
        public void GetVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            try
            {
                Send(MessageResponse.Version.ToString(), string.Format("{0}{1}{2}{3}", version.Major, version.Minor.ToString("00"), version.Build.ToString("00"), version.Revision.ToString("00")));
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Telrino.Tests.ClientScale
{
    /// <summary>
    /// A serial cable for one test: a pseudo-terminal pair from socat, with the serial scale
    /// stand-in playing a model on one end and ScalePort, the end the scale opens, on the other.
    /// </summary>
    internal sealed class SerialLine : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "scale-" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;

        public SerialLine(params string[] scaleArgs)
        {
            Directory.CreateDirectory(folder);
            ScalePort = Path.Combine(folder, "scale");
            string device = Path.Combine(folder, "device");
            socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", ScalePort, device)) { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(ScalePort) && File.Exists(device)); i++)
            {
                Thread.Sleep(50);
            }
            string[] args = new[] { device }.Concat(scaleArgs).ToArray();
            new Thread(() =>
            {
                try
                {
                    Stubs.SerialScale.Program.Main(args);
                }
                catch (IOException)
                {
                    // the line was closed at the end of the test
                }
            }) { IsBackground = true }.Start();
        }

        public string ScalePort { get; private set; }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(folder, true);
        }
    }
}

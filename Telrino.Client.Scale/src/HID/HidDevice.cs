using System;
using System.IO;
using System.Threading.Tasks;

namespace Telrino.Client.Scale.HID
{
    /// <summary>
    /// A HID scale read through its device node (for example /dev/hidraw0): each read of the
    /// node returns one input report. A file or FIFO holding reports can stand in for the node.
    /// </summary>
    internal class HidDevice : IDisposable
    {
        /// <summary>
        /// Larger than any scale report, so one read takes a whole report.
        /// </summary>
        private const int MaxReportLength = 64;

        public HidDevice(string devicePath)
        {
            DevicePath = devicePath;
        }

        public void OpenDevice()
        {
            Stream = new FileStream(DevicePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
        }

        /// <summary>
        /// Waits at most timeoutMs for the next report; a device that sends nothing in time, or
        /// has nothing more to send, throws.
        /// </summary>
        public HidDeviceData Read(int timeoutMs)
        {
            byte[] buffer = new byte[MaxReportLength];
            Task<int> read = Stream.ReadAsync(buffer, 0, buffer.Length);
            if (!read.Wait(timeoutMs))
            {
                throw new TimeoutException("No report was read from the HID device in time.");
            }
            if (read.Result == 0)
            {
                throw new EndOfStreamException("The HID device sent no report.");
            }
            byte[] data = new byte[read.Result];
            Array.Copy(buffer, data, data.Length);
            return new HidDeviceData(data);
        }

        public void CloseDevice()
        {
            if (Stream != null)
            {
                Stream.Close();
                Stream = null;
            }
        }

        public void Dispose()
        {
            CloseDevice();
        }

        private string DevicePath { get; set; }
        private FileStream Stream { get; set; }
    }

    /// <summary>
    /// One input report: for a scale, report id, status, unit, exponent, weight low, weight high.
    /// </summary>
    internal class HidDeviceData
    {
        public HidDeviceData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}

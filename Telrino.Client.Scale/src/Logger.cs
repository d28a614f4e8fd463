using System;
using System.IO;
using System.Text;

namespace Telrino.Client.Scale
{
    /// <summary>
    /// Appends timestamped lines to the scale log file when the config's log flag is set, and
    /// rolls the file over to ".old" once it grows past MaxLogSize.
    /// </summary>
    internal static class Logger
    {
        /// <summary>
        /// 1 MiB (1024 * 1024 bytes).
        /// </summary>
        private const int MaxLogSize = 1048576;

        public static string LogFileName
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HubCapp Peripheral Agent\Scale Log File.txt"; }
        }

        public static void LogString(string message, string caption, Config config)
        {
            if (config != null && config.CurrentLogStatus)
            {
                DateTime now = DateTime.Now;
                Save(string.Format("{0} {1}: {2}: {3}", now.ToShortDateString(), now.ToLongTimeString(), caption, message));
            }
        }

        /// <summary>
        /// Bytes are written as hex pairs, so control characters in a request or reply stay
        /// readable.
        /// </summary>
        public static void LogByteArray(byte[] data, string caption, Config config)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in data)
            {
                hex.AppendFormat("{0:X2} ", b);
            }
            LogString(hex.ToString().TrimEnd(), caption, config);
        }

        /// <summary>
        /// Never throws: a log that cannot be written must not break a reading.
        /// </summary>
        private static void Save(string logLine)
        {
            try
            {
                string directoryName = Path.GetDirectoryName(LogFileName);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                File.AppendAllText(LogFileName, logLine + Environment.NewLine);
                if (new FileInfo(LogFileName).Length > MaxLogSize)
                {
                    // Only one backup is kept; File.Move fails when the target exists.
                    File.Delete(LogFileName + ".old");
                    File.Move(LogFileName, LogFileName + ".old");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

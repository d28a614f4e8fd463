/*
 * Buffers timestamped log lines in memory and appends them to a text file under the common
 * application data folder when Save is called. WriteLine only buffers, and nothing reaches disk
 * until Save runs with Enabled set, which starts false. After each write the file is rotated to a
 * single .old copy once it passes the size limit.
 */
namespace Telrino.Client.PostalMeter
{
    using System;
    using System.IO;
    using System.Text;

    internal sealed class Logger
    {
        /// <summary>
        /// 1 MiB (1024 × 1024 bytes); a log larger than this is renamed after the write that pushed
        /// it over.
        /// </summary>
        private const int MaxLogSize = 1048576;

        private bool _enabled;
        private string _logFilename = String.Empty;
        private StringBuilder _sb = new StringBuilder();
        private bool _autoTimeStamp;

        public static string LogFileName
        {
            get
            {
                string parentPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HubCapp Peripheral Agent";
                return parentPath + @"\Postal Meter Log File.txt";
            }
        }

        public Logger()
        {
            _logFilename = LogFileName;
            _autoTimeStamp = true;
        }

        /// <summary>
        /// Embedded newlines become platform line breaks; with the time stamp, always on here,
        /// "msg" becomes "&lt;short date&gt; &lt;long time&gt;: msg" in the current culture.
        /// </summary>
        public void WriteLine(String logLine)
        {
            logLine = logLine.Replace("\n", Environment.NewLine);

            if (_autoTimeStamp)
            {
                DateTime now = DateTime.Now;
                logLine = String.Format("{0} {1}: {2}", now.ToShortDateString(), now.ToLongTimeString(), logLine);
            }

            _sb.AppendLine(logLine);
        }

        public void Save()
        {
            StreamWriter sw = null;
            try
            {
                if (Enabled)
                {
                    string toWrite = _sb.ToString();
                    // The buffer is replaced before the file is opened, so if the write fails
                    // those lines are dropped, not retried.
                    _sb = new StringBuilder();

                    string parentFolderPath = Path.GetDirectoryName(_logFilename);
                    if (!String.IsNullOrEmpty(toWrite))
                    {
                        if (!Directory.Exists(parentFolderPath))
                        {
                            Directory.CreateDirectory(parentFolderPath);
                        }
                        sw = new StreamWriter(_logFilename, true);
                        sw.AutoFlush = true;
                        sw.WriteLine(toWrite);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw = null;

                    try
                    {
                        FileInfo fileInfo = new FileInfo(_logFilename);
                        // File.Delete does not throw when the .old file is missing; the move then
                        // lets the next Save start a fresh log.
                        if (fileInfo.Length > MaxLogSize)
                        {
                            File.Delete(_logFilename + ".old");
                            File.Move(_logFilename, _logFilename + ".old");
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }
}

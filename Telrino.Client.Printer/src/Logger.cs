/*
 * Appends timestamped lines to a text log under the common application data folder and rolls the
 * log over by size. Both WriteLine overloads end in Save, which creates the folder if needed,
 * opens the file for append, writes one line and closes it. After each write, a file past
 * MaxLogSize is renamed with an ".old" suffix, replacing any earlier one, so this code keeps at
 * most two log files. Every I/O failure in Save is swallowed.
 */
using System;
using System.IO;

namespace Telrino.Client.Printer
{
    internal sealed class Logger
    {
        private Logger() { }

        /// <summary>
        /// This is 1,048,576 bytes, or 1 MiB. The size is checked only after a write, so the file
        /// can pass this limit by one line before it rolls over.
        /// </summary>
        private const int MaxLogSize = 1048576;
        public static string LogFileName
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HubCapp Peripheral Agent\Printer Log File.txt"; }
        }

        /// <summary>
        /// A null exception logs "Unknown Error". Otherwise ex.ToString() logs the type, message
        /// and stack trace.
        /// </summary>
        public static void WriteLine(Exception ex)
        {
            string message = ex == null ? "Unknown Error" : ex.ToString();
            WriteLine($"{message}");
        }

        /// <summary>
        /// Bare newlines become the platform line break so multi-line text keeps its lines. The
        /// line is then prefixed with the local short date and long time. logLine must not be null,
        /// because Replace is called on it first.
        /// </summary>
        public static void WriteLine(string logLine)
        {
            logLine = logLine.Replace("\n", Environment.NewLine);
            DateTime now = DateTime.Now;
            logLine = string.Format("{0} {1}: {2}", now.ToShortDateString(), now.ToLongTimeString(), logLine);
            Save(logLine);
        }
       
        private static void Save(string logLine)
        {
            StreamWriter logWriter = null;
            try
            {
                String directoryName = Path.GetDirectoryName(LogFileName);
                if (!String.IsNullOrEmpty(logLine))
                {
                    if (!Directory.Exists(directoryName))
                        Directory.CreateDirectory(directoryName);
                    logWriter = new StreamWriter(LogFileName, true);
                    logWriter.AutoFlush = true;
                    logWriter.WriteLine(logLine);
                }
            }
            catch(Exception )
            {
                // just swallow here as who is going to care is you can't get to log file or etc.
            }
            finally
            {
                if (logWriter != null)
                {
                    logWriter.Close();
                    logWriter = null;
                    try
                    {
                        FileInfo fi = new FileInfo(LogFileName);
                        if (fi.Length > MaxLogSize)
                        {
                            // The old file is deleted first because File.Move fails when the
                            // target exists. File.Delete does nothing when no ".old" file is there
                            // yet.
                            File.Delete(LogFileName + ".old");
                            File.Move(LogFileName, LogFileName + ".old");
                        }
                    }
                    catch (Exception ) { }
                }
            }
        }
    }
}

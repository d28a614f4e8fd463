/*
 * Appends a message and then a dashed separator line to a fixed log file, creating the file on
 * first use. Any exception, such as a missing folder, is caught and dropped, so logging never
 * throws to the caller.
 */
using System;
using System.IO.Ports;
using System.IO;
using ELDALIA.PM.Meter;

namespace ELDALIA.PM.Meter
{
    public static class MyLogger
    {
       
        public static void Log(string logMessage)
        {
            try
            {
                string filePath = @"C:\logs\MyApp.log";
                if (!File.Exists(filePath))
                {
                    using (StreamWriter sw = File.CreateText(filePath))
                    {
                        // A null message is written as an empty line, so the separator still
                        // follows it.
                        sw.WriteLine(logMessage ?? "");
                        sw.WriteLine("-------------------------------");
                    }
                }
                else
                {
                    using (StreamWriter sw = File.AppendText(filePath))
                    {
                        sw.WriteLine(logMessage ?? "");
                        sw.WriteLine("-------------------------------");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}

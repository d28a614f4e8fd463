/*
 * Serves the postal meter's web configuration page. GetClientConfigInfo describes the page, and
 * ProcessWebRequest first tries to return an embedded resource of the requested name, falling back
 * to named actions only when that lookup throws. Most actions take a JSON settings body through
 * ExtractConfig, then save settings, list ConnectPlus meters or probe a meter; others read stored
 * settings, import an XML config file, list serial ports or return the log. Actions that probe a
 * meter build a MeterBase instance, query it and close it before returning, and TestConnection
 * also calls MeterBase.UnloadMeter. Results go back as plain strings, and errors come back as
 * message text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Xml;
using Telrino.Client.Base;
using Telrino.Client.PostalMeter.Configuration;

namespace Telrino.Client.PostalMeter
{
    internal class WebConfigHandler : IWebConfigHandler
    {
        public WebConfigHandler()
        {
        }

        /// <summary>
        /// Returns a one-item list: the page markup comes from the embedded postalmeterconfig.html,
        /// and the only link is that page's script.
        /// </summary>
        public List<ClientConfigInfo> GetClientConfigInfo()
        {
            List<ClientConfigInfo> clientConfigInfo = new List<ClientConfigInfo>();
            ClientConfigInfo configInfo = new ClientConfigInfo()
            {
                Title = "Postal Meter",
                Links = new List<string>(),
                Content = LoadFromResources("postalmeterconfig.html")
            };

            configInfo.Links.Add("postalmeter/postalmeterconfig.js");
            configInfo.Name = "PostalMeter";

            clientConfigInfo.Add(configInfo);

            return clientConfigInfo;
        }

        /// <summary>
        /// Embedded resources win over actions: a name such as postalmeterconfig.html is served
        /// directly, and only a name with no matching resource reaches the switch below. A null,
        /// empty or whitespace resource throws a bare Exception.
        /// </summary>
        public string ProcessWebRequest(string directory, string resource, string method, Stream data)
        {
            if (!string.IsNullOrWhiteSpace(resource))
            {
                try
                {
                    // GetManifestResourceStream returns null for an unknown name, and the
                    // StreamReader then throws; that exception is what routes the request into the
                    // action switch.
                    return LoadFromResources(resource);
                }
                catch (Exception e)
                {
                    // Action names match case-insensitively, but method is compared exactly, so
                    // "GET" or "post" on settings falls through to the rethrow, as does any
                    // unknown name.
                    switch (resource.ToLower())
                    {
                        case "settings":
                            {
                                if (method == "get")
                                    return GetConfigData();
                                if (method == "put")
                                    return SaveConfigData(data);
                                break;
                            }
                        case "import":
                            return Import(data);
                        case "getserialports":
                            return GetSerialPorts();
                        case "getconnectplusmeters":
                            return GetConnectPlusMeters(data);
                        case "testconnection":
                            return TestConnection(data);
                        case "log":
                            return LogData();
                    }
                    throw e;
                }
            }
            throw new Exception();
        }

        /// <summary>
        /// Embedded resources are named "&lt;assembly name&gt;.Resources.&lt;resource&gt;", so
        /// "postalmeterconfig.html" in an assembly named Telrino.Client.PostalMeter resolves to
        /// "Telrino.Client.PostalMeter.Resources.postalmeterconfig.html".
        /// </summary>
        private string LoadFromResources(string resource)
        {
            string data = string.Empty;

            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("{0}.Resources.{1}", Assembly.GetExecutingAssembly().GetName().Name, resource)))
            {
                using (StreamReader r = new StreamReader(s))
                {
                    data = r.ReadToEnd();
                }
            }

            return data;
        }

        /// <summary>
        /// Reads the stored settings through ConfigSettings.LoadFromConfig and returns them as JSON
        /// for the page.
        /// </summary>
        private string GetConfigData()
        {
            ConfigSettings settings = new ConfigSettings();
            settings.LoadFromConfig();
            return Json.ToJson(settings);
        }

        /// <summary>
        /// Returns null on success and a message otherwise; any exception from parsing or saving is
        /// reduced to the generic message, so the caller sees no detail.
        /// </summary>
        private string SaveConfigData(Stream configInfo)
        {
            try
            {
                Config extractedConfig = ExtractConfig(configInfo);

                // An empty or missing name stops the save before anything is written.
                if (string.IsNullOrEmpty(extractedConfig.CurrentName))
                    return "Postal Meter name required";

                extractedConfig.Save();

                return null;
            }
            catch
            {
                return "Unable to save Postal Meter settings";
            }
        }

        /// <summary>
        /// The request body here is raw XML, not JSON; an empty body returns null without touching
        /// the config file.
        /// </summary>
        private string Import(Stream configInfo)
        {
            using (StreamReader r = new StreamReader(configInfo))
            {
                string receivedXml = r.ReadToEnd();

                if (string.IsNullOrEmpty(receivedXml))
                    return null;

                if (!Directory.Exists(MeterBase.PostalMeterConfigDirectoryPath))
                    Directory.CreateDirectory(MeterBase.PostalMeterConfigDirectoryPath);

                XmlDocument doc = new XmlDocument();
                // With no resolver, DTDs and external entities named in the received XML are not
                // fetched during loading.
                doc.XmlResolver = null;
                // Parsing before saving means malformed XML throws here, so the existing file at
                // PostalMeterConfigXmlPath stays as it was; the exception goes on to the caller.
                doc.LoadXml(receivedXml);
                doc.Save(MeterBase.PostalMeterConfigXmlPath);

                return "Postal Meter config file successfully imported";
            }
        }

        /// <summary>
        /// Returns the port names joined by commas: COM1 and COM3 give "COM1,COM3", and with no
        /// ports the result is an empty string.
        /// </summary>
        private string GetSerialPorts()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var p in SerialPort.GetPortNames())
            {
                sb.Append(p + ",");
            }

            if (sb.Length > 0)
            {
                // Removes the trailing comma the loop leaves after the last name.
                int comma = sb.ToString().LastIndexOf(',');

                if (comma >= 0)
                    sb.Remove(comma, 1);
            }

            return sb.ToString();
        }

        private string GetConnectPlusMeters(Stream configInfo)
        {
            StringBuilder sb = new StringBuilder();

            // Only the log setting from the posted config is used; the meter is created with an
            // empty port.
            Config c = ExtractConfig(configInfo);

            MeterBase testMeter = MeterBase.GetInstance(MeterType.ConnectPlus, "", c.CurrentLogStatus);

            if (testMeter != null)
            {
                var meters = testMeter.AvailableMeters;

                if (meters != null && meters.Count > 0)
                {
                    foreach (var m in meters)
                    {
                        sb.Append(m + ",");
                    }
                }

                // The meter is closed only when its state is Normal or Discrepant, compared
                // case-insensitively; in any other state it is left as is.
                if (string.Compare(testMeter.State, "Normal", true) == 0 || string.Compare(testMeter.State, "Discrepant", true) == 0)
                {
                    testMeter.CloseMeter();
                }
            }

            if (sb.Length > 0)
            {
                int comma = sb.ToString().LastIndexOf(',');

                if (comma >= 0)
                    sb.Remove(comma, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the meter's details as text lines, or a single error message; the finally block
        /// runs in both cases.
        /// </summary>
        private string TestConnection(Stream configInfo)
        {
            MeterBase testMeter = null;
            // Set only after InitializeMeter succeeds, so the finally block closes only a meter
            // that was opened.
            bool closeMeter = false;
            StringBuilder meterInfo = new StringBuilder();

            try
            {
                Config c = ExtractConfig(configInfo);

                // InternalTest always logs and ignores the port; a type of None leaves testMeter
                // null and ends in the connection error below.
                if (c.CurrentType == MeterType.InternalTest)
                    testMeter = MeterBase.GetInstance(MeterType.InternalTest, "", true);
                else if (c.CurrentType == MeterType.ConnectPlus)
                    testMeter = MeterBase.GetInstance(MeterType.ConnectPlus, c.CurrentComPort, c.CurrentLogStatus);
                else if (c.CurrentType == MeterType.DMSeries)
                {
                    // A serial DMSeries setup with an empty port is rejected before any meter is
                    // created.
                    if (c.CurrentConnectionType == MeterConnectionType.Serial && c.CurrentComPort == string.Empty)
                        throw new MeterException("You have not entered a Serial Port Number.\r\n\r\nUnable to test invalid configuration");

                    testMeter = MeterBase.GetInstance(MeterType.DMSeries, c.CurrentComPort, c.CurrentLogStatus);
                }

                if (testMeter != null && testMeter.InitializeMeter())
                {
                    closeMeter = true;
                    // The meter is unlocked before any of the readings below are taken.
                    testMeter.UnlockMeter();
                    meterInfo.AppendLine(string.Format("State: {0}", testMeter.State));
                    meterInfo.AppendLine(string.Format("Serial #: {0}", testMeter.GetSerialNumber()));
                    meterInfo.AppendLine(string.Format("PCN #: {0}", testMeter.GetPCN()));
                    meterInfo.AppendLine(string.Format("Base Model: {0}", testMeter.GetBaseModel()));
                    meterInfo.AppendLine(string.Format("Firmware Version: {0}", testMeter.GetFirmwareVersion()));
                    meterInfo.AppendLine(string.Format("SMI Version: {0}", testMeter.GetSMIVersion()));
                    MeterRegister meterRegisters = testMeter.GetMeterRegisters();
                    meterInfo.AppendLine("Funds:");
                    meterInfo.AppendLine(string.Format("Available: ${0}", meterRegisters.Descending));
                    meterInfo.AppendLine(string.Format("Used: ${0}", meterRegisters.Ascending));
                    meterInfo.AppendLine(string.Format("Total Pieces: {0}", meterRegisters.PieceCount));
                    meterInfo.AppendLine(string.Format("Control Sum: ${0}", meterRegisters.ControlSum));
                    meterInfo.AppendLine("Done.");

                    // Every type except DMSeries is locked again after the readings.
                    if (c.CurrentType != MeterType.DMSeries)
                        testMeter.LockMeter();
                }
                else
                    throw new MeterException("Unable to Connect: Please check the Meter is connected.");
            }
            catch (Exception e)
            {
                // Any failure, including the MeterException thrown above, is returned as text with
                // the connection hint in front, not rethrown.
                return string.Format("Unable to Connect: Please check the Meter is connected. {0}", e.Message);
            }
            finally
            {
                if (testMeter != null & closeMeter)
                    testMeter.CloseMeter();

                // Runs whether or not the test succeeded, so the meter is unloaded after every
                // attempt.
                MeterBase.UnloadMeter();
            }

            return meterInfo.ToString();
        }

        /// <summary>
        /// Returns the whole log file as text, or an empty string when the file does not exist.
        /// </summary>
        private string LogData()
        {
            string logName = Logger.LogFileName;

            if (File.Exists(logName))
                return File.ReadAllText(logName);

            return string.Empty;
        }

        /// <summary>
        /// Parses the JSON body into ConfigSettings and copies its seven Current values into a
        /// Config, which SaveConfigData persists and the meter actions read.
        /// </summary>
        private Config ExtractConfig(Stream configInfo)
        {
            ConfigSettings parsedConfig = Json.FromJson<ConfigSettings>(configInfo);

            return new Config()
            {
                CurrentType = parsedConfig.CurrentType,
                CurrentConnectionType = parsedConfig.CurrentConnectionType,
                CurrentComPort = parsedConfig.CurrentComPort,
                CurrentName = parsedConfig.CurrentName,
                CurrentDescription = parsedConfig.CurrentDescription,
                CurrentBatchModeTimeout = parsedConfig.CurrentBatchModeTimeout,
                CurrentLogStatus = parsedConfig.CurrentLogStatus
            };
        }
    }
}

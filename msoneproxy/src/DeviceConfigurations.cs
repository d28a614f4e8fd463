/*
 * Loads the proxy's device list from an XML config file into a Configuration object using
 * XmlSerializer, and writes it back after changes. initialize must run first. It tries three
 * places in order: the caller's folder, a fixed subfolder of common application data, and the
 * entry assembly's folder. It records which file it read. getDevices hands out the configuration's
 * own Devices list, which updateDeviceConfig renumbers and saves. Until a load succeeds, the add
 * and update methods do nothing and getDevices returns an empty list.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Xml.Serialization;
using System.Xml;
using System.Net.Sockets;

namespace msoneproxy
{
    internal class DeviceConfigurations
    {
        /// <summary>
        /// Null until initialize succeeds, and set back to null when no config file is found.
        /// </summary>
        private Configuration _mConfig = null;
        /// <summary>
        /// Path of the file actually loaded. It is an empty string after a failed initialize, which
        /// sends updateDeviceConfig to its fallback folder.
        /// </summary>
        private String _mConfigFilePath = null;

        //constructor
        public DeviceConfigurations()
        {
        }
        public void initialize(String alternateConfigPath)
        {
            FileStream fs = null;
            XmlSerializer serializer = null;

            _mConfigFilePath = string.Empty;
            try
            {
                String configFilePath = String.Empty;
                Boolean bFound = false;

                // An empty string skips the caller's folder. Candidate paths are joined with
                // backslash separators.
                if (alternateConfigPath != string.Empty)
                {
                    configFilePath = alternateConfigPath;
                    configFilePath += "\\msoneproxy.dll.config";
                    bFound = File.Exists(configFilePath);
                }
                if (!bFound)
                {
                    configFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    configFilePath += "\\LorriRa\\msoneproxy\\msoneproxy.dll.config";
                    bFound = File.Exists(configFilePath);
                }

                if (!bFound)
                {
                    configFilePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    configFilePath += "\\msoneproxy.dll.config";
                    bFound = File.Exists(configFilePath);
                }
                
                // At this point configFilePath holds the last candidate tried, the entry
                // assembly's folder, so the message names that path.
                if (!bFound)
                {
                    _mConfig = null;
                    throw new Exception("Configuration File Does not exist in path: " + configFilePath);
                }

                // Recorded before deserializing, so a file that exists but fails to parse still
                // leaves its path set.
                _mConfigFilePath = configFilePath;
                serializer = new XmlSerializer(typeof(Configuration));
                fs = new FileStream(configFilePath, FileMode.Open);
                _mConfig = (Configuration)serializer.Deserialize(fs);
            }
            catch (System.Xml.XmlException e)
            {
                throw new Exception("Invalid Config File Format: " + e.Message);
            }
            catch( Exception e )
            {
                // Wraps every other failure, including the missing-file exception thrown above.
                // Callers therefore see a plain Exception whose message has this prefix added.
                throw new Exception("Invalid Config File: " + e.Message);
            }
            finally
            {
                if (fs != null)
                {
                    // Closing here releases the file whether deserialization succeeded or threw.
                    fs.Close();
                }
            }
        }

        public String getConfigFilePath()
        {
            return _mConfigFilePath;
        }

        public ArrayList getDevices()
        {
            ArrayList objList = new ArrayList();
            if (_mConfig != null)
            {
                objList = _mConfig.Devices;
            }
            return objList;
        }

        public void addDeviceConfig(Device dev)
        {
            if (_mConfig == null)
            {
                return;
            }
            // Appends and then saves at once, so the new device gets the next machineIndex and
            // reaches disk in one call.
            _mConfig.Devices.Add(dev);
            updateDeviceConfig();
        }

        public void updateDeviceConfig()
        {
            if (_mConfig == null)
            {
                return;
            }
            // machineIndex is rewritten as the 1-based list position on every save. With three
            // devices the values become "1", "2", "3". If the second is removed before saving, the
            // third becomes "2".
            int machIndex = 1;
            foreach (Device device in _mConfig.Devices)
            {
                device.machineIndex = machIndex.ToString();
                machIndex += 1;
            }

            // The configuration is written back to the file it was loaded from, wherever that was.
            string configFilePath = _mConfigFilePath;
            bool bFound = File.Exists(configFilePath);
            if (!bFound)
            {
                configFilePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                configFilePath += "\\msoneproxy.dll.config";
                bFound = File.Exists(configFilePath);
            }

            // If neither file exists, nothing is written and no error is raised. The in-memory
            // changes remain.
            if (!bFound)
            {
                return;
            }

            XmlSerializer writer = new XmlSerializer(typeof(Configuration));
            // FileMode.Truncate needs an existing file, which is why existence is checked first.
            // It empties the file before the new XML is written.
            FileStream file = new FileStream(configFilePath, FileMode.Truncate);
            writer.Serialize(file, _mConfig);
            file.Close();
        }//updateDeviceConfig
    }
}

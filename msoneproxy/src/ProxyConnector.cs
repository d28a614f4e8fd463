/*
 * Process-wide singleton that maps device machineIds from the configuration to network
 * connections. The first read of Instance creates the object through the nested holder class and
 * loads the configuration from ConfigPath, so ConfigPath must be set before that first access.
 * Synchronous connections are kept in one dictionary keyed by machineId and async channels in
 * another. sendSyncMessage uses the first, and close tears down both. Every public instance method
 * except getProxyVersion first checks that the configuration object exists, and otherwise throws
 * with the message captured at construction. Connecting tries a device's hostEntry first and falls
 * back to its ipAddress.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Diagnostics;

namespace msoneproxy
{
	public class ProxyConnector
    {
        /// <summary>
        /// Null only if the DeviceConfigurations constructor threw; each public method checks this
        /// before doing anything.
        /// </summary>
        private DeviceConfigurations _mDevices;
        /// <summary>
        /// Message from a failed DeviceConfigurations construction, reused as the text of the
        /// exception each later call throws.
        /// </summary>
        private String _mConfigExceptionMessage;

        /// <summary>
        /// Open synchronous connections keyed by machineId. The indexer assignments in the open
        /// methods replace any existing entry with the same key.
        /// </summary>
        private Dictionary<String, ProxySyncConnection> _mConnections = new Dictionary<string, ProxySyncConnection>();
        private Dictionary<String, ProxyAsyncService> _mAsynConnections = new Dictionary<string, ProxyAsyncService>();

        /// <summary>
        /// Folder passed to DeviceConfigurations.initialize; an empty string means only the default
        /// locations are searched.
        /// </summary>
        private static String _mAlternateConfigPath = string.Empty;
        /// <summary>
        /// Becomes true once initialize returns, so later Instance reads do not reload the file.
        /// </summary>
        private static Boolean _mConfigPathSet = false;


        /// <summary>
        /// Private, so the only instance is the one created by NestedProxyConnector.
        /// </summary>
        private ProxyConnector() 
		{
            _mDevices = null;
            _mConfigExceptionMessage = string.Empty;

            try
            {
                _mDevices = new DeviceConfigurations();
            }
            catch (Exception ex) 
            {
                _mConfigExceptionMessage = ex.Message;
            }
        }

        public static String ConfigPath 
        {
            get
            { 
                return _mAlternateConfigPath; 
            }
            
            // Read only by the first successful Instance access; changing it afterwards does not
            // reload the configuration.
            set 
            { 
                _mAlternateConfigPath = value;
            }
        }

        public static ProxyConnector Instance
        {
            get 
            { 
                ProxyConnector pc = null;
                try
                {
                    // The first read of this static field runs the holder's initializer and
                    // creates the single instance.
                    pc = NestedProxyConnector.instance;
                    if (_mConfigPathSet == false)
                    {
                        // If initialize throws, the error propagates and _mConfigPathSet stays
                        // false, so the next Instance read tries loading again.
                        pc._mDevices.initialize(_mAlternateConfigPath);
                        _mConfigPathSet = true;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return pc; 
            }
        }

        public String getConfigFilePath()
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            return _mDevices.getConfigFilePath();
        }

        public String getProxyVersion()
        {
            // Returned unchanged if there is no executing assembly. Otherwise the file version of
            // this assembly's file is returned as text.
            String Version = "0.0.0.0";
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo fileVersion;
            if (null == assembly)
            {
                return Version;
            }
            fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location);
            Version = String.Format("{0}", fileVersion.FileVersion);
            return Version;
        }

        public String getDefaultDevice()
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            String deviceId = string.Empty;
            ArrayList objList = _mDevices.getDevices();
            foreach (Device dev in objList)
            {
                // The first device whose defaultDevice converts to true wins. If none does, an
                // empty string is returned.
                bool isDefDevice = Convert.ToBoolean(dev.defaultDevice);
                if (isDefDevice )
                {
                    deviceId = dev.machineId;
                    break;
                }
            }
            return deviceId;
        }

        public ArrayList getDevices()
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            return _mDevices.getDevices();
        }

        public String getDevicePassword( String machineId ) 
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            String mDevicePassword = string.Empty;
            ArrayList objList = _mDevices.getDevices();
            foreach (Device dev in objList)
            {
                // An unknown machineId yields an empty password rather than an error.
                if( machineId == dev.machineId )
                {
                    mDevicePassword = dev.password;
                    break;
                }

            }
            return mDevicePassword;
        }

        public void sendSyncMessage( String machineId, ref String request, ref String response )
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            // Stays 0 when no configured device matches. Otherwise it is the device's timeout
            // converted to int, which throws if that text is not a number.
            int inTimeout = 0;
            ArrayList objList = _mDevices.getDevices();
            foreach (Device dev in objList)
            {
                if( machineId == dev.machineId )
                {
                    inTimeout = Convert.ToInt32(dev.timeout);
                    break;
                }
            }

            // If no connection was opened for this machineId, nothing is sent and response is left
            // as passed in.
            if (_mConnections.ContainsKey(machineId))
            {
                _mConnections[machineId].sendReceiveData(ref request, ref response, inTimeout);
            }
        }

        public void open(OpenOptions option)
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            ArrayList objList = _mDevices.getDevices();
            // OpenSync and OpenAll both open every configured device in turn through open(String).
            // Any other option does nothing.
            switch (option)
            {
                case OpenOptions.OpenSync:
                {
                    foreach (Device dev in objList)
                    {
                        open(dev.machineId);
                    }
                }
                break;
                case OpenOptions.OpenAll:
                {
                    foreach (Device dev in objList)
                    {
                        open(dev.machineId);
                    }
                }
                break;
                default:
                {                    
                    return;    
                }
            }//switch
        }

        public void open(Boolean defaultDevice)
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            // true opens only the first default device; false opens every configured device.
            if (defaultDevice)
            {
  	            ArrayList objList = _mDevices.getDevices();
                foreach (Device dev in objList)
                {
                    bool isDefDevice = Convert.ToBoolean(dev.defaultDevice);
                    if (isDefDevice )
                    {
                        int port = Convert.ToInt32(dev.port);
                        bool isIPv6 = Convert.ToBoolean(dev.isIPV6);
                        ProxySyncConnection objConn = null;

                        bool bDone = false;
                        try
                        {
                            // A failure connecting by hostEntry is swallowed so ipAddress is tried
                            // next. Only an error from that second attempt reaches the caller.
                            objConn = new ProxySyncConnection(dev.hostEntry, port, isIPv6);
                            bDone = true;
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            if( bDone == false )
                            {
                                objConn = new ProxySyncConnection(dev.ipAddress, port, isIPv6);
                            }
                            if (objConn != null)
                            {
                                _mConnections[dev.machineId] = objConn;
                            }
                        }
                        catch (SocketException se)
                        {
                            throw se;
                        }
                        catch (Exception ex) 
                        {
                            throw ex;
                        }
                        // Stops after the first device flagged as default, so only that one gets a
                        // connection.
                        break;
                    }
                }
            }
            else
            {
                open(OpenOptions.OpenAll);
            }
        }
        
        public void open(String machineId)
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            ArrayList objList = _mDevices.getDevices();
            foreach (Device dev in objList)
            {
                // The loop continues after a match. If two devices share a machineId, both are
                // connected and the later connection stays in the dictionary.
                if (dev.machineId == machineId)
                {
                    int port = Convert.ToInt32(dev.port);
                    bool isIPv6 = Convert.ToBoolean(dev.isIPV6);
                    ProxySyncConnection objConn = null;

                    bool bDone = false;
                    try
                    {
                        objConn = new ProxySyncConnection(dev.hostEntry, port, isIPv6);
                        bDone = true;
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        if (bDone == false)
                        {
                            objConn = new ProxySyncConnection(dev.ipAddress, port, isIPv6);
                        }
                        if (objConn != null)
                        {
                            _mConnections[dev.machineId] = objConn;
                        }
                    }
                    catch (SocketException se)
                    {
                        throw se;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }

        public ProxyAsyncService openAsyncChannel(String machineId)
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            ProxyAsyncService objAsyncConn = null;
            ArrayList objList = _mDevices.getDevices();
            foreach (Device dev in objList)
            {
                if (dev.machineId == machineId)
                {
                    int asyncPort = Convert.ToInt32(dev.asyncport);
                    bool isIPv6 = Convert.ToBoolean(dev.isIPV6);

                    bool bDone = false;
                    try
                    {
                        objAsyncConn = new ProxyAsyncService(dev.hostEntry, asyncPort, isIPv6);
                        // open is inside the first try, so a failure either constructing or
                        // opening via hostEntry falls back to ipAddress.
                        objAsyncConn.open();
                        bDone = true;
                    }
                    catch (Exception )
                    {
                    }

                    try
                    {
                        if (bDone == false)
                        {
                            objAsyncConn = new ProxyAsyncService(dev.ipAddress, asyncPort, isIPv6);
                            objAsyncConn.open();
                        }
                    }
                    catch (SocketException se)
                    {
                        throw se;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    // Stored under machineId, where close() or close(machineId) can find and close
                    // it.
                    if (objAsyncConn != null)
                    {
                        _mAsynConnections[dev.machineId] = objAsyncConn;
                    }
                }
            }

            // Null when no device has this machineId.
            return objAsyncConn;
        }

        public void open(String machineId, String address, int port)
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            // An empty machineId or address, or port 0, is ignored without error. This path does
            // not consult the configuration, and it always connects with isIPv6 false.
            if (machineId == string.Empty || address == string.Empty || port == 0)
            {
                return;
            }

            ProxySyncConnection objConn = new ProxySyncConnection(address, port, false);
            if (objConn != null)
            {
                _mConnections[machineId] = objConn;
            }
        }

        public void close()
        {
            if( _mDevices == null )
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            // Every connection is closed before its dictionary is cleared. Async channels are then
            // handled the same way.
            foreach (KeyValuePair<string, ProxySyncConnection> item in _mConnections)
            {
                item.Value.close();
            }
            _mConnections.Clear();

            foreach (KeyValuePair<string, ProxyAsyncService> item in _mAsynConnections)
            {
                item.Value.close();

            }
            _mAsynConnections.Clear();
        }

        public void close(String machineId)
        {
            if (_mDevices == null)
            {
                throw new Exception(_mConfigExceptionMessage);
            }

            // Sync and async entries for this machineId are each closed and removed; a missing
            // entry is simply skipped.
            if (_mConnections.ContainsKey(machineId))
            {
                _mConnections[machineId].close();
                _mConnections.Remove(machineId);
            }

            if (_mAsynConnections.ContainsKey(machineId))
            {
                _mAsynConnections[machineId].close();
                _mAsynConnections.Remove(machineId);
            }

        }//close

        /// <summary>
        /// Appends the device, renumbers machineIndex and rewrites the config file. Nothing happens
        /// if no configuration was loaded.
        /// </summary>
        public void addDeviceConfig( Device dev )
        {
            if (_mDevices == null)
            {
                throw new Exception(_mConfigExceptionMessage);
            }
            _mDevices.addDeviceConfig(dev);
        }//addDeviceConfig

        public void updateDeviceConfig()
        {
            if (_mDevices == null)
            {
                throw new Exception(_mConfigExceptionMessage);
            }
            _mDevices.updateDeviceConfig();
        }//updateDeviceConfig

        /// <summary>
        /// The explicit static constructor stops the runtime from initializing the field early.
        /// ProxyConnector is therefore built lazily and once, on the first Instance read, with the
        /// runtime's type initialization guarding against concurrent creation.
        /// </summary>
        private class NestedProxyConnector 
        {
            static NestedProxyConnector() {}
            internal static readonly ProxyConnector instance = new ProxyConnector();
        }

    }//ProxyConnector
}//msoneproxy

/*
 * Defines the abstract meter driver and one shared static instance of it, which GetInstance builds
 * once from a MeterType and hands to every caller. The base virtual members answer with failure or
 * emptiness: false, empty strings, zero or fresh empty objects. A driver subclass therefore
 * reports nothing for any member it does not override. Each driver also owns a Logger, switched on
 * or off at construction, and WriteToLog saves after every line.
 */
using Telrino.Client.PostalMeter.Configuration;
using System;
using System.Xml.Serialization;
using Diag = System.Diagnostics;
using IO = System.IO;
using RegEx = System.Text.RegularExpressions;
using Specialized = System.Collections.Specialized;

namespace Telrino.Client.PostalMeter
{
    public abstract class MeterBase
    {
        /// <summary>
        /// The single driver shared by all callers. IsConnected only tests it for null, and
        /// UnloadMeter and CloseMeter only set it back to null.
        /// </summary>
        private static MeterBase _instance = null;
        private static object syncRoot = new Object();


        /// <summary>
        /// A folder under the machine-wide application data directory; the config file path below
        /// is built from it.
        /// </summary>
        internal static readonly string PostalMeterConfigDirectoryPath = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + @"\Pitney Bowes\msoneproxy";

        internal static readonly string PostalMeterConfigXmlPath = PostalMeterConfigDirectoryPath + @"\msoneproxy.dll.config";
        private Logger _logger;
        /// <summary>
        /// Because this constructor is private, subclasses must chain to MeterBase(bool), so every
        /// driver gets a Logger.
        /// </summary>
        private MeterBase()
        {
        }


        public MeterBase( bool logging )
        {
            _logger = new Logger();
            _logger.Enabled = logging;
        }

        public static bool IsConnected
        {
            get { return _instance != null; }
        }

        /// <summary>
        /// On the first call the driver is built from meterType; comPort is ignored for
        /// InternalTest, and an unlisted type leaves the instance null. Later calls never compare
        /// meterType with the existing driver. For DMSeries or ConnectPlus they only overwrite its
        /// MeterID with comPort. For example, a first call with DMSeries and "COM3" builds a
        /// MeterDM, and a later call with ConnectPlus and "COM4" returns that same MeterDM with
        /// MeterID "COM4".
        /// </summary>
        public static MeterBase GetInstance( Telrino.Client.PostalMeter.Configuration.MeterType meterType, string comPort, bool logging )
        {
            try
            {
                if( _instance == null )
                {
                    lock( syncRoot )
                    {
                        // Checked again under the lock, so a caller that waited here returns the
                        // driver already built.
                        if( _instance == null )
                        {
                            switch( meterType )
                            {
                                case Telrino.Client.PostalMeter.Configuration.MeterType.InternalTest:
                                    _instance = new MeterDemo( logging );
                                    break;
                                case Telrino.Client.PostalMeter.Configuration.MeterType.DMSeries:
                                    _instance = new MeterDM( comPort, logging );
                                    break;
                                case Configuration.MeterType.ConnectPlus:
                                    _instance = new MeterConnectPlus( comPort, logging );
                                    break;

                            }
                        }
                    }
                }
                else
                if( meterType == Configuration.MeterType.DMSeries ||
                   meterType == Configuration.MeterType.ConnectPlus )
                {
                    _instance.MeterID = comPort;
                }

            }
            catch( Exception )
            {
                // Any exception from building a driver or setting MeterID clears the instance, so
                // the caller gets null instead of an exception.
                MeterBase.UnloadMeter();
            }

            return _instance;
        }

        public static void UnloadMeter()
        {
            _instance = null;
        }

        public virtual MeterConnectionType ConnectionType { get; set; }

        public virtual Specialized.StringCollection AvailableMeters { get; set; }

        public virtual string State { get; set; }

        /// <summary>
        /// Unless overridden, a driver reports itself as not enabled.
        /// </summary>
        public virtual bool Enabled { get { return false; } }

        public virtual string MeterID { get; set; }

        public virtual bool InitializeMeter()
        {
            return false;
        }

        public virtual bool TripMeter( double amount )
        {
            return false;
        }

        public virtual bool SetPostage( double amount )
        {
            return false;
        }

        public virtual MeterRegister GetMeterRegisters()
        {
            return new MeterRegister();
        }

        public virtual string GetSerialNumber()
        {
            return string.Empty;
        }

        public virtual string GetPCN()
        {
            return string.Empty;
        }

        public virtual string GetBaseModel()
        {
            return string.Empty;
        }

        public virtual string GetFirmwareVersion()
        {
            return string.Empty;
        }

        public virtual string GetSMIVersion()
        {
            return string.Empty;
        }

        public virtual bool OpenBatch( double amount = 0.0 )
        {
            return false;
        }

        public virtual bool CloseBatch()
        {
            return false;
        }

        public virtual BatchStatus BatchStatus()
        {
            return new BatchStatus();
        }
        public virtual bool LockMeter()
        {
            return false;
        }

        public virtual bool UnlockMeter()
        {
            return false;
        }

        /// <summary>
        /// Unlike the other defaults, this one reports a discrepancy when a driver does not
        /// override it.
        /// </summary>
        public virtual bool IsMeterDiscrepant()
        {
            return true;
        }

        public virtual double GetMeterDiscrepancy()
        {
            return 0.0;
        }

        public virtual MeterInfo GetMeterInfo()
        {
            return default( MeterInfo );
        }

        /// <summary>
        /// The base version only clears the shared instance, so the next GetInstance builds a new
        /// driver.
        /// </summary>
        public virtual void CloseMeter()
        {
            MeterBase.UnloadMeter();
        }

        public virtual int GetBatchCount()
        {
            return 0;
        }

        public virtual double GetBatchPostage()
        {
            return 0.0;
        }

        /// <summary>
        /// The log is saved after every line, so each entry is written out before the method
        /// returns.
        /// </summary>
        public void WriteToLog( string str )
        {
            _logger.WriteLine( str );
            _logger.Save();
        }
    }
}

/*
 * Bridges HubCapp server messages to the shared postal meter driver. Each [HubCappHandler] method
 * calls MeterBase and answers with Send on success, or with Error and the exception message after
 * logging through the meter when one is held. MeterConnect loads settings, picks the driver type
 * and sends ConnectionInfo once InitializeMeter succeeds. OpenBatch sets postage, opens a batch,
 * unlocks the meter and starts polling. A one-second timer then drives MonitorBatch until a
 * timeout, CloseBatch or DisconnectMeter, and the timer object doubles as the lock that keeps
 * polling and closing apart.
 */
using HubCapp.API;
using Telrino.Client.PostalMeter.Configuration;
using System;
using HTimer = System.Timers;

namespace Telrino.Client.PostalMeter
{
    class PostalMeterConnector : HubCappConnector
    {
        /// <summary>
        /// The timer starts disabled with a 1000 ms interval. Its Enabled flag means "polling
        /// active", and only MonitorBatch turns it on. MeterType defaults to ConnectPlus, so a
        /// disconnect before any connect takes the locking branch.
        /// </summary>
        public PostalMeterConnector( HubCappServer server )
            : base( server, "ClientPostalMeter" )
        {
            Meter = null;
            MeterType = MeterType.ConnectPlus;
            BatchTimer = new HTimer.Timer();
            BatchTimer.Enabled = false;
            BatchTimer.Interval = 1000;
            BatchTimer.Elapsed += BatchTimerElapsed;
        }

        /// <summary>
        /// Settings are read fresh on each call. Only ConnectPlus unloads the shared instance
        /// first, so that driver is rebuilt with current settings; DMSeries and InternalTest reuse
        /// an existing driver. If InitializeMeter returns false, nothing is sent.
        /// </summary>
        [HubCappHandler]
        private void MeterConnect()
        {
            try
            {
                ConfigSettings settings = new ConfigSettings();
                settings.LoadFromConfig();
                MeterType meterType = settings.CurrentType;
                switch( meterType )
                {
                    case MeterType.ConnectPlus:
                        string connectionString = settings.CurrentComPort == string.Empty ? "" : settings.CurrentComPort;
                        MeterBase.UnloadMeter();
                        Meter = MeterBase.GetInstance( MeterType.ConnectPlus, connectionString, settings.CurrentLogStatus );
                        MeterType = MeterType.ConnectPlus;
                        break;
                    case MeterType.DMSeries:
                        Meter = MeterBase.GetInstance( MeterType.DMSeries, settings.CurrentComPort, settings.CurrentLogStatus );
                        // DisconnectMeter uses MeterType to decide between unlocking and locking.
                        MeterType = MeterType.DMSeries;
                        break;
                    case MeterType.InternalTest:
                        Meter = MeterBase.GetInstance( MeterType.InternalTest, settings.CurrentComPort, settings.CurrentLogStatus );
                        MeterType = MeterType.InternalTest;
                        break;
                    default:
                        // An unrecognized type reports an error and leaves Meter as it was.
                        Error( "Meter setup is required" );
                        return;
                }
                if( Meter.InitializeMeter() )
                {
                    // Each getter below queries the driver again, so model and serial are each
                    // read twice. Failures in the string getters become empty strings, while an
                    // exception from RegisterInfo reaches the catch below.
                    ConnectionInfo connectionInfo = new ConnectionInfo()
                    {
                        ModelNumber = MeterModel,
                        SerialNumber = MeterSerial,
                        DisplayName = MeterModelAndSerial,
                        Name = settings.CurrentName ?? string.Empty,
                        Location = settings.CurrentDescription ?? string.Empty,
                        SMIVersion = SMIVersion,
                        FirmwareVersion = FirmwareVersion,
                        RegisterInfo = RegisterInfo
                    };
                    Send( "MeterConnected", connectionInfo );
                }
            }

            catch( Exception err )
            {
                // The failure may come before any driver is assigned, so logging is skipped when
                // Meter is null.
                if( Meter != null )
                {
                    Meter.WriteToLog( err.ToString() );
                }

                Error( err.Message );
            }
        }

        /// <summary>
        /// "MeterDisconnected" is sent only if DisconnectMeter completes without throwing.
        /// </summary>
        [HubCappHandler]
        private void MeterDisconnect( bool isBatch )
        {
            try
            {
                DisconnectMeter( isBatch );
                Send( "MeterDisconnected", true );
            }
            catch( Exception ex )
            {
                if( Meter != null )
                {
                    Meter.WriteToLog( ex.ToString() );
                }
                Error( ex.Message );
            }
        }

        /// <summary>
        /// The driver's boolean result is sent as a normal reply even when false. An exception,
        /// including one from a missing meter, goes through Error instead.
        /// </summary>
        [HubCappHandler]
        private void LockMeter()
        {
            try
            {
                Send( "MeterLocked", Meter.LockMeter() );
            }
            catch( Exception ex )
            {
                Meter?.WriteToLog( ex.ToString() );
                Error( ex.Message );
            }
        }

        [HubCappHandler]
        private void UnlockMeter()
        {
            try
            {
                Send( "MeterUnlocked", Meter.UnlockMeter() );
            }
            catch( Exception ex )
            {
                Meter?.WriteToLog( ex.ToString() );
                Error( ex.Message );
            }
        }

        /// <summary>
        /// Reads the registers from the meter on every request rather than from a stored copy.
        /// </summary>
        [HubCappHandler]
        private void GetMeterRegisters()
        {
            try
            {
                Send( "Registers", RegisterInfo );
            }
            catch( Exception ex )
            {
                Meter?.WriteToLog( ex.ToString() );
                Error( ex.Message );
            }
        }

        [HubCappHandler]
        private void TripMeter( double meterRate )
        {
            try
            {
                Send( "MeterTripped", Meter.TripMeter( meterRate ) );
            }
            catch( Exception ex )
            {
                Meter?.WriteToLog( ex.ToString() );
                Error( ex.Message );
            }
        }

        [HubCappHandler]
        private void OpenBatch( double meterRate )
        {
            try
            {
                if( Meter == null )
                {
                    MeterConnect();
                }
                // Count and postage are read before the batch is opened, so BatchOpened carries
                // the totals from before this batch.
                BatchStatus status = new BatchStatus( Meter.GetBatchCount( ), Meter.GetBatchPostage( ) );
                // The && skips OpenBatch when SetPostage fails; if either returns false, nothing
                // is sent and no polling starts.
                if( Meter.SetPostage( meterRate ) && Meter.OpenBatch( meterRate ) )
                {
                    Meter.UnlockMeter( );
                    Send( "BatchOpened", status );

                    ConfigSettings settings = new ConfigSettings();
                    settings.LoadFromConfig( );
                    // These are reset before the first poll. BatchTimeOut is in milliseconds: a
                    // setting of 30 gives 30000, which BatchTimeOutCount reaches in 1000 ms steps.
                    LastBatchCount = 0;
                    BatchTimeOutCount = 0;
                    BatchTimeOut = settings.CurrentBatchModeTimeout * 1000;

                    // The first poll runs on this thread; later polls come from the timer, which
                    // MonitorBatch re-arms.
                    MonitorBatch( );
                }
            }
            catch( Exception ex )
            {
                Meter?.WriteToLog( ex.ToString() );
                Error( ex.Message );
            }
        }

        [HubCappHandler]
        private void CloseBatch()
        {
            try
            {
                if( Meter == null )
                {
                    MeterConnect();
                }
                // Polling stops before closing, so no tick reads a closing batch; the lock waits
                // for a poll already running.
                lock( BatchTimer )
                {
                    BatchTimer.Enabled = false;
                }
                // Final totals are read and the meter locked only when CloseBatch succeeds;
                // otherwise polling stays stopped and nothing is sent.
                if( Meter.CloseBatch() )
                {
                    BatchStatus status = new BatchStatus( Meter.GetBatchCount( ), Meter.GetBatchPostage( ) );
                    Meter.LockMeter();
                    Send( "BatchClosed", status );
                }
            }
            catch( Exception ex )
            {
                Meter?.WriteToLog( ex.ToString() );
                Error( ex.Message );
            }
        }

        /// <summary>
        /// DMSeries meters are left unlocked on disconnect, and all other types are locked. The
        /// shared instance is cleared even when no meter is held, and the next batch connects
        /// again.
        /// </summary>
        internal void DisconnectMeter( bool isBatch = true )
        {
            if( Meter != null )
            {
                if( isBatch )
                {
                    lock( BatchTimer )
                    {
                        BatchTimer.Enabled = false;
                    }
                    // The result of CloseBatch is not checked; locking or unlocking and CloseMeter
                    // follow either way.
                    Meter.CloseBatch( );
                }

                if( MeterType == MeterType.DMSeries )
                {
                    Meter.UnlockMeter();
                }
                else
                {
                    Meter.LockMeter();
                }
                Meter.CloseMeter();
            }
            MeterBase.UnloadMeter( );
            Meter = null;
        }

        /// <summary>
        /// Each poll reads the batch first; the idle counter resets whenever the piece count rises,
        /// is then tested and gains one interval. For example, a 30-second timeout fires on the
        /// 30th tick with no new pieces. The timer is re-armed only at the end, so a timeout stops
        /// polling.
        /// </summary>
        private void MonitorBatch( )
        {
            // A count at or below LastBatchCount sends no update and leaves the idle counter
            // running.
            BatchStatus status = Meter.BatchStatus( );
            if( status.Count > LastBatchCount )
            {
                Send( "BatchUpdate", status );
                LastBatchCount = status.Count;
                BatchTimeOutCount = 0;
            }

            if( BatchTimeOutCount >= BatchTimeOut )
            {
                // Returning here leaves the timer disabled, so polling ends; this method does not
                // close the batch.
                Send( "BatchTimeOut", null );
                return;
            }
            BatchTimeOutCount += (int)BatchTimer.Interval;
            BatchTimer.Enabled = true;
        }

        private void BatchTimerElapsed( object sender, HTimer.ElapsedEventArgs e )
        {
            // One poll at a time; a tick that finds polling stopped does nothing. Disabled first so
            // no new tick fires while this poll runs.
            lock( BatchTimer )
            {
                if( !BatchTimer.Enabled )
                {
                    return;
                }
                BatchTimer.Enabled = false;
                MonitorBatch( );
            }
        }

        /// <summary>
        /// A null reading yields all-empty fields. Exceptions from GetMeterRegisters are not caught
        /// here and reach the calling handler.
        /// </summary>
        private RegisterInfo RegisterInfo
        {
            get
            {
                MeterRegister reading = Meter.GetMeterRegisters();
                return new RegisterInfo()
                {
                    AscendingRegister = reading != null ? reading.Ascending.ToString() : string.Empty,
                    DescendingRegister = reading != null ? reading.Descending.ToString() : string.Empty,
                    ControlSum = reading != null ? reading.ControlSum.ToString() : string.Empty,
                    PieceCount = reading != null ? reading.PieceCount.ToString() : string.Empty,
                };
            }
        }

        private string MeterModel
        {
            get
            {
                try
                {
                    return Meter.GetBaseModel();
                }
                catch( Exception ex )
                {
                    Meter.WriteToLog(ex.ToString( ));
                }
                return string.Empty;
            }
        }

        private string MeterSerial
        {
            get
            {
                try
                {
                    return Meter.GetSerialNumber();
                }
                catch( Exception ex )
                {
                    Meter.WriteToLog( ex.ToString( ) );
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Model and serial are joined by three HTML non-breaking-space entities. A failure is
        /// swallowed without logging and gives an empty string.
        /// </summary>
        private string MeterModelAndSerial
        {
            get
            {
                try
                {
                    return string.Format( "{0}&nbsp;&nbsp;&nbsp;{1}", Meter.GetBaseModel( ), Meter.GetSerialNumber( ) );
                }
                catch( Exception )
                {
                }
                return string.Empty;
            }
        }

        private string SMIVersion
        {
            get
            {
                try
                {
                    return Meter.GetSMIVersion();
                }
                catch( Exception ex )
                {
                    Meter.WriteToLog( ex.ToString( ) );
                }
                return string.Empty;
            }
        }

        private string FirmwareVersion
        {
            get
            {
                try
                {
                    return Meter.GetFirmwareVersion();
                }
                catch( Exception ex )
                {
                    Meter.WriteToLog( ex.ToString( ) );
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// After a connect this holds the same driver as the shared MeterBase instance;
        /// DisconnectMeter clears both.
        /// </summary>
        private MeterBase Meter
        {
            get;
            set;
        }

        private MeterType MeterType
        {
            get;
            set;
        }

        private HTimer.Timer BatchTimer
        {
            get;
            set;
        }

        /// <summary>
        /// Milliseconds polled since the last rise in piece count, stepped by the timer interval.
        /// </summary>
        private int BatchTimeOutCount
        {
            get;
            set;
        }

        private int BatchTimeOut
        {
            get;
            set;
        }

        /// <summary>
        /// The highest piece count reported in the current batch; OpenBatch resets it to zero.
        /// </summary>
        private int LastBatchCount
        {
            get;
            set;
        }
    }
}

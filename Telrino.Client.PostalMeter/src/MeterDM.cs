/*
 * Adapts the MeterBase calls to an IComMeter library object. The constructor chooses USB or serial
 * from the port string and creates the library object. InitializeMeter must run next to open the
 * connection. The public operations then each log before and after their library call through
 * WriteToLog. CloseMeter disposes the object and clears the shared instance held by MeterBase.
 * Most operations send any library exception into ProcessException, which always throws a
 * MeterException, so a failed call never returns its default value. This symbol has to be defined
 * before the using directives because the SuppressMessage attribute on the constructor is
 * conditional on it.
 */
#define CODE_ANALYSIS
using ELDALIA.PM.Meter;
using Telrino.Client.PostalMeter.Configuration;
using System;
using Diag = System.Diagnostics;


namespace Telrino.Client.PostalMeter
{
    /// <summary>
    /// Driver for meters reached through IComMeter. Almost every public call sends library
    /// exceptions through ProcessException, so callers see a MeterException instead.
    /// IsMeterDiscrepant, GetMeterDiscrepancy and GetMeterInfo are the exceptions: they let library
    /// exceptions pass through unchanged.
    /// </summary>
    public class MeterDM : MeterBase
    {
        /// <summary>
        /// Set by the constructor and later through MeterID, which GetInstance uses on an existing
        /// driver. InitializeMeter reads it only when it opens a connection, so a later change
        /// matters only at the next open.
        /// </summary>
        string _port;
        private IComMeter _meter;
        /// <summary>
        /// Used only by the serial open in InitializeMeter. Nothing in this class changes it.
        /// </summary>
        private int _baud = 9600;
        /// <summary>
        /// The largest amount sent in one library TripMeter call. TripMeter splits anything above
        /// it into several calls.
        /// </summary>
        private double _maxTrip = 99.99;
        /// <summary>
        /// InitializeMeter switches on this value. It can be changed by the constructor or by the
        /// ConnectionType setter.
        /// </summary>
        private MeterConnectionType _connType = MeterConnectionType.USB;

        #region Constructors

        /// <summary>
        /// The library object created in the constructor is kept in _meter rather than disposed
        /// there. CloseMeter is the method that disposes it.
        /// </summary>
        [Diag.CodeAnalysis.SuppressMessage( "Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Disposed in Close Method" )]
        public MeterDM( string comPort, bool logging ) : base( logging )
        {
            // The same value names the serial port and is also passed to OpenUSB as the USB
            // identifier.
            _port = comPort;
            // A non-empty port selects serial. Null or empty keeps the USB default.
            if( !string.IsNullOrEmpty( comPort ) )
            {
                _connType = MeterConnectionType.Serial;
            }
            // Created here but not opened. Until InitializeMeter succeeds, calls reach a meter
            // whose state is Closed.
            _meter = new ComMeter();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting this after construction has effect only on the next InitializeMeter call,
        /// because that is the only place it is read.
        /// </summary>
        public override MeterConnectionType ConnectionType
        {
            get { return _connType; }
            set { _connType = value; }
        }

        /// <summary>
        /// Only the getter is overridden, so a value assigned to State goes to the base property
        /// and never changes what this getter returns. The read goes straight to the library with
        /// no exception wrapping.
        /// </summary>
        public override string State
        {
            get { return _meter.State.ToString(); }
        }

        /// <summary>
        /// Read directly from the library object, with no logging or exception wrapping.
        /// </summary>
        public override bool Enabled
        {
            get { return _meter.Enabled; }
        }

        /// <summary>
        /// Reads and writes the same field that the constructor set from comPort.
        /// </summary>
        public override string MeterID
        {
            get { return _port; }
            set { _port = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the library, then opens the connection chosen in the constructor. A meter
        /// whose state is not Closed is taken as already open and counts as success. Any connection
        /// type other than USB or Serial leaves the result false.
        /// </summary>
        public override bool InitializeMeter()
        {
            var success = false;
            try
            {
                // The log shows a masked placeholder rather than the value passed to Initialize.
                WriteToLog( "Calling Initialize(\"****\")" );
                // Initialize runs on every InitializeMeter call, before the state check below.
                _meter.Initialize( "METER-LICENSE-KEY" );
                WriteToLog( "Initialize completed" );
                switch( _connType )
                {
                    case MeterConnectionType.USB:
                        WriteToLog( string.Format( "Calling OpenUSB({0})", _port ) );
                        // OpenUSB runs only when the state is Closed. For example, a second
                        // InitializeMeter call on an open meter returns true without reopening.
                        success = _meter.State == MeterState.Closed ? _meter.OpenUSB( _port ) : true;
                        WriteToLog( string.Format( "OpenUSB returned '{0}'", success ) );
                        break;
                    case MeterConnectionType.Serial:
                        WriteToLog( string.Format( "Calling OpenSerial({0}, {1})", _port, _baud ) );
                        // Same rule as the USB case. The baud rate is always the fixed _baud
                        // value.
                        success = _meter.State == MeterState.Closed ? _meter.OpenSerial( _port, _baud ) : true;
                        WriteToLog( string.Format( "OpenSerial returned '{0}'", success ) );
                        break;
                }
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            // This line is reached only when no exception occurred. It returns the open result,
            // the true for an already open meter, or false when _connType matched neither case.
            return success;
        }

        public override bool SetPostage( double amount )
        {
            var status = false;

            try
            {
                // The library call returns nothing that is checked here, so success means only
                // that no exception was thrown.
                _meter.SetPostage( amount );

                status = true;
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }

            return status;
        }

        /// <summary>
        /// Trips the meter in chunks of at most _maxTrip. For example, 250.00 becomes 99.99, then
        /// 99.99, then 50.02. Only the result of the last TripMeter call is returned.
        /// </summary>
        public override bool TripMeter( double amount )
        {
            var status = false;
            var finished = false;
            double remainingAmount = amount;

            try
            {
                // Registers are reset before tripping. Their result is only logged and does not
                // stop the trip.
                WriteToLog( "Calling ResetRegisters()" );
                bool registersReset = _meter.ResetRegisters();
                WriteToLog( string.Format( "ResetRegisters returned '{0}'", registersReset ) );
                do
                {
                    // The comparison is strict, so exactly 99.99 goes out in a single call. A zero
                    // or negative amount also makes one TripMeter call with that amount.
                    if( remainingAmount > _maxTrip )
                    {
                        // The remainder is reduced before the chunk is sent. Because it is a
                        // double, rounding error can carry into the last amount and into the log.
                        remainingAmount = remainingAmount - _maxTrip;
                        WriteToLog( string.Format( "Calling TripMeter({0})", _maxTrip ) );
                        // A false result does not stop the loop. The next chunk is still sent, and
                        // each later result overwrites status.
                        status = _meter.TripMeter( _maxTrip );
                        WriteToLog( string.Format( "TripMeter returned '{0}'", status ) );
                    }
                    else
                    {
                        WriteToLog( string.Format( "Calling TripMeter({0})", remainingAmount ) );
                        status = _meter.TripMeter( remainingAmount );
                        WriteToLog( string.Format( "TripMeter returned '{0}'", status ) );
                        finished = true;
                    }
                }
                while( !finished );
                // Enable the meter after trip
                _meter.EnableMeter();
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }

            // Only the outcome of the final chunk is returned. An earlier chunk that returned
            // false is not reflected here.
            return status;
        }

        /// <summary>
        /// Resets the registers first, then reads all four values from the meter.
        /// </summary>
        public override MeterRegister GetMeterRegisters()
        {
            MeterRegister results = new MeterRegister();
            try
            {
                WriteToLog( "Calling ResetRegisters()" );
                // As in TripMeter, a false result is only logged, and the reads still go ahead.
                bool registersReset = _meter.ResetRegisters();
                WriteToLog( string.Format( "ResetRegisters returned '{0}'", registersReset ) );
                // The four values are separate library reads. If any read throws, ProcessException
                // rethrows, so a partly filled result is never returned.
                results.Ascending = _meter.AscendingRegister;
                results.Descending = _meter.DescendingRegister;
                results.ControlSum = _meter.ControlSum;
                results.PieceCount = _meter.PieceCount;
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            return results;
        }

        public override string GetSerialNumber()
        {
            // The empty string is only a starting value. A library failure throws through
            // ProcessException instead, and the same holds for the other getters below.
            var serialNumber = string.Empty;
            try
            {
                WriteToLog( "Calling RequestSerialNumber()" );
                serialNumber = _meter.RequestSerialNumber();
                WriteToLog( string.Format( "RequestSerialNumber returned '{0}'", serialNumber ) );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            return serialNumber;
        }

        public override string GetPCN()
        {
            var pcn = string.Empty;
            try
            {
                WriteToLog( "Calling RequestPCN()" );
                pcn = _meter.RequestPCN();
                WriteToLog( string.Format( "RequestPCN returned '{0}'", pcn ) );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            return pcn;
        }

        public override string GetBaseModel()
        {
            var baseModel = string.Empty;
            try
            {
                WriteToLog( "Calling RequestBaseModel()" );
                baseModel = _meter.RequestBaseModel();
                WriteToLog( string.Format( "RequestBaseModel returned '{0}'", baseModel ) );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            return baseModel;
        }

        public override string GetFirmwareVersion()
        {
            var firmwareVersion = string.Empty;
            try
            {
                WriteToLog( "Calling RequestFirmwareVersion()" );
                firmwareVersion = _meter.RequestFirmwareVersion();
                WriteToLog( string.Format( "RequestFirmwareVersion returned '{0}'", firmwareVersion ) );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            return firmwareVersion;
        }

        public override string GetSMIVersion()
        {
            var version = string.Empty;
            try
            {
                WriteToLog( "Accessing property: AssemblyVersion" );
                // Unlike the other getters, this reads a library property rather than calling a
                // Request method.
                version = _meter.AssemblyVersion;
                WriteToLog( string.Format( "AssemblyVersion equals '{0}'", version ) );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            return version;
        }

        /// <summary>
        /// An amount of zero or less opens a batch without postage.
        /// </summary>
        public override bool OpenBatch( double amount = 0 )
        {
            var success = false;
            try
            {
                // For example, 0 or -5 opens a batch without postage, while 0.01 calls OpenBatch
                // with that amount.
                if( amount <= 0 )
                {
                    WriteToLog( "Calling OpenBatchWithoutPostage" );
                    success = _meter.OpenBatchWithoutPostage();
                    WriteToLog( string.Format( "OpenBatchWithoutPostage returned '{0}'", success ) );
                }
                else
                {
                    WriteToLog( "Calling OpenBatch" );
                    success = _meter.OpenBatch( amount );
                    WriteToLog( string.Format( "OpenBatch returned '{0}'", success ) );
                }
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }

            return success;
        }

        public override bool CloseBatch()
        {
            var success = false;
            try
            {
                WriteToLog( "Calling CloseBatch" );
                success = _meter.CloseBatch();
                WriteToLog( string.Format( "CloseBatch returned '{0}'", success ) );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }

            return success;
        }

        public override BatchStatus BatchStatus()
        {
            // The default status is kept only for the compiler's definite assignment. On failure
            // ProcessException throws before it could be returned.
            BatchStatus status = new BatchStatus();
            int batchCount = 0;
            double batchPostage = 0.0;

            try
            {
                // Logged before the call, so this line always shows the initial zeros.
                WriteToLog( string.Format( "Calling BatchStatus(ref {0}, ref {1})", batchCount, batchPostage ) );
                // The library fills both values through the ref parameters, and the log line after
                // the call shows them.
                _meter.BatchStatus( ref batchCount, ref batchPostage );
                WriteToLog( string.Format( "BatchStatus returned ('{0}', '{1}')", batchCount, batchPostage ) );
                status = new BatchStatus( batchCount, batchPostage );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }

            return status;
        }

        public override int GetBatchCount()
        {
            int batchCount = 0;
            try
            {
                WriteToLog( "Calling GetBatchCount()" );
                // The log names this method, but the library call made is RequestBatchCount. The
                // same holds for GetBatchPostage below.
                batchCount = _meter.RequestBatchCount();
                WriteToLog( string.Format( "GetBatchCount returned '{0}'", batchCount ) );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }

            return batchCount;
        }

        public override double GetBatchPostage()
        {
            double batchPostage = 0.0;
            try
            {
                WriteToLog( "Calling GetBatchPostage()" );
                batchPostage = _meter.RequestBatchPostage();
                WriteToLog( string.Format( "GetBatchPostage returned '{0}'", batchPostage ) );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }

            return batchPostage;
        }
        #endregion

        public override bool LockMeter()
        {
            try
            {
                WriteToLog( "Calling DisableMeter()" );
                // DisableMeter is the library call behind LockMeter, and its result is returned
                // from inside the try block.
                var success = _meter.DisableMeter();
                WriteToLog( string.Format( "DisableMeter returned '{0}'", success ) );
                return success;
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            // ProcessException always throws, so this return is not reached in practice. The
            // language requires every path to return a value.
            return false;
        }

        public override bool UnlockMeter()
        {
            try
            {
                WriteToLog( "Calling EnableMeter()" );
                // EnableMeter is the library call behind UnlockMeter. TripMeter also calls it
                // after tripping.
                var success = _meter.EnableMeter();
                WriteToLog( string.Format( "EnableMeter returned '{0}'", success ) );
                return success;
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            return false;
        }

        /// <summary>
        /// There is no exception wrapping here. The result comes from the state read after the
        /// check.
        /// </summary>
        public override bool IsMeterDiscrepant()
        {
            WriteToLog( "Calling CheckForDiscrepancy()" );
            // Its return value is ignored. State is read twice, once for the log and once for the
            // result, and each read asks the library again.
            _meter.CheckForDiscrepancy();
            WriteToLog( string.Format( "After CheckForDiscrepancy the eter state equals '{0}'", _meter.State ) );
            return ( _meter.State == MeterState.Discrepant );
        }

        public override double GetMeterDiscrepancy()
        {
            WriteToLog( "Acessing property: Discrepancy" );
            // There is no exception wrapping here, so library exceptions reach the caller
            // unchanged.
            var discrepancy = _meter.Discrepancy;
            WriteToLog( string.Format( "Discrepancy equals '{0}'", discrepancy ) );
            return discrepancy;
        }

        /// <summary>
        /// Three separate meter requests are made, with no logging or exception wrapping.
        /// </summary>
        public override MeterInfo GetMeterInfo()
        {
            // The three requests run in initializer order: PCN, serial number, then firmware. The
            // first one that throws stops the rest.
            return new MeterInfo()
            {
                PCN = _meter.RequestPCN(),
                SerialNumber = _meter.RequestSerialNumber(),
                FirmwareVersion = _meter.RequestFirmwareVersion()
            };
        }

        /// <summary>
        /// Disposes the library meter and drops the reference. The finally block clears the shared
        /// instance even if Dispose throws.
        /// </summary>
        public override void CloseMeter()
        {
            try
            {
                WriteToLog( "Calling Dispose()" );
                // If Dispose throws, _meter keeps its reference and ProcessException throws a
                // MeterException, which leaves after the finally block runs.
                _meter.Dispose();
                _meter = null;
                WriteToLog( "Dispose completed" );
            }
            catch( Exception ex )
            {
                ProcessException( ex );
            }
            finally
            {
                // This drops the shared instance, so the next GetInstance call builds a new
                // driver.
                base.CloseMeter();
            }
        }

        /// <summary>
        /// Always throws, so the default values the callers return after catching are never reached
        /// by this path. The listed library exceptions become retryable, and the three discrepancy
        /// types are also flagged discrepant. Any other exception becomes a plain, non-retryable
        /// MeterException.
        /// </summary>
        private void ProcessException( Exception ex )
        {
            // The exception's ToString output, stack trace included, is written to the log before
            // it is replaced.
            WriteToLog( string.Format( "Caught Exception thrown by meter interface\n\n{0}", ex ) );
            // The types are tested in order and the first match throws. If any listed type derives
            // from an earlier one, the earlier check decides its flags.
            var msgEx = ex as CommandFailedException;
            if( msgEx != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var tripEx = ex as FailureToTripException;
            if( tripEx != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var imprSetValEx = ex as ImproperSetValueException;
            if( imprSetValEx != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var mtrNotCorrectEx = ex as MeterStateNotCorrectException;
            if( mtrNotCorrectEx != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var bchNotClearEx = ex as BatchNotClearedException;
            if( bchNotClearEx != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var checkDateEx = ex as CheckDateException;
            if( checkDateEx != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var insufficientFundEx = ex as InsufficientFundsException;
            if( insufficientFundEx != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var sevmodeEx = ex as ServiceModeException;
            if( sevmodeEx != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var fatalErrEx = ex as FatalErrorException;
            if( fatalErrEx != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var inspDueErr = ex as InspectionsDueException;
            if( inspDueErr != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var procErr = ex as ProceduralErrorException;
            if( procErr != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var dateDuckErr = ex as DateDuckedException;
            if( dateDuckErr != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var mtrNotAvailErr = ex as MeterNotAvailableException;
            if( mtrNotAvailErr != null )
            {
                throw new MeterException( ex.Message, true );
            }
            var sernoDiscErr = ex as SerialNumberDiscrepancyException;
            if( sernoDiscErr != null )
            {
                // The third argument is passed only for this type and the next two discrepancy
                // types.
                throw new MeterException( ex.Message, true, true );
            }
            var ctlSumDiscErr = ex as ControlSumDiscrepancyException;
            if( ctlSumDiscErr != null )
            {
                throw new MeterException( ex.Message, true, true );
            }
            var discErr = ex as DiscrepancyException;
            if( discErr != null )
            {
                throw new MeterException( ex.Message, true, true );
            }
            // Only the message is carried into the new exception. The original exception survives
            // only in the log line written above.
            throw new MeterException( ex.Message );
        }
    }
}

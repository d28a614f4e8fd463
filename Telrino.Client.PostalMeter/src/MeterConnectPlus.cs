/*
 * Drives one meter through the MS1 IMS1Meter interface, implementing the MeterBase operations by
 * calling the meter and logging before and after each call. Callers run InitializeMeter first,
 * which initializes the library from the configured XML path and opens the chosen or default
 * meter, then trip, batch or register operations, and CloseMeter last, which disposes the meter.
 * Exceptions caught in most methods go through ProcessException, which always throws a
 * MeterException, so those methods return true or a value on success and throw on failure rather
 * than returning false.
 */
namespace Telrino.Client.PostalMeter
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Xml;
    using Configuration;
    using PB.MS1.Meter;

    public class MeterConnectPlus:MeterBase
    {
        /// <summary>
        /// Created in the constructor and set to null by CloseMeter, so no other method can be used
        /// after CloseMeter.
        /// </summary>
        private IMS1Meter _meter;
        private string _meterID;
        /// <summary>
        /// Largest amount passed to one PrintTape call; TripMeter splits bigger amounts into pieces
        /// of this size.
        /// </summary>
        private double _maxTrip = 99.99;
        /// <summary>
        /// Rebuilt on every AvailableMeters read, which InitializeMeter uses to choose between Open
        /// and OpenDefault.
        /// </summary>
        private StringCollection _meters;
        /// <summary>
        /// Defaults to IP, the only connection type for which InitializeMeter opens a meter.
        /// </summary>
        private MeterConnectionType _connType = MeterConnectionType.IP;

        public MeterConnectPlus(string meterID, bool logging):
            base(logging)
        {
            _meter = new ComMeter();
            _meterID = meterID;
        }

        public override MeterConnectionType ConnectionType
        {
            get
            {
                return _connType;
            }
            set
            {
                _connType = value;
            }
        }

        public override string State
        {
            // Reads the library's state on every access and returns the enum name as text.
            get { return _meter.State.ToString(); }
        }

        public override string  MeterID
        {
            get
            {
                return _meterID;
            }
            set
            {
                _meterID = value;
            }
        } 
        
        /// <summary>
        /// Lists the machineId attribute of each device element in the configuration XML; a missing
        /// file yields an empty list, and a device element without machineId raises an exception
        /// that ProcessException turns into a MeterException.
        /// </summary>
        public override StringCollection AvailableMeters
        {
            get
            {
                _meters = new StringCollection();

                try
                {
                    WriteToLog("Calling AvailableMeters");

                    if (File.Exists(PostalMeterConfigXmlPath))
                    {
                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.Load(PostalMeterConfigXmlPath);

                        foreach (XmlNode node in xmldoc.SelectNodes("/configuration/devices/device"))
                        {
                            _meters.Add(node.Attributes["machineId"].Value);
                        }
                    }
                    WriteToLog(String.Format("AvailableMeters returned '{0}' meter(s)", _meters.Count));

                }
                catch (CommandFailedException)
                {
                    //Can be thrown if this device does not support AvailableMeters
                }
                catch (Exception ex)
                {
                    ProcessException(ex);
                }
                finally
                {
                }

                // After a swallowed CommandFailedException this holds whatever ids were added
                // before it, possibly none.
                return _meters;
            }
        }

        #region Method

        /// <summary>
        /// Returns true only for an IP connection that was opened; for any other connection type
        /// Initialize still runs but no meter is opened and the result is false.
        /// </summary>
        public override bool InitializeMeter()
        {
            bool status = false;
            try
            {
                WriteToLog(String.Format("Calling Initialize(\"{0}\")", PostalMeterConfigXmlPath));
                _meter.Initialize(PostalMeterConfigXmlPath);
                WriteToLog("Initialize completed");

                switch (_connType)
                {
                    case MeterConnectionType.IP:
                        _meters = new StringCollection();
                        // The configured id is looked up in the device list: with devices A and B
                        // and _meterID B, Open("B") is used, while _meterID C falls back to
                        // OpenDefault.
                        _meters = AvailableMeters;

                        if (_meters.Contains(_meterID))
                        {
                            WriteToLog(string.Format("Calling Open(\"{0}\")", _meterID));
                            // Open is skipped when the meter is not Closed, so calling
                            // InitializeMeter on an already open meter keeps the current
                            // connection and still returns true.
                            if (_meter.State == MeterState.Closed)
                            {
                                _meter.Open(_meterID);
                            }
                            WriteToLog(string.Format("Open completed", _meterID));
                        }
                        else
                        {
                            WriteToLog("Calling OpenDefault()");
                            if (_meter.State == MeterState.Closed)
                            { 
                                _meter.OpenDefault();
                            }
                            WriteToLog("OpenDefault completed");
                        }
                        status = true;
                        break;
                }
            }
            catch (CommandFailedException ex)
            {
                ProcessException(ex);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }

            return status;
        }

        /// <summary>
        /// Passes the amount straight to the library with no logging or range check here.
        /// </summary>
        public override bool SetPostage(double amount)
        {
            bool status = false;

            try
            {
                _meter.SetPostage(amount);
                status = true;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }

            return status;
        }

        /// <summary>
        /// Resets registers, prints the amount as one or more tapes of at most _maxTrip each, then
        /// locks spending. For 250: 99.99 leaves 150.01, 99.99 leaves about 50.02, and a last tape
        /// prints the remainder; floating-point subtraction can leave a tiny error in it. An amount
        /// of 0 or less prints a single tape of that amount.
        /// </summary>
        public override bool TripMeter(double amount)
        {
            bool status = false;
            bool finished = false;
            double amountLeft = amount;

            try
            {
                WriteToLog("Calling ResetRegisters()");
                _meter.ResetRegisters();
                WriteToLog("ResetRegisters completed");

                do
                {
                    if (amountLeft > _maxTrip)
                    {
                        amountLeft = amountLeft - _maxTrip;
                        WriteToLog(String.Format("Calling PrintTape(JobTypes.useCurrent, {0}, 1))", _maxTrip));
                        _meter.PrintTape(JobTypes.useCurrent, _maxTrip, 1);
                        status = true;
                        WriteToLog("PrintTape completed");
                    }
                    else
                    {
                        WriteToLog(String.Format("Calling PrintTape(JobTypes.useCurrent, {0}, 1))", amountLeft));
                        _meter.PrintTape(JobTypes.useCurrent, amountLeft, 1);
                        status = true;
                        finished = true;
                        WriteToLog("PrintTape completed");
                    }
                }
                while(!finished);

                WriteToLog("Calling DisableMeter(LockStates.lockspend)");
                _meter.DisableMeter(LockStates.lockspend);
                WriteToLog("DisableMeter completed");
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {   
            }

            // Reached only when the try block completed, since ProcessException always throws; it
            // re-enables the meter right after the lockspend disable above, and an exception here
            // is not converted.
            _meter.EnableMeter();

            return status;
        }

        /// <summary>
        /// Calls ResetRegisters before reading the four register values, the same call TripMeter
        /// makes first.
        /// </summary>
        public override MeterRegister GetMeterRegisters()
        {
            MeterRegister mr = new MeterRegister ();
            try
            {
                WriteToLog("Calling ResetRegisters()");
                _meter.ResetRegisters();
                WriteToLog("ResetRegisters completed");

                mr.Ascending= _meter.AscendingRegister;
                mr.Descending = _meter.DescendingRegister;
                mr.ControlSum = _meter.ControlSum;
                mr.PieceCount = _meter.PieceCount;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }
            return mr;
        }

        public override string GetSerialNumber()
        {
            string serialNumber = string.Empty;
            try
            {
                WriteToLog("Calling RequestSerialNumber()");
                serialNumber = _meter.RequestSerialNumber();
                WriteToLog(String.Format("RequestSerialNumber returned '{0}'", serialNumber));
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {   
            }

            return serialNumber;
        }

        public override string GetPCN()
        {
            string pcn = string.Empty;

            try
            {
                WriteToLog("Calling RequestPCN()");
                pcn = _meter.RequestPCN();
                WriteToLog(String.Format("RequestPCN returned '{0}'", pcn));
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }

            return pcn;
        }

        /// <summary>
        /// Returns the fixed text "Connect+" without asking the meter.
        /// </summary>
        public override string GetBaseModel()
        {
            string model = string.Empty;

            try
            {
                model = "Connect+";
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }

            return model;
        }

        /// <summary>
        /// This and GetSMIVersion both return _meter.AssemblyVersion through the AssemblyVersion
        /// helper, so they give the same text.
        /// </summary>
        public override string GetFirmwareVersion()
        {
            return AssemblyVersion();
        }

        public override string GetSMIVersion()
        {
            return AssemblyVersion();
        }

        /// <summary>
        /// The default amount of 0 is passed on unchanged together with JobTypes.useCurrent.
        /// </summary>
        public override bool OpenBatch(double amount = 0)
        {
            bool status = false;

            try
            {
                WriteToLog(String.Format("Calling OpenBatch(JobTypes.useCurrent, {0})", amount));
                _meter.OpenBatch(JobTypes.useCurrent, amount);
                status = true;
                WriteToLog("OpenBatch completed");
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }

            return status;
        }

        public override bool CloseBatch()
        {
            bool status = false;

            try
            {
                WriteToLog("Calling CloseBatch");
                _meter.CloseBatch();
                status = true;
                WriteToLog("CloseBatch completed");
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {   
            }

            return status;
        }

        /// <summary>
        /// count and postage start at 0 and are filled by reference by the library, so the log line
        /// before the call always prints 0 and 0.
        /// </summary>
        public override BatchStatus BatchStatus()
        {
            BatchStatus batchStatus = new BatchStatus();
            int count = 0;
            double postage = 0;

            try
            {
                WriteToLog(String.Format("Calling BatchStatus(ref {0}, ref {1})", count, postage));
                _meter.BatchStatus(ref count, ref postage);
                WriteToLog(String.Format("BatchStatus returned ('{0}', '{1}')", count, postage));
                batchStatus = new BatchStatus(count, postage);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }

            return batchStatus;
        }

        /// <summary>
        /// Reads PieceCount directly, without the ResetRegisters call GetMeterRegisters makes
        /// first; the logged name is GetBatchCount though the library access is a property read.
        /// </summary>
        public override int GetBatchCount()
        {
            int batchCount = 0;

            try
            {
                WriteToLog("Calling GetBatchCount()");
                batchCount = _meter.PieceCount;
                WriteToLog(String.Format("GetBatchCount returned '{0}'", batchCount));
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }

            return batchCount;
        }

        /// <summary>
        /// Batch postage is taken from the ascending register, again without a register reset.
        /// </summary>
        public override double GetBatchPostage()
        {
            double batchPostage = 0;

            try
            {
                WriteToLog("Calling GetBatchPostage()");
                batchPostage = _meter.AscendingRegister;
                WriteToLog(String.Format("GetBatchPostage returned '{0}'", batchPostage));

            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }
            return batchPostage;
        }

        /// <summary>
        /// LockMeter and UnlockMeter are standalone forms of the disable and enable steps that end
        /// TripMeter.
        /// </summary>
        public override bool LockMeter()
        {
            try
            {
                WriteToLog("Calling DisableMeter(LockStates.lockspend)");
                _meter.DisableMeter(LockStates.lockspend);
                WriteToLog("DisableMeter completed");
                return true;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }

            return false;
        }

        public override bool UnlockMeter()
        {
            try
            {
                WriteToLog("Calling EnableMeter()");
                _meter.EnableMeter();
                WriteToLog("EnableMeter completed");
                return true;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }

            return false;
        }

        /// <summary>
        /// This and the next two methods have no catch, so library exceptions reach the caller
        /// unconverted instead of as MeterException.
        /// </summary>
        public override bool IsMeterDiscrepant()
        {
            WriteToLog("Calling CheckForDiscrepancy()");
            _meter.CheckForDiscrepancy();
            WriteToLog(String.Format("After CheckForDiscrepancy the meter state equals '{0}'", _meter.State));
            return (_meter.State == MeterState.Discrepant);
        }

        public override double GetMeterDiscrepancy()
        {
            WriteToLog("Acessing property: Discrepancy");
            double discrep = _meter.Discrepancy;
            WriteToLog(String.Format("Discrepancy equals '{0}'", discrep));
            return discrep;
        }

        /// <summary>
        /// Queries the meter twice, for PCN and then serial number, and fills only these three
        /// MeterInfo fields.
        /// </summary>
        public override MeterInfo GetMeterInfo()
        {
            MeterInfo meterInfo = new MeterInfo ();
            meterInfo.PCN = _meter.RequestPCN();
            meterInfo.SerialNumber = _meter.RequestSerialNumber();
            meterInfo.FirmwareVersion = _meter.AssemblyVersion;
            return meterInfo;
        }

        /// <summary>
        /// Disposes and clears the library object, then runs the base cleanup in finally, even when
        /// Dispose fails and ProcessException throws.
        /// </summary>
        public override void CloseMeter()
        {
            try
            {
                WriteToLog("Calling Dispose()");
                _meter.Dispose();
                _meter = null;
                WriteToLog("Dispose completed");
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
                base.CloseMeter();
            }
        }
        #endregion

        #region Internal Helper Methods

        /// <summary>
        /// Logs the full exception, then always throws a MeterException with the original message:
        /// the three discrepancy types use the three-argument form, MeterStateNotCorrectException
        /// passes false, the other listed library types pass true, and anything else uses the
        /// message-only form. The original exception is not attached, so its stack trace survives
        /// only in the log.
        /// </summary>
        private void ProcessException(Exception ex)
        {
            
            WriteToLog(String.Format("Caught Exception thrown by meter interface\n\n{0}", ex));
            if (ex is InitializationFailureException)
            {
                throw new MeterException(ex.Message, true);
            }
            if (ex is MeterNotAvailableException)
            {
                throw new MeterException(ex.Message, true);
            }
            if (ex is CommandFailedException)
            {
                throw new MeterException(ex.Message, true);
            }
            if (ex is ShutdownFailureException)
            {
                throw new MeterException(ex.Message, true);
            }
            if (ex is SerialNumberDiscrepancyException)
            {
                throw new MeterException(ex.Message, true, true);
            }
            if (ex is ControlSumDiscrepancyException)
            {
                throw new MeterException(ex.Message, true, true);
            }
            if (ex is DiscrepancyException)
            {
                throw new MeterException(ex.Message, true, true);
            }
            if (ex is ImproperSetValueException)
            {
                throw new MeterException(ex.Message, true);
            }
            if (ex is MeterStateNotCorrectException)
            {
                throw new MeterException(ex.Message, false);
            }
            if (ex is MeterErrorConditionException)
            {
                throw new MeterException(ex.Message, true);
            }
            else
            {
                throw new MeterException(ex.Message);
            }
        }

        /// <summary>
        /// Shared by GetFirmwareVersion and GetSMIVersion; logs and returns the library's
        /// AssemblyVersion text.
        /// </summary>
        private string AssemblyVersion()
        {
            string assemblyVersion = string.Empty;
            try
            {
                WriteToLog("Acessing property: AssemblyVersion");
                assemblyVersion = _meter.AssemblyVersion;
                WriteToLog(String.Format("AssemblyVersion equals '{0}'", assemblyVersion));
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
            }

            return assemblyVersion;
        }


        #endregion
    }
}

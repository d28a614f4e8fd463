/*
 * Simulates a postal meter entirely in memory: the constructor seeds fixed identity strings and
 * registers, and each MeterBase operation reads or updates those private properties instead of
 * calling a device. Trips move the ascending and descending registers and the piece count, while
 * BatchStatus polls grow a separate batch counter that OpenBatch and CloseBatch reset to zero. No
 * method checks call order or the lock flag, so any operation works before InitializeMeter or
 * after CloseMeter. The only outside dependency is the base class WriteToLog.
 */
namespace Telrino.Client.PostalMeter
{
    using Configuration;
    using System;

    /// <summary>
    /// Simulated meter used when no hardware is present. It keeps registers in memory, logs the
    /// same call names as the real meter so logs look alike, and reports success from every
    /// operation.
    /// </summary>
    public class MeterDemo:MeterBase
    {
        /// <summary>
        /// Private auto-properties hold the simulated state; the identity values are set only in
        /// the constructor and nothing changes them afterwards.
        /// </summary>
        private string SerialNumber { get; set; }

        private string PCN { get; set; }

         private string Model { get; set; }

         private string FirmwareVersion { get; set; }

         private string SMIVersion { get; set; }

         private double AscendingRegister { get; set; }

         private double DescendingRegister { get; set; }

         private double ControlSum { get; set; }

         private int PieceCount { get; set; }

         /// <summary>
         /// LockMeter and UnlockMeter flip this flag, but TripMeter never reads it, so a locked
         /// demo meter still trips.
         /// </summary>
         private bool Locked { get; set; }

         /// <summary>
         /// Per-piece value that BatchStatus multiplies by BatchCount to build the reported batch
         /// postage.
         /// </summary>
         private double BatchPostage { get; set; }

         /// <summary>
         /// Raised only by BatchStatus, capped at five, and reset to zero by OpenBatch and
         /// CloseBatch.
         /// </summary>
         private int BatchCount { get; set; }

        public MeterDemo(bool logging):
            base(logging)
        {
            // Fixed demo identity; the three registers all start at 1000.0 so trips show visible
            // movement.
            SerialNumber = "12345";
            PCN = "67890";
            Model = "No Meter - Demonstration Mode";
            FirmwareVersion = "1";
            SMIVersion = "1";
            AscendingRegister = 1000.0;
            DescendingRegister = 1000.0;
            ControlSum = 1000.0;
            PieceCount = 0;
            Locked = false;
            BatchPostage = 0.563;
            BatchCount = 0;
        }

        /// <summary>
        /// Always reports IP, with no setter override here.
        /// </summary>
        public override MeterConnectionType ConnectionType
        {
            get {return MeterConnectionType.IP;}
        }

        /// <summary>
        /// A constant string, so the state never changes with locking, trips or closing.
        /// </summary>
        public override string State
        {
            get {return "Demo";}
        }

        /// <summary>
        /// Reads no configuration file and opens no device; success is unconditional.
        /// </summary>
        public override bool InitializeMeter()
        {
            WriteToLog("Calling Initialize(\"Demo Meter\")");
            return true;
        }

        /// <summary>
        /// The amount is ignored; TripMeter takes its own amount.
        /// </summary>
        public override bool SetPostage(double amount)
        {
            return true;
        }

        /// <summary>
        /// Ascending rises and descending falls by the trip amount, rounded to three places to
        /// limit floating-point drift; e.g. 1000.0 after tripping 0.563 gives 1000.563 and 999.437.
        /// The control sum is left unchanged.
        /// </summary>
        public override bool TripMeter(double amount)
        {
            // Only the log line mentions a reset; the registers are not reset and the amount is
            // not split into tapes.
            WriteToLog("Calling ResetRegisters()");
            WriteToLog(string.Format("Calling TripMeter({0})", amount));

            // Nothing checks the sign, so a negative amount such as -5 lowers ascending to 995.0
            // and raises descending to 1005.0.
            AscendingRegister = Math.Round(AscendingRegister + amount, 3);
            DescendingRegister = Math.Round(DescendingRegister - amount, 3);
            PieceCount++;
            return true;
        }

        public override MeterRegister GetMeterRegisters()
        {
            MeterRegister mr = new MeterRegister();

            // Logged for parity only; no values change, so two reads in a row return the same
            // registers.
            WriteToLog("Calling ResetRegisters()");
            mr.Ascending = AscendingRegister;
            mr.Descending = DescendingRegister;
            mr.ControlSum = ControlSum;
            mr.PieceCount = PieceCount;

            return mr;
        }

        public override string GetSerialNumber()
        {
            string serialNumber = string.Empty;
            WriteToLog("Calling RequestSerialNumber()");
            serialNumber = SerialNumber;
            WriteToLog(string.Format("RequestSerialNumber returned '{0}'", serialNumber));
            return serialNumber;
        }

        public override string GetPCN()
        {
            string pcn = string.Empty;
            WriteToLog("Calling RequestPCN()");
            pcn = PCN;
            WriteToLog(string.Format("RequestPCN returned '{0}'", pcn));
            return pcn;
        }

        public override string GetBaseModel()
        {
            string model = string.Empty;
            WriteToLog("Calling RequestBaseModel()");
            model = Model;
            WriteToLog(string.Format("RequestBaseModel returned '{0}'", model));
            return model;
        }

        public override string GetFirmwareVersion()
        {
            string firmwareVersion = string.Empty;
            WriteToLog("Calling RequestFirmwareVersion()");
            firmwareVersion = FirmwareVersion;
            WriteToLog(string.Format("RequestFirmwareVersion returned '{0}'", firmwareVersion));
            return firmwareVersion;
        }

        public override string GetSMIVersion()
        {
            // Returns the same "1" as GetFirmwareVersion, but logs it under the AssemblyVersion
            // property name.
            string assemblyVersion = SMIVersion;
            WriteToLog("Accessing property: AssemblyVersion");
            WriteToLog(string.Format("AssemblyVersion equals '{0}'", assemblyVersion));
            return assemblyVersion;
        }

        public override bool OpenBatch(double amount = 0)
        {
            // The amount argument is ignored; opening a batch only clears the counter so the next
            // BatchStatus poll reports 1 piece.
            BatchCount = 0;
            WriteToLog("Calling OpenBatch");
            return true;
        }

        public override bool CloseBatch()
        {
            BatchCount = 0;
            WriteToLog("Calling CloseBatch");
            return true;
        }

        /// <summary>
        /// Each poll adds one piece up to a cap of five, so a batch appears to fill and then
        /// settle; e.g. the third poll reports 3 pieces and 3 × 0.563 = 1.689. OpenBatch and
        /// CloseBatch reset the count to zero.
        /// </summary>
        public override BatchStatus BatchStatus()
        {
            double actualValue = 0;

            // The first placeholder is a literal zero, not BatchCount, so this line shows zeros
            // whatever the current count.
            WriteToLog(string.Format("Calling BatchStatus(ref {0}, ref {1})", 0, actualValue));
            if (BatchCount<5)
            {
                BatchCount++;
            }
            // Rounded to three places; at the cap, 5 × 0.563 gives 2.815 on every further poll.
            actualValue = Math.Round(BatchCount*BatchPostage, 3);
            WriteToLog(string.Format("BatchStatus returned ('{0}', '{1}')", BatchCount, actualValue));
            return new BatchStatus(BatchCount, actualValue);
        }

        /// <summary>
        /// Always reports zero, unlike BatchStatus, which tracks the simulated count.
        /// </summary>
        public override int GetBatchCount()
        {
            int batchCount = 0;
            WriteToLog("Calling GetBatchCount()");
            WriteToLog(string.Format("GetBatchCount returned '{0}'", batchCount));
            return batchCount;
        }

        public override double GetBatchPostage()
        {
            // Always zero, independent of the value BatchStatus reports.
            double batchPostage = 0;

            WriteToLog("Calling GetBatchPostage()");

            WriteToLog(string.Format("GetBatchPostage returned '{0}'", batchPostage));

            return batchPostage;
        }

        /// <summary>
        /// Returns true whether or not the meter was already locked; only the in-memory flag
        /// changes.
        /// </summary>
        public override bool LockMeter()
        {
            bool locked = true;
            WriteToLog("Calling DisableMeter()");
            WriteToLog(string.Format("DisableMeter returned '{0}'", locked));
            if (!Locked)
            {
                Locked = true;
                return true;
            }
            else
            {
                return true;
            }
        }

        public override bool UnlockMeter()
        {
            bool unlocked = true;
            WriteToLog("Calling EnableMeter()");
            WriteToLog(string.Format("EnableMeter returned '{0}'", unlocked));
            if (Locked)
            {
                Locked = false;
                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Never discrepant, consistent with GetMeterDiscrepancy returning zero.
        /// </summary>
        public override bool IsMeterDiscrepant()
        {
            WriteToLog("Calling CheckForDiscrepancy()");
            return false;
        }

        public override double GetMeterDiscrepancy()
        {
            WriteToLog("Acessing property: Discrepancy");
            return 0;
        }

        /// <summary>
        /// Built from the same getters, so reading info also writes their log lines.
        /// </summary>
        public override MeterInfo GetMeterInfo()
        {
            MeterInfo meterInfo = new MeterInfo ();
            meterInfo.PCN = GetPCN();
            meterInfo.SerialNumber = GetSerialNumber();
            meterInfo.FirmwareVersion = GetFirmwareVersion();
            return meterInfo;
        }

        /// <summary>
        /// Only logs; all in-memory state is kept, so the instance keeps working after this call.
        /// </summary>
        public override void CloseMeter()
        {
            WriteToLog("Calling Dispose()");
        }
    }
}

// STAND-IN: the networked meter's driver library (PB.MS1.Meter) together with the meter it drives.
// The library is not served by any registry and the meter is a device, so this plain stand-in keeps
// each meter's registers, lock and batch state in memory. It opens only meters listed (as
// /configuration/devices/device machineId="...") in the config file it was initialised with. Only
// the members that Telrino.Client.PostalMeter's MeterConnectPlus calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace PB.MS1.Meter
{
    public enum MeterState
    {
        Closed,
        Normal,
        Discrepant,
        Batch
    }

    public enum JobTypes
    {
        useCurrent
    }

    public enum LockStates
    {
        lockspend
    }

    public interface IMS1Meter : IDisposable
    {
        MeterState State { get; }
        double AscendingRegister { get; }
        double DescendingRegister { get; }
        double ControlSum { get; }
        int PieceCount { get; }
        double Discrepancy { get; }
        string AssemblyVersion { get; }
        void Initialize(string configPath);
        void Open(string machineId);
        void OpenDefault();
        void SetPostage(double amount);
        void ResetRegisters();
        void PrintTape(JobTypes job, double amount, int copies);
        void DisableMeter(LockStates lockState);
        void EnableMeter();
        string RequestSerialNumber();
        string RequestPCN();
        void OpenBatch(JobTypes job, double amount);
        void CloseBatch();
        void BatchStatus(ref int count, ref double postage);
        void CheckForDiscrepancy();
    }

    /// <summary>
    /// One connection to a meter. The meters themselves live for the process, so registers carry
    /// over from one connection to the next.
    /// </summary>
    public class ComMeter : IMS1Meter
    {
        /// <summary>
        /// Funds a stand-in meter holds when it is first opened.
        /// </summary>
        private const decimal OpeningFunds = 1000m;

        private class Device
        {
            public string MachineId;
            public decimal Ascending;
            public decimal Descending = OpeningFunds;
            public decimal ControlSum = OpeningFunds;
            public int PieceCount;
            public bool Locked;
        }

        private static readonly Dictionary<string, Device> Devices = new Dictionary<string, Device>();

        private List<string> _listed;
        private string _default;
        private Device _device;
        private decimal _postage;
        private int _batchCount;
        private decimal _batchPostage;

        public MeterState State { get; private set; }

        public double AscendingRegister
        {
            get { return (double)Opened().Ascending; }
        }

        public double DescendingRegister
        {
            get { return (double)Opened().Descending; }
        }

        public double ControlSum
        {
            get { return (double)Opened().ControlSum; }
        }

        public int PieceCount
        {
            get { return Opened().PieceCount; }
        }

        /// <summary>
        /// How far the control sum is from ascending plus descending.
        /// </summary>
        public double Discrepancy
        {
            get
            {
                Device device = Opened();
                return (double)(device.ControlSum - device.Ascending - device.Descending);
            }
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Reads the device list; the device marked defaultDevice="true", else the first, is the
        /// default.
        /// </summary>
        public void Initialize(string configPath)
        {
            if (!File.Exists(configPath))
            {
                throw new InitializationFailureException("The meter configuration file was not found: " + configPath);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(configPath);
            _listed = new List<string>();
            _default = null;
            foreach (XmlElement device in doc.SelectNodes("/configuration/devices/device"))
            {
                string id = device.GetAttribute("machineId");
                _listed.Add(id);
                if (_default == null || string.Compare(device.GetAttribute("defaultDevice"), "true", true) == 0)
                {
                    _default = id;
                }
            }
        }

        public void Open(string machineId)
        {
            if (_listed == null)
            {
                throw new InitializationFailureException("Initialize must be called before Open.");
            }
            if (State != MeterState.Closed)
            {
                throw new MeterStateNotCorrectException("The meter is already open.");
            }
            if (machineId == null || !_listed.Contains(machineId))
            {
                throw new MeterNotAvailableException(string.Format("Meter '{0}' is not in the configuration.", machineId));
            }
            lock (Devices)
            {
                if (!Devices.TryGetValue(machineId, out _device))
                {
                    _device = new Device() { MachineId = machineId };
                    Devices.Add(machineId, _device);
                }
            }
            State = MeterState.Normal;
        }

        public void OpenDefault()
        {
            Open(_default);
        }

        public void SetPostage(double amount)
        {
            Opened();
            if (amount < 0)
            {
                throw new ImproperSetValueException("Postage cannot be negative.");
            }
            _postage = (decimal)amount;
        }

        /// <summary>
        /// The registers are always current here; this only clears a discrepant state.
        /// </summary>
        public void ResetRegisters()
        {
            Opened();
            if (State == MeterState.Discrepant)
            {
                State = MeterState.Normal;
            }
        }

        /// <summary>
        /// Prints the amount on each copy: ascending rises and descending falls by it, one piece
        /// each; in a batch the copies also count into the batch.
        /// </summary>
        public void PrintTape(JobTypes job, double amount, int copies)
        {
            Device device = Opened();
            decimal total = (decimal)amount * copies;
            lock (device)
            {
                if (device.Locked)
                {
                    throw new MeterStateNotCorrectException("The meter is locked.");
                }
                if (total > device.Descending)
                {
                    throw new MeterErrorConditionException("Insufficient funds.");
                }
                device.Ascending += total;
                device.Descending -= total;
                device.PieceCount += copies;
                if (State == MeterState.Batch)
                {
                    _batchCount += copies;
                    _batchPostage += total;
                }
            }
        }

        public void DisableMeter(LockStates lockState)
        {
            Opened().Locked = true;
        }

        public void EnableMeter()
        {
            Opened().Locked = false;
        }

        public string RequestSerialNumber()
        {
            return Opened().MachineId;
        }

        /// <summary>
        /// Every stand-in meter reports the same configuration number.
        /// </summary>
        public string RequestPCN()
        {
            Opened();
            return "MS1";
        }

        public void OpenBatch(JobTypes job, double amount)
        {
            Opened();
            if (State != MeterState.Normal)
            {
                throw new MeterStateNotCorrectException("A batch cannot be opened in state " + State + ".");
            }
            _postage = (decimal)amount;
            _batchCount = 0;
            _batchPostage = 0;
            State = MeterState.Batch;
        }

        public void CloseBatch()
        {
            Opened();
            State = MeterState.Normal;
        }

        public void BatchStatus(ref int count, ref double postage)
        {
            lock (Opened())
            {
                count = _batchCount;
                postage = (double)_batchPostage;
            }
        }

        public void CheckForDiscrepancy()
        {
            if (Discrepancy != 0)
            {
                State = MeterState.Discrepant;
            }
        }

        public void Dispose()
        {
            _device = null;
            State = MeterState.Closed;
        }

        private Device Opened()
        {
            if (_device == null)
            {
                throw new MeterStateNotCorrectException("The meter is not open.");
            }
            return _device;
        }
    }
}

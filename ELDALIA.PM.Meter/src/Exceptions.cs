using System;
using System.Runtime.InteropServices;

namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Summary description for BaseMeterException.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class BaseMeterException : Exception
    {
        public BaseMeterException() : base()
        {
            SetHResult();
        }
        public BaseMeterException(string description) : base(description)
        {
            SetHResult();
        }
        public BaseMeterException(string description, System.Exception innerException) : base(description, innerException)
        {
            SetHResult();
        }

        private void SetHResult()
        {
            // Every meter exception shares this HRESULT unless a subclass overrides it, so COM
            // clients can tell the kinds of failure apart by code.
            HResult = unchecked((int)MeterException.BaseMeterException);
        }
    }

    /// <summary>
    /// Summary description for DiscrepancyException.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DiscrepancyException : BaseMeterException
    {
        protected decimal amount;
        protected decimal ascendingRegister;
        protected decimal descendingRegister;
        protected decimal controlSum;
        private int pieceCount;
        protected string pcn = string.Empty;
        protected string serialNumber = string.Empty;

        /// <summary>
        /// Takes a copy of the register values at construction time, so the exception keeps
        /// describing the meter as it was even after the meter changes.
        /// </summary>
        public DiscrepancyException(decimal amount, MeterValues meter)
        {
            this.amount = amount;
            this.serialNumber = meter.SerialNumber;
            this.pcn = meter.PCN;
            this.ascendingRegister = meter.AscendingRegister;
            this.descendingRegister = meter.DescendingRegister;
            this.controlSum = meter.ControlSum;
            this.pieceCount = meter.PieceCount;
            // This overrides the base meter HRESULT, giving discrepancies a code of their own.
            HResult = unchecked((int)MeterException.Discrepancy);
        }

        public decimal Amount
        {
            get { return amount; }
            internal set { amount = value; }
        }

        public decimal AscendingRegister
        {
            get { return ascendingRegister; }
            internal set { ascendingRegister = value; }
        }

        public decimal DescendingRegister
        {
            get { return descendingRegister; }
            internal set { descendingRegister = value; }
        }

        public decimal ControlSum
        {
            get { return controlSum; }
            internal set { controlSum = value; }
        }

        public int PieceCount
        {
            get { return pieceCount; }
            internal set { pieceCount = value; }
        }

        public string PCN
        {
            get { return pcn; }
            internal set { pcn = value; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            internal set { serialNumber = value; }
        }
    }

    /// <summary>
    /// Summary description for CommandFailedException.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CommandFailedException : BaseMeterException
    {
        /// <summary>
        /// Command failures all share this HRESULT, whichever constructor is used.
        /// </summary>
        public CommandFailedException() : base("The request for the meter to perform the task failed.")
        { HResult = unchecked((int)MeterException.CommandFailed); }
        public CommandFailedException(string message) : base(message)
        { HResult = unchecked((int)MeterException.CommandFailed); }
        public CommandFailedException(string message, Exception innerException) : base(message, innerException)
        { HResult = unchecked((int)MeterException.CommandFailed); }
    }

    /// <summary>
    /// The meter did not answer, or the port to it could not be used.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class MeterNotAvailableException : BaseMeterException
    {
        public MeterNotAvailableException(string message) : base(message)
        { HResult = unchecked((int)MeterException.NotAvailable); }
        public MeterNotAvailableException(string message, Exception innerException) : base(message, innerException)
        { HResult = unchecked((int)MeterException.NotAvailable); }
    }

    /// <summary>
    /// The meter's serial number is not the one recorded for its port.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SerialNumberDiscrepancyException : DiscrepancyException
    {
        public SerialNumberDiscrepancyException(MeterValues meter) : base(decimal.Zero, meter)
        { HResult = unchecked((int)MeterException.SerialNumber); }
    }

    /// <summary>
    /// The meter's control sum is not the one recorded on the PC.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ControlSumDiscrepancyException : DiscrepancyException
    {
        public ControlSumDiscrepancyException(MeterValues meter) : base(decimal.Zero, meter)
        { HResult = unchecked((int)MeterException.ControlSum); }
    }

    /// <summary>
    /// The meter did not confirm the trip.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FailureToTripException : BaseMeterException
    {
        public FailureToTripException() : base("The meter failed to print the postage.")
        { HResult = unchecked((int)MeterException.FailureToTrip); }
    }

    /// <summary>
    /// A value sent to the meter was refused.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ImproperSetValueException : BaseMeterException
    {
        public ImproperSetValueException() : base("The value could not be set in the meter.")
        { HResult = unchecked((int)MeterException.ImproperSetValue); }
    }

    /// <summary>
    /// The request is not allowed in the meter's current state.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class MeterStateNotCorrectException : BaseMeterException
    {
        public MeterStateNotCorrectException() : base("The meter is not in the correct state for this request.")
        { HResult = unchecked((int)MeterException.IncorrectState); }
    }

    /// <summary>
    /// The batch registers were not cleared.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class BatchNotClearedException : BaseMeterException
    {
        public BatchNotClearedException() : base("The meter's batch registers were not cleared.")
        { HResult = unchecked((int)MeterException.BatchNotCleared); }
    }

    /// <summary>
    /// The meter reports that its date must be checked.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CheckDateException : BaseMeterException
    {
        public CheckDateException() : base("The meter's date must be checked.")
        { HResult = unchecked((int)MeterException.CheckDate); }
    }

    /// <summary>
    /// The meter has not enough funds for the postage.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class InsufficientFundsException : BaseMeterException
    {
        public InsufficientFundsException() : base("The meter has insufficient funds.")
        { HResult = unchecked((int)MeterException.InsufficientFunds); }
    }

    /// <summary>
    /// The meter reports service mode outside a service request.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ServiceModeException : BaseMeterException
    {
        public ServiceModeException() : base("The meter is in service mode.")
        { HResult = unchecked((int)MeterException.ServiceMode); }
    }

    /// <summary>
    /// The meter reports a fatal error.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FatalErrorException : BaseMeterException
    {
        public FatalErrorException() : base("The meter reports a fatal error.")
        { HResult = unchecked((int)MeterException.FatalError); }
    }

    /// <summary>
    /// The meter reports that an inspection is due.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class InspectionsDueException : BaseMeterException
    {
        public InspectionsDueException() : base("The meter's inspection is due.")
        { HResult = unchecked((int)MeterException.InspectionsDue); }
    }

    /// <summary>
    /// The meter reports a procedural error.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ProceduralErrorException : BaseMeterException
    {
        public ProceduralErrorException() : base("The meter reports a procedural error.")
        { HResult = unchecked((int)MeterException.ProceduralError); }
    }

    /// <summary>
    /// The meter reports a ducked date.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DateDuckedException : BaseMeterException
    {
        public DateDuckedException() : base("The meter's date is ducked.")
        { HResult = unchecked((int)MeterException.DateDucked); }
    }

    /// <summary>
    /// Initialize was refused the key, or Open was called before a successful Initialize.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class InitializationFailureException : BaseMeterException
    {
        public InitializationFailureException() : base("The meter interface failed to initialize.")
        { HResult = unchecked((int)0xE0040528); }
    }

    /// <summary>
    /// The meter reports energy star mode.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnergyStarStatusException : BaseMeterException
    {
        public EnergyStarStatusException() : base("The meter is in energy star mode.")
        { HResult = unchecked((int)MeterException.EnergyStarMode); }
    }
}

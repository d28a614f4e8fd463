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
            HResult = unchecked((int)0xE0040500);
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
            HResult = unchecked((int)0xE0040514);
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
        { HResult = unchecked((int)0xE0040510); }
        public CommandFailedException(string message) : base(message)
        { HResult = unchecked((int)0xE0040510); }
        public CommandFailedException(string message, Exception innerException) : base(message, innerException)
        { HResult = unchecked((int)0xE0040510); }
    }
}

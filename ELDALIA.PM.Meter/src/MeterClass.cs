using System;
using System.Runtime.InteropServices;

namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Defines an incoming message from the meter.
    /// </summary>
    internal enum MessageClass : byte
    {
        /// <summary>
        /// Each class with sequence set equals the plain class with bit 0x80 added, e.g. 0x20 |
        /// 0x80 = 0xA0. Mask out 0x80 before comparing classes.
        /// </summary>
        NotSupported = 0x00,
        /// <summary>
        /// Mail machine
        /// </summary>
        Device = 0x20,
        /// <summary>
        /// Mail machine with sequence set bit
        /// </summary>
        DeviceWithSequenceSet = 0xA0,
        /// <summary>
        /// Scale
        /// </summary>
        Scale = 0x21,
        /// <summary>
        /// Scale with sequence set bit
        /// </summary>
        ScaleWithSequenceSet = 0xA1,
        /// <summary>
        /// Manufacturing
        /// </summary>
        Manufacturing = 0x27,
        /// <summary>
        /// Manufacturing with sequence set bit
        /// </summary>
        ManufacturingWithSequenceSet = 0xA7,
    }

    /// <summary>
    /// Defines an outgoing message to the meter.
    /// </summary>
    internal enum MessageHeader : byte
    {
        /// <summary>
        /// Several names share one value: RequestMeterCapabilities equals None,
        /// SetUnsolicitedMessageCapability equals ResetBatchRegisters, and RequestHighLockValue
        /// equals RequestAscendingRegister. Enum.ToString and switch cases cannot tell them apart,
        /// so the message class or context has to separate them.
        /// </summary>
        None = 0x00,
        RequestMeterParameterization = 0x01,
        RequestMeterParameter = 0x03,
        RequestPCN = 0x40,
        EnableMeter = 0x41,
        DisableMeter = 0x42,
        ResetBatchRegisters = 0x44,
        SetUnsolicitedMessageCapability = 0x44,
        EnterServiceMode = 0x46,
        ExitServiceMode = 0x47,
        Trip = 0x4E,
        RequestControlSum = 0x54,
        WriteDisplay = 0xE1,
        StagePostage = 0xC1,
        RequestStatus = 0x50,
        RequestPostage = 0x51,
        RequestAscendingRegister = 0x52,
        RequestHighLockValue = 0x52,
        RequestDescendingRegister = 0x53,
        RequestPieceCount = 0x55,
        RequestBatchPostage = 0x56,
        RequestBatchCount = 0x57,
        RequestSerialNumber = 0x5C,
        RequestSoftwareVersion = 0x5D,
        ResponseClassSupport = 0x61,
        EnableKeyboard = 0x62,
        DisableKeyboard = 0x63,
        RequestMeterCapabilities = 0x00,
    }

    /// <summary>
    /// Defines a response from the meter.
    /// </summary>
    internal enum MessageResponse : byte
    {
        /// <summary>
        /// ResponseMeterCapabilities equals None (0x00), so a zero byte cannot by itself show that
        /// a capabilities response arrived.
        /// </summary>
        None = 0x00,
        RequestMeterParameterization = 0x01,
        RequestClassSupport = 0x41,
        ResponseStatus = 0x80,
        ResponsePostage = 0x81,
        ResponseAscendingRegister = 0x82,
        ResponseControlSum = 0x84,
        ResponsePieceCount = 0x85,
        ResponseBatchPostage = 0x86,
        ResponseBatchCount = 0x87,
        ResponseSerialNumber = 0x8C,
        ResponseSoftwareVersion = 0xAD,
        InvalidResponse = 0x50,
        ResponsePCN = 0x60,
        ResponseUnsolicitedMessageCapability = 0x64,
        ResponseDescendingRegister = 0x83,
        ResponseHighLockValue = 0x8a,
        ResponseMeterCapabilities = 0x00
    }

    /// <summary>
    /// Defines the message meter exceptions.  You should never see a standard .Net
    /// exception from a class or method.  Instead, the interop layer will throw a
    /// .Net exception with the hex value of one of these exceptions.
    /// </summary>
    [ComVisible(true), Guid("393D3917-BEA4-4452-8B85-F993359B23E8")]
    public enum MeterException : uint
    {
        /// <summary>
        /// The top bits are set (0xE...), so these exceed int.MaxValue. Casting to a signed HRESULT
        /// gives a negative int, which COM reads as a failure.
        /// </summary>
        TestException = 0xE0040499,
        BaseMeterException = 0xE0040500,
        CommandFailed = 0xE0040510,
        NotAvailable = 0xE0040511,
        SerialNumber = 0xE0040512,
        ControlSum = 0xE0040513,
        Discrepancy = 0xE0040514,
        FailureToTrip = 0xE0040515,
        ImproperSetValue = 0xE0040516,
        IncorrectState = 0xE0040517,
        BatchNotCleared = 0xE0040518,
        InvalidEncryptionKeys = 0xE0040520,
        CheckDate = 0xE0040521,
        InsufficientFunds = 0xE0040522,
        ServiceMode = 0xE0040523,
        FatalError = 0xE0040524,
        InspectionsDue = 0xE0040525,
        ProceduralError = 0xE0040526,
        DateDucked = 0xE0040527,
        InitializationFailure = 0xE0040528,
        EnergyStarMode = 0xE0040529
    }

    /// <summary>
    /// Defines the state of the meter.
    /// </summary>
    [ComVisible(true)]
    [Flags]
    public enum MeterState
    {
        /// <summary>
        /// ServiceMode is 0x16, not a single bit, so a state mask that includes ServiceMode also
        /// matches Normal and Discrepant.
        /// </summary>
        Closed = 0x01,
        Normal = 0x02,
        Discrepant = 0x04,
        Batch = 0x08,
        ServiceMode = 0x10 + 0x04 + 0x02
    }

    /// <summary>
    /// Contains common meter values across all implementations.
    /// </summary>
    [Serializable, ComVisible(false)]
    public struct MeterValues
    {
        /// <summary>
        /// Hash and FirmwareVersion are reference types, so copying this struct shares them rather
        /// than duplicating them.
        /// </summary>
        public Version FirmwareVersion;
        public string SoftwareVersion;
        public string SerialNumber;
        public string PCN;
        public decimal AscendingRegister;
        public decimal DescendingRegister;
        public decimal ControlSum;
        public int PieceCount;
        public byte[] Hash;
    }
}

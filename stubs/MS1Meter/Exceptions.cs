// STAND-IN: the exception types of the networked meter's driver library (PB.MS1.Meter) that its
// callers catch. See ComMeter.cs.
using System;

namespace PB.MS1.Meter
{
    public class InitializationFailureException : Exception
    {
        public InitializationFailureException(string message) : base(message) { }
    }

    public class MeterNotAvailableException : Exception
    {
        public MeterNotAvailableException(string message) : base(message) { }
    }

    public class CommandFailedException : Exception
    {
        public CommandFailedException(string message) : base(message) { }
    }

    public class ShutdownFailureException : Exception
    {
        public ShutdownFailureException(string message) : base(message) { }
    }

    public class DiscrepancyException : Exception
    {
        public DiscrepancyException(string message) : base(message) { }
    }

    public class SerialNumberDiscrepancyException : DiscrepancyException
    {
        public SerialNumberDiscrepancyException(string message) : base(message) { }
    }

    public class ControlSumDiscrepancyException : DiscrepancyException
    {
        public ControlSumDiscrepancyException(string message) : base(message) { }
    }

    public class ImproperSetValueException : Exception
    {
        public ImproperSetValueException(string message) : base(message) { }
    }

    public class MeterStateNotCorrectException : Exception
    {
        public MeterStateNotCorrectException(string message) : base(message) { }
    }

    public class MeterErrorConditionException : Exception
    {
        public MeterErrorConditionException(string message) : base(message) { }
    }
}

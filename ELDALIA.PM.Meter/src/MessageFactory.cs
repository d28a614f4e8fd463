/*
 * Builds outgoing meter commands and parses incoming reply frames. CreateCommand wraps a header in
 * a MeterCommand, shares the caller's wait event with it, and sets the timeout, attempt limit or
 * fixed payload that header needs. CreateResponse reads the class and response code from the first
 * two bytes of a frame and strips them from the caller's list. It then turns the rest into a
 * string, a string array or a Status according to the code. Numeric payloads are a format byte
 * followed by packed BCD, decoded by DecodeNumber.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Summary description for MessageFactory.
    /// </summary>
    internal class MessageFactory
    {
        #region Private Fields
        private Meter meter;
        /// <summary>
        /// Only the transceiver constructor sets this, and every command from CreateCommand gets
        /// it, so a factory built from a Meter yields commands with a null transceiver.
        /// </summary>
        private Transceiver transceiver;
        #endregion

        #region Public Constructors
        internal MessageFactory(Transceiver transceiver)
        {
            this.transceiver = transceiver;
        }

        internal MessageFactory(Meter meter)
        {
            this.meter = meter;
        }
        #endregion

        #region Internal Methods
        internal MeterCommand CreateCommand(MessageClass messageClass, MessageHeader messageHeader, System.Threading.ManualResetEvent waitCondition)
        {
            MeterCommand command = new MeterCommand(messageClass, messageHeader, transceiver);
            // The command waits on the caller's event instead of its own, so the code that handles
            // the reply signals the very event Send is blocked on.
            command.waitCondition = waitCondition;
            // Headers with no case keep the command defaults of a 300 ms wait, three attempts and
            // an empty payload.
            switch (messageHeader)
            {
                case MessageHeader.StagePostage:
                    {
                        // Timeouts are in milliseconds, as passed to WaitOne in Send.
                        command.Timeout = 2000;
                        break;
                    }
                case MessageHeader.DisableMeter:
                    {
                        command.Timeout = 500;
                        break;
                    }
                case MessageHeader.EnableMeter:
                    {
                        command.Timeout = 500;
                        break;
                    }
                case MessageHeader.Trip:
                    {
                        // With one attempt, a trip is never resent: if nothing signals within
                        // 10000 ms, Send throws MeterNotAvailableException at once.
                        command.AttemptsAllowed = 1;
                        command.Timeout = 10000;
                        break;
                    }
                case MessageHeader.RequestPostage:
                    {
                        command.Timeout = 3000;
                        break;
                    }
                case MessageHeader.EnterServiceMode:
                    {
                        command.Timeout = 2000;
                        break;
                    }
                case MessageHeader.ExitServiceMode:
                    {
                        command.Timeout = 3000;
                        break;
                    }
                case MessageHeader.ResetBatchRegisters:
                    {
                        // Fixed one-byte payloads; Send() transmits them as set, while
                        // Send(decimal) would overwrite MessageData with the encoded amount.
                        command.MessageData = new byte[] { 0x01 };
                        break;
                    }
                case MessageHeader.RequestMeterParameterization:
                    {
                        command.MessageData = new byte[] { 0xBD };
                        break;
                    }
                case MessageHeader.RequestMeterParameter:
                    {
                        command.MessageData = new byte[] { 0x01 };
                        break;
                    }
            }
            return command;
        }

        public ResponseMessage CreateResponse(List<byte> messageBuffer)
        {
            ResponseMessage result = null;
            System.Text.ASCIIEncoding encode = null;

            // Clearing the top bit first means that, for example, 0x85 and 0x05 map to the same
            // class.
            MessageClass messageClass = ConvertToMessageClass((byte)(messageBuffer[0] & 0x7F));
            if (messageClass == MessageClass.NotSupported)
            {
                Trace.WriteLine(string.Format("{0}\tIgnoring unrecognized message class{0}", Environment.NewLine));
                // Returning here leaves the caller's list untouched, with the whole frame still in
                // it.
                return result;
            }

            // The frame needs at least two bytes here; a shorter list throws
            // ArgumentOutOfRangeException.
            MessageResponse messageResponse = ConvertToMessageResponse(messageBuffer[1]);
            // The class and code are removed from the caller's own list, and the cases below
            // remove more, so the caller sees its list shortened by this call.
            messageBuffer.RemoveRange(0, 2);
            result = new ResponseMessage(messageClass, messageResponse);

            byte numberFormat = 0;

            switch (messageResponse)
            {
                case MessageResponse.InvalidResponse:
                    {
                        // An invalid response code ends parsing with MeterNotAvailableException
                        // instead of a result.
                        ExceptionHandler.Throw(new MeterNotAvailableException("The message on the port is not valid"));
                        break;
                    }
                case MessageResponse.RequestMeterParameterization:
                    {
                        // Two leading payload bytes are dropped, then up to three 10-byte ASCII
                        // fields are read with trailing NULs trimmed. A field is filled only if
                        // all its bytes are present, so 25 remaining bytes fill the first two
                        // fields and leave the third null.
                        messageBuffer.RemoveRange(0, 2);
                        encode = new System.Text.ASCIIEncoding();
                        string[] resultString = new string[3];
                        if (messageBuffer.Count > 9)
                        {
                            resultString[0] = encode.GetString(messageBuffer.GetRange(0, 10).ToArray()).TrimEnd('\0');
                        }
                        if (messageBuffer.Count > 19)
                        {
                            resultString[1] = encode.GetString(messageBuffer.GetRange(10, 10).ToArray()).TrimEnd('\0');
                        }
                        if (messageBuffer.Count > 29)
                        {
                            resultString[2] = encode.GetString(messageBuffer.GetRange(20, 10).ToArray()).TrimEnd('\0');
                        }
                        result.Value = resultString;
                        break;
                    }
                case MessageResponse.ResponsePCN:
                    {
                        encode = new System.Text.ASCIIEncoding();
                        // The whole remaining payload is the text; trailing NULs are trimmed.
                        result.Value = encode.GetString(messageBuffer.ToArray()).TrimEnd('\0');
                        break;
                    }
                case MessageResponse.ResponseStatus:
                    {
                        // Needs at least two payload bytes for the flag bits.
                        result.Value = LoadStatus(messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponsePostage:
                    {
                        // Each numeric reply starts with a format byte, removed here before the
                        // BCD digits are decoded; the value is kept as text, not as a number.
                        numberFormat = messageBuffer[0];
                        messageBuffer.RemoveAt(0);
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponseAscendingRegister:
                    {
                        numberFormat = messageBuffer[0];
                        messageBuffer.RemoveAt(0);
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponseDescendingRegister:
                    {
                        numberFormat = messageBuffer[0];
                        messageBuffer.RemoveAt(0);
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponseControlSum:
                    {
                        numberFormat = messageBuffer[0];
                        messageBuffer.RemoveAt(0);
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponsePieceCount:
                    {
                        numberFormat = messageBuffer[0];
                        messageBuffer.RemoveAt(0);
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponseBatchPostage:
                    {
                        numberFormat = messageBuffer[0];
                        messageBuffer.RemoveAt(0);
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponseBatchCount:
                    {
                        numberFormat = messageBuffer[0];
                        messageBuffer.RemoveAt(0);
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponseHighLockValue:
                    {
                        numberFormat = messageBuffer[0];
                        messageBuffer.RemoveAt(0);
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponseSerialNumber:
                    {
                        numberFormat = messageBuffer[0];
                        messageBuffer.RemoveAt(0);
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponseSoftwareVersion:
                    {
                        encode = new System.Text.ASCIIEncoding();
                        // Unlike the PCN, this text keeps its trailing NULs.
                        result.Value = encode.GetString(messageBuffer.ToArray());
                        break;
                    }
                case MessageResponse.ResponseUnsolicitedMessageCapability:
                    {
                        // No format byte is taken from the payload; 0x1F has low nibble 15, so
                        // every byte is read as digits and nothing is scaled.
                        numberFormat = 0x1F;
                        result.Value = DecodeNumber(numberFormat, messageBuffer.ToArray());
                        break;
                    }
                default:
                    {
                        Trace.WriteLine(string.Format("{0}\tIgnoring unrecognized message header{0}", Environment.NewLine));
                        // Response codes without a case, including unknown bytes mapped to None,
                        // give a null result just like an unknown class.
                        result = null;
                        break;
                    }
            }
            return result;
        }
        #endregion

        #region Private Methods
        private MessageClass ConvertToMessageClass(byte messageItem)
        {
            MessageClass result = MessageClass.NotSupported;
            // Enum.IsDefined is given a byte, which works only while the enum's underlying type is
            // byte, and otherwise throws ArgumentException; the same holds for the two converters
            // below.
            if (Enum.IsDefined(typeof(MessageClass), messageItem))
            {
                result = (MessageClass)messageItem;
            }
            return result;
        }

        private MessageHeader ConvertToMessageHeader(byte messageItem)
        {
            MessageHeader result = MessageHeader.None;
            if (Enum.IsDefined(typeof(MessageHeader), messageItem))
            {
                result = (MessageHeader)messageItem;
            }
            return result;
        }

        private MessageResponse ConvertToMessageResponse(byte messageItem)
        {
            MessageResponse result = MessageResponse.None;
            if (Enum.IsDefined(typeof(MessageResponse), messageItem))
            {
                result = (MessageResponse)messageItem;
            }
            return result;
        }

        /// <summary>
        /// Reads packed BCD from the last byte backwards, low nibble before high, each nibble one
        /// power of ten higher than the one before. For format 0x53 and bytes 0x01 0x25 0x00, the
        /// sum is 12500, and the low nibble 3 scales it by 0.1 cubed to about 12.5. Empty data
        /// gives 0.
        /// </summary>
        private string DecodeNumber(byte numberFormat, byte[] numberData)
        {
            double number = 0;
            int digit = 0;
            int decimalPlaces = numberFormat & 0x0F;

            for (int i = numberData.Length - 1; i >= 0; i--)
            {
                number += ((numberData[i] & 15) * Math.Pow(10, digit++)) + ((numberData[i] >> 4) * Math.Pow(10, digit++));
            }
            // A low nibble of 15 marks a whole number with no decimal places.
            if (decimalPlaces < 15)
            {
                number *= Math.Pow(.1, decimalPlaces);
            }

            // Double.ToString uses the current culture, so the decimal separator in the text
            // follows the thread's culture.
            return number.ToString();
        }

        private Status LoadStatus(byte[] message)
        {
            // Each flag is one bit of the first two payload bytes, highest bit first; for 0x05
            // 0x00, only MeterEnabled and TripComplete are set.
            return new Status
            {
                EnergyStarStatus = (message[0] & 0x80) > 0,
                CheckDate = (message[0] & 0x40) > 0,
                InsufficientFunds = (message[0] & 0x20) > 0,
                LowPostageWarning = (message[0] & 0x10) > 0,
                ServiceMode = (message[0] & 0x08) > 0,
                MeterEnabled = (message[0] & 0x04) > 0,
                BatchRegistersCleared = (message[0] & 0x02) > 0,
                TripComplete = (message[0] & 0x01) > 0,

                FatalError = (message[1] & 0x80) > 0,
                KeyboardDisabled = (message[1] & 0x40) > 0,
                DateDucked = (message[1] & 0x20) > 0,
                InspectionsDue = (message[1] & 0x10) > 0,
                MfgPins = (message[1] & 0x08) > 0,
                MfgMode = (message[1] & 0x04) > 0,
                ProceduralError = (message[1] & 0x02) > 0,
                PrivilegeAccess = (message[1] & 0x01) > 0,
            };
        }

        private MeterCapabilities LoadMeterCapabilities(byte[] message)
        {
            return new MeterCapabilities();
        }
        #endregion
    }
}

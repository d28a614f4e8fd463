/*
 * Carries messages between the Meter and a meter device over either a serial port or a USB device,
 * and turns received bytes into responses passed to Meter.SetValue. The constructor chosen fixes
 * the transport: the device-name constructor opens a USBPort and leaves its SerialPort unopened,
 * while the port-name constructor opens a COM port and leaves the USBPort unopened. On the serial
 * path SendMessage adds STX/ETX framing, byte stuffing, an alternating sequence bit and two check
 * bytes. Receive undoes this, keeping its parse state in fields across events and answering each
 * frame with ACK or NAK. On the USB path, bytes go out raw and each received report is parsed
 * whole.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using ELDALIA.PM.Meter;

namespace ELDALIA.PM.Meter
{
    internal class Transceiver : IDisposable
    {
        /// <summary>
        /// Static, so every Transceiver instance shares it and the sequence-bit alternation carries
        /// over between instances; it starts at the enum's default value.
        /// </summary>
        static MessageClass lastMessageClass;
        /// <summary>
        /// These three flags and the buffer and sums below persist across DataReceived events,
        /// because a frame can arrive split over several reads.
        /// </summary>
        private bool messageStarted = false;
        private bool messageComplete = false;
        private bool lastByteStuffed = false;
        /// <summary>
        /// Holds the unstuffed bytes after STX, including the two check bytes, which are removed
        /// before parsing; ReceiveUSB reuses it for whole reports.
        /// </summary>
        private List<byte> buffer = new List<byte>();
        /// <summary>
        /// Running sums mod 255 over the unstuffed frame bytes; a frame whose check bytes match
        /// leaves both at 0.
        /// </summary>
        private int V0 = 0;
        private int V1 = 0;
        /// <summary>
        /// Cleared at each SendBytes and set when receiving fails, since the receive handlers run
        /// on other threads and cannot throw to the caller.
        /// </summary>
        public Exception exception = null;
        private SerialPort SerialPort;
        private USBPort USBPort;
        private Meter meter;
        private Tracer tracer;
        private MessageFactory messageFactory;

        [DllImport("Kernel32.dll", EntryPoint = "QueryPerformanceCounter")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        /// <summary>
        /// Creates a new instance of the transceiver.
        /// </summary>
        /// <param name="meter">The Meter instance that creates the transceiver.</param>
        /// <param name="deviceName">The path of the USB device to open.</param>
        public Transceiver(Meter meter, Tracer tracer, string deviceName)
        {
            this.meter = meter;
            this.tracer = tracer;
            this.messageFactory = new MessageFactory(this.meter);

            // Created but not opened, so every SerialPort.IsOpen test is false and sends take the
            // USB path.
            this.SerialPort = new SerialPort();
            this.USBPort = new USBPort(deviceName);

            // Attached before Open, because Open starts the read thread that invokes DataReceived
            // for each report.
            this.USBPort.DataReceived += new USBDataReceivedEventHandler(this.ReceiveUSB);

            USBPort.Open();
            bool openOK = USBPort.IsOpen;
        }
        /// <summary>
        /// Opens the COM port with no parity, 8 data bits, two stop bits and DTR on, recording each
        /// setting in a text block for the trace.
        /// </summary>
        public Transceiver(Meter meter, Tracer tracer, string portName, int baudRate)
        {
            StringBuilder display = new StringBuilder(string.Format("Port Settings{0}", Environment.NewLine));
            // Set before the try, so the finally block can always write the settings.
            this.tracer = tracer;

            string[] availablePortNames = SerialPort.GetPortNames();
            StringBuilder aPorts = new StringBuilder("Available ports=");
            string aPortsPrefix = string.Empty;
            foreach (string aPortName in availablePortNames)
            {
                aPorts.Append(aPortsPrefix);
                aPorts.Append(aPortName);
                // The prefix is empty only before the first name, giving a comma-separated list
                // such as "COM1, COM3".
                if (aPortsPrefix == string.Empty)
                    aPortsPrefix = ", ";
            }
            display.Append(string.Format("-PortName={0}  ({1}){2}", portName, aPorts.ToString(), Environment.NewLine));

            display.Append(string.Format("-BaudRate={0}{1}", baudRate, Environment.NewLine));

            try
            {
                this.meter = meter;
                messageFactory = new MessageFactory(meter);

                Parity parity = Parity.None;
                display.Append(string.Format("-Parity={0}{1}", parity, Environment.NewLine));

                int dataBits = 8;
                display.Append(string.Format("-DataBits={0}{1}", dataBits, Environment.NewLine));

                StopBits stopBits = StopBits.Two;
                display.Append(string.Format("-StopBits={0}{1}", stopBits, Environment.NewLine));

                bool DTR = true;
                display.Append(string.Format("-DTR Enabled={0}{1}", DTR, Environment.NewLine));

                // This USBPort is not opened here, so USBPort.IsOpen stays false and SendBytes
                // uses the serial port.
                this.USBPort = new USBPort("Closed");

                this.SerialPort = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
                this.SerialPort.DtrEnable = DTR;
                this.SerialPort.DataReceived += new SerialDataReceivedEventHandler(this.Receive);
                this.SerialPort.Open();

                if (this.SerialPort.IsOpen)
                    display.Append(string.Format("-The port is open!{0}", Environment.NewLine));
            }
            catch (InvalidOperationException ioe)
            {
                ExceptionHandler.Throw(new MeterNotAvailableException("The specified port is open", ioe));
            }
            catch (System.ArgumentOutOfRangeException argoore)
            {
                // ArgumentOutOfRangeException derives from ArgumentException, so its catch must
                // come before the more general one. Each failure is wrapped in a
                // MeterNotAvailableException and passed to ExceptionHandler.Throw.
                ExceptionHandler.Throw(new MeterNotAvailableException("One or more of the port properties are invalid.", argoore));
            }
            catch (System.ArgumentException ae)
            {
                ExceptionHandler.Throw(new MeterNotAvailableException("The port name does not begin with 'COM'", ae));
            }
            catch (System.IO.IOException ioe)
            {
                ExceptionHandler.Throw(new MeterNotAvailableException("The port is in an invalid state.", ioe));
            }
            catch (System.UnauthorizedAccessException uae)
            {
                ExceptionHandler.Throw(new MeterNotAvailableException("Access is denied to the port", uae));
            }
            finally
            {
                // Runs whether opening succeeded or not; the "port is open" line is present only
                // on success.
                this.tracer.WriteLine(display.ToString());
            }
        }

        /// <summary>
        /// True before the first STX and after each ETX, that is, whenever no serial frame is in
        /// progress.
        /// </summary>
        internal bool ReceiverQuiet
        {
            get
            {
                return !this.messageStarted;
            }
        }
        /// <summary>
        /// On a USB transceiver this reads the unopened SerialPort's setting.
        /// </summary>
        public bool DtrEnable
        {
            get
            {
                return this.SerialPort.DtrEnable;
            }
        }

        /// <summary>
        /// Sends a complete message to the meter.  This method is a facade that
        ///	stuffs, calcs arc, adds stx and etx, and sets the message
        ///	class' sequence bit before calling SendBuffer.
        /// </summary>
        public void SendMessage(
            MessageClass messageClass,
            MessageHeader messageHeader,
            byte[] messageData,
            byte[] arc,
            int timeout)
        {
            // Serial frame: STX, class, header, stuffed data, stuffed check bytes, ETX. USB:
            // class, header and data only. Class and header are never stuffed.
            List<byte> outData = new List<byte>();
            if (SerialPort.IsOpen)
            {
                // The sequence bit is set before the check bytes are computed, so the check covers
                // the bit. The arc argument is replaced here, and on the USB path it is not sent.
                messageClass = SetSequenceBit(messageClass);
                arc = CalculateARC(messageClass, messageHeader, messageData);
                outData.Add((byte)ControlSignal.STX);
                messageData = StuffBytes(messageData);
            }
            outData.Add((byte)messageClass);
            outData.Add((byte)messageHeader);
            outData.AddRange(messageData);
            if (SerialPort.IsOpen)
            {
                outData.AddRange(StuffBytes(arc));
                outData.Add((byte)ControlSignal.ETX);
            }
            SendBytes(outData.ToArray(), timeout);
        }

        /// <summary>
        /// Sends an unstuffed byte array to the port.
        /// </summary>
        /// <param name="sendBuffer">The output buffer</param>
        public void SendBytes(byte[] sendBuffer, int timeout)
        {
            int count = sendBuffer.Length;
            exception = null;

            // If neither port is open, the USB device is reopened when it has a name; otherwise
            // sending fails.
            if (!SerialPort.IsOpen && !USBPort.IsOpen)
            {
                if (USBPort.DeviceName.Length > 0)
                    USBPort.Open();
                else
                    throw new MeterNotAvailableException("The port is not open");
            }
            // The timeout is used only in this trace text; for example, 3 bytes with a timeout of
            // 555 trace as "Send Bytes=03 Timeout=0555".
            StringBuilder displayText = new StringBuilder(string.Format("\t<Send Bytes={0:00} Timeout={1:0000}>", count, timeout));
            for (int i = 0; i < count; i++)
            {
                displayText.Append(string.Format(" 0x{0}", sendBuffer[i].ToString("X2")));
            }
            displayText.Append("</Send>");
            tracer.WriteLine(displayText.ToString());
            // If both ports are open, the USB device is used.
            if (USBPort.IsOpen)
            {
                USBPort.Write(sendBuffer);
            }
            else if (SerialPort.IsOpen)
            {
                SerialPort.Write(sendBuffer, 0, count);
            }
        }

        private void Receive(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Takes every byte buffered so far, which may be part of a frame or run past its
                // ETX.
                int bytesIn = SerialPort.BytesToRead;
                byte[] localBuffer = new byte[bytesIn];
                SerialPort.Read(localBuffer, 0, bytesIn);

                StringBuilder displayText = new StringBuilder(string.Format("\t<Receive Bytes={0:00}          >", bytesIn), 100);
                for (int i = 0; i < bytesIn; i++)
                {
                    displayText.Append(string.Format(" 0x{0:X2}", localBuffer[i]));
                    switch (localBuffer[i])
                    {
                        case (byte)ControlSignal.ACK:
                        case (byte)ControlSignal.NAK:
                            // The meter's answer to a sent message, never frame data: a rejected
                            // message goes unanswered and the command sends it again.
                            break;
                        case (byte)ControlSignal.STX:
                            // STX discards any partial frame and its sums, so bytes that came
                            // before it do not carry into the next check.
                            buffer.Clear();
                            V0 = 0;
                            V1 = 0;
                            messageStarted = true;
                            lastByteStuffed = false;
                            break;
                        // The DLE itself is neither stored nor summed; the next byte has bit 7
                        // cleared, so 0x82 becomes 0x02.
                        case (byte)ControlSignal.DLE:
                            lastByteStuffed = true;
                            break;
                        // The check and the reply wait until the whole chunk has been scanned.
                        case (byte)ControlSignal.ETX:
                            messageComplete = true;
                            messageStarted = false;
                            break;
                        // Handled the same way as an ordinary data byte.
                        case (byte)ControlSignal.SYN:
                            if (lastByteStuffed)
                            {
                                lastByteStuffed = false;
                                localBuffer[i] &= 127;
                            }
                            buffer.Add(localBuffer[i]);
                            // Example: class 0x01, header 0x02 and check bytes 248 and 4 give
                            // V0/V1 of 1/1, then 3/4, then 251/0, then 0/0, so the frame is
                            // accepted.
                            V0 = (V0 + localBuffer[i]) % 255;
                            V1 = (V1 + V0) % 255;
                            break;
                        default:
                            if (lastByteStuffed)
                            {
                                lastByteStuffed = false;
                                localBuffer[i] &= 127;
                            }
                            buffer.Add(localBuffer[i]);
                            V0 = (V0 + localBuffer[i]) % 255;
                            V1 = (V1 + V0) % 255;
                            break;
                    }
                }
                displayText.Append("</Receive>");
                tracer.WriteLine(displayText.ToString());
                if (messageComplete)
                {
                    messageComplete = false;
                    // Both sums are 0 only when the check bytes match the rest of the frame.
                    if ((V0 == 0) && (V1 == 0))
                    {
                        SendBytes(new byte[] { Convert.ToByte(ControlSignal.ACK) }, 555);
                        buffer.TrimExcess();
                        // Removes the two check bytes. An empty frame, STX followed directly by
                        // ETX, also sums to 0 and is ACKed, but this call then throws and the
                        // exception goes to the field.
                        buffer.RemoveRange(buffer.Count - 2, 2);
                        ResponseMessage response = messageFactory.CreateResponse(buffer);
                        // A null response means nothing is passed to the meter.
                        if (response != null)
                            meter.SetValue(response);
                    }
                    else
                        SendBytes(new byte[] { Convert.ToByte(ControlSignal.NAK) }, 555);
                    // The sums are reset after an ETX as well as at the next STX.
                    V0 = 0;
                    V1 = 0;
                }
            }
            catch (Exception ex)
            {
                // Failures of the ACK or NAK send also land here.
                exception = ex; // ignore & continue
            }
        }

        /// <summary>
        /// Closes and reopens the serial port with break set and DTR off in between, then resets
        /// the USB device if it is open. Both paths end with a one-second wait. Parser state is
        /// left alone; the next STX clears it.
        /// </summary>
        public void Reset()
        {
            tracer.WriteLine("\t*** Still no response... defribullating");
            if (SerialPort.IsOpen)
            {
                SerialPort.BreakState = true;
                SerialPort.DtrEnable = false;
                SerialPort.Close();
                tracer.WriteLine(string.Format("\t<Port closed.  Waiting 500ms for meter to acclimatize.>{0}", Environment.NewLine));
                System.Threading.Thread.Sleep(500);
                SerialPort.Open();
                SerialPort.BreakState = false;
                SerialPort.DtrEnable = true;
                tracer.WriteLine(string.Format("\t<Port reset.  Waiting 1000ms for buffers to clear.>{0}", Environment.NewLine));

            }
            if(USBPort.IsOpen)
            {
                USBPort.Reset();
            }
            System.Threading.Thread.Sleep(1000);
            tracer.WriteLine(string.Format("\t*** Ready to go again{0}", Environment.NewLine));
        }

        /// <summary>
        /// USB errors during reset are logged to the file rather than thrown; USBPort.Dispose then
        /// aborts its read thread.
        /// </summary>
        public void Dispose()
        {
            SerialPort.Dispose();
            try
            {
                if (USBPort.IsOpen)
                {
                    USBPort.Reset();
                    USBPort.Close();
                }

                MyLogger.Log(" Close USB Port");

            }
            catch (Exception ex)
            {
                MyLogger.Log(" Close USB Port Exception :: "+ ex.Message);
            }

            USBPort.Dispose();
        }


        // ======
        // Helper Methods

        /// <summary>
        /// Alternate whether A-bit or B-bit in message class.
        /// </summary>
        private MessageClass SetSequenceBit(MessageClass messageClass)
        {
            // USB messages carry no sequence bit.
            if (this.USBPort.IsOpen)
                return messageClass;
            // Bit 7 flips only when the same class is sent twice in a row. For example, 0x05 then
            // 0x05 go out as 0x05 then 0x85, and a third 0x05 differs from the stored 0x85, so it
            // is sent as 0x05.
            if (messageClass == lastMessageClass)
                messageClass = (MessageClass)(byte)(Convert.ToByte(messageClass) ^ 0x80);
            lastMessageClass = messageClass;
            return messageClass;
        }

        /// <summary>
        /// Calculate the ARC bytes.
        /// </summary>
        private byte[] CalculateARC(MessageClass messageClass, MessageHeader messageHeader, byte[] messageData)
        {
            // These locals hide the receive sums of the same names; they are summed in the same
            // order the receiver sees the bytes: class, header, then data.
            byte V0 = 0x00;
            byte V1 = 0x00;
            byte modulo = 0xff;

            V0 = (byte)((V0 + Convert.ToByte(messageClass)) % modulo);
            V1 = (byte)((V1 + V0) % modulo);
            V0 = (byte)((V0 + Convert.ToByte(messageHeader)) % modulo);
            V1 = (byte)((V1 + V0) % modulo);
            foreach (byte aByte in messageData)
            {
                V0 = (byte)((V0 + aByte) % modulo);
                V1 = (byte)((V1 + V0) % modulo);
            }
            // The first byte is chosen so that adding it to the running sums makes V1 zero, and
            // the second then brings V0 to zero as well. Because each sum is at most 254, 510
            // keeps the subtraction non-negative; for example, sums 3 and 4 give (510-7)%255 =
            // 248, followed by 4.
            return new byte[] { (byte)((510 - (V0 + V1)) % modulo), V1 };
        }

        /// <summary>
        /// Looks at each byte, one at a time, and stuffs them according to the
        /// protocol specification.
        /// </summary>
        /// <param name="bytesToStuff">An unstuffed data array of bytes.</param>
        /// <returns>A stuffed data array of bytes.</returns>
        private byte[] StuffBytes(byte[] bytesToStuff)
        {
            // Each of the five control values is replaced by DLE and a marker byte whose low seven
            // bits Receive restores. SYN and all other bytes pass through unchanged.
            List<byte> stuffed = new List<byte>();
            foreach (byte aByte in bytesToStuff)
            {
                if (aByte == Convert.ToByte(ControlSignal.ACK))
                {
                    stuffed.Add(Convert.ToByte(ControlSignal.DLE));
                    stuffed.Add((byte)0x86);
                }
                else if (aByte == Convert.ToByte(ControlSignal.DLE))
                {
                    stuffed.Add(Convert.ToByte(ControlSignal.DLE));
                    stuffed.Add((byte)0x90);
                }
                else if (aByte == Convert.ToByte(ControlSignal.ETX))
                {
                    stuffed.Add(Convert.ToByte(ControlSignal.DLE));
                    stuffed.Add((byte)0x83);
                }
                else if (aByte == Convert.ToByte(ControlSignal.NAK))
                {
                    stuffed.Add(Convert.ToByte(ControlSignal.DLE));
                    stuffed.Add((byte)0x95);
                }
                else if (aByte == Convert.ToByte(ControlSignal.STX))
                {
                    stuffed.Add(Convert.ToByte(ControlSignal.DLE));
                    stuffed.Add((byte)0x82);
                }
                else
                {
                    stuffed.Add(aByte);
                }
            }
            return stuffed.ToArray();
        }
        /// <summary>
        /// Runs on the USB read thread. Each report is treated as one complete message, with no
        /// framing, stuffing or check; the buffer is cleared first.
        /// </summary>
        private void ReceiveUSB(byte[] localBuffer)
        {
            buffer.Clear();
            int bytesIn = localBuffer.Length;
            StringBuilder displayText = new StringBuilder(string.Format("\t<Receive Bytes={0:00}          >", bytesIn), 100);
            for (int i = 0; i < bytesIn; i++)
            {
                displayText.Append(string.Format(" 0x{0:X2}", localBuffer[i]));
                buffer.Add(localBuffer[i]);
            }
            displayText.Append("</Receive>");
            tracer.WriteLine(displayText.ToString());
            try
            {
                ResponseMessage response = messageFactory.CreateResponse(buffer);
                if (response != null)
                    meter.SetValue(response);
            }
            catch (Exception ex)
            {
                // As on the serial path: the read thread must not end, so callers inspect this
                // field instead.
                exception = ex;
            }
        }
    }
}

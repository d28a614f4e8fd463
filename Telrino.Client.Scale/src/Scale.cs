/*
 * Reads a weight, and for some devices package dimensions, from one of four sources: a scale on a
 * serial port, a USB HID scale, an external measuring component, or a fixed test source. The
 * results are stored as strings in a shared Measurement. Weigh and Zero take a process-wide lock,
 * call OpenConnection to load Config and open the configured device, dispatch on the interface
 * type or scale type, and close the device in a finally block. Most serial drivers write a
 * device-specific request, poll the port every 250 ms until a terminator arrives or a time limit
 * passes, log both directions and parse the reply text. Most failures are raised through Error,
 * which always throws a ScaleException, so they reach the caller as exceptions rather than as a
 * false return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;

using Telrino.Client.Scale.HID;

namespace Telrino.Client.Scale
{
    /// <summary>
    /// Each instance keeps its own device handles and Measurement, and Config may be assigned
    /// before the first call instead of being loaded on demand.
    /// </summary>
    class Scale
    {
        /// <summary>
        /// Holds the latest results as strings and stays the same object across calls. Weigh resets
        /// it and then fills it, Zero overwrites its weight and dimension fields with "0", and
        /// callers read it after a call returns.
        /// </summary>
        public Measurement Measurement = new Measurement();

        /// <summary>
        /// Leaves every handle and the configuration unset. Nothing is opened or loaded until
        /// OpenConnection runs at the start of Weigh or Zero.
        /// </summary>
        public Scale()
        {
            this.SerialPort = null;
            this.UsbScale = null;
            this.ScaleType = null;
            // A null Config is the signal OpenConnection uses to create and load one on first use.
            this.Config = null;
            this.InternalTests = 0;
        }

        /// <summary>
        /// Opens the configured device, fills Measurement through the reader for the current
        /// interface type, and closes the device again. It returns the reader's result. An
        /// interface type that matches no case returns false with no error, while read failures
        /// surface as a ScaleException.
        /// </summary>
        public bool Weigh()
        {
            // The lock is held for the whole blocking exchange, which can last several seconds for
            // the slower serial drivers, so a second caller waits until the first read has
            // finished.
            lock (inUse)
            {
                bool isSuccessful = false;
                try
                {
                    // Opening sits inside the try so that a failure to open the port or device is
                    // logged and reported like any other error, and the finally block still closes
                    // whatever was opened.
                    this.OpenConnection();
                    // Reset runs only after a successful open, so when opening fails the
                    // Measurement keeps the values from the previous call.
                    this.Measurement.Reset();
                    // InterfaceType was refreshed from Config by OpenConnection just above, so a
                    // change in settings takes effect on the next call.
                    switch (this.InterfaceType)
                    {
                        case InterfaceType.InternalTest:
                            isSuccessful = this.WeighInternalTest();
                            break;
                        case InterfaceType.USB:
                            isSuccessful = this.WeighUSB();
                            break;
                        case InterfaceType.Serial:
                            isSuccessful = this.WeighSerial();
                            break;
                        case InterfaceType.QubeVu:
                            isSuccessful = this.WeighQubeVu();
                            break;
                    }
                }
                catch (ScaleException Ex)
                {
                    // Error always throws, so a ScaleException from a reader leaves this method as
                    // a new ScaleException with the same message, after the finally block has
                    // closed the connection.
                    this.Error(Ex.Message);
                }
                catch (Exception Ex)
                {
                    // Any other exception has its own message written to the log, while the caller
                    // sees only the generic text below, carried by a ScaleException.
                    Logger.LogString(Ex.Message, "Exception", this.Config);
                    this.Error("Unable to read response from scale.  Please consult with an Administrator.");
                }
                finally
                {
                    // Runs on success and on every error path, so the port or HID handle is
                    // released before the result or the exception leaves the method.
                    this.CloseConnection();
                }
                return isSuccessful;
            }
        }

        /// <summary>
        /// Sends a zero command and reports whether the scale accepted it. Only the two scale types
        /// in the first case are handled, and every other type ends in a ScaleException. As in
        /// Weigh, errors reach the caller as exceptions.
        /// </summary>
        public bool Zero()
        {
            lock (inUse)
            {
                // The stored readings are set to "0" before the device is contacted, so they read
                // zero even when the command later fails.
                this.Measurement.Weight = "0";
                this.Measurement.WeightMajor = "0";
                this.Measurement.WeightMinor = "0";
                this.Measurement.Length = "0";
                this.Measurement.Width = "0";
                this.Measurement.Height = "0";

                string rxInput = string.Empty;
                // Counts time spent polling. The loop below adds 250 ms per pass and stops at 2000
                // ms, so the reply gets at most eight reads.
                int msWaited = 0;

                bool isSuccessful = false;
                try
                {
                    this.OpenConnection();
                    switch (this.ScaleType)
                    {
                        case SerialScaleType.PitneyBowesJ0JNJBImperial:
                        case SerialScaleType.PitneyBowesJ0JNJBMetric:
                            // Only the command character is sent. The reply is treated as complete
                            // once it holds both STX and CR.
                            this.SerialPort.Write("Z");
                            while ((!(rxInput.Contains("\u0002") && rxInput.Contains("\r"))) && msWaited < 2000)
                            {
                                // ReadExisting returns whatever has already arrived without
                                // waiting, so the sleep sets the polling rate and the loop builds
                                // the reply up piece by piece.
                                System.Threading.Thread.Sleep(250);
                                msWaited += 250;
                                rxInput += this.SerialPort.ReadExisting();
                            }
                            // A reply still incomplete when the loop ran out of time is a timeout.
                            if (!(rxInput.Contains("\u0002") && rxInput.Contains("\r")))
                            {
                                isSuccessful = false;
                                throw new ScaleException("Unable to read response from scale within timeout period.");
                            }
                            // Framing characters, spaces and question marks are removed so that
                            // the first remaining character is the one whose code is tested below.
                            rxInput = rxInput.Replace("\u0002", "");
                            rxInput = rxInput.Replace("\r", "");
                            rxInput = rxInput.Replace(" ", "");
                            rxInput = rxInput.Replace("?", "");
                            // Success means the bit with value 8 is clear in the ASCII code of the
                            // first remaining character. For example, '0' is 48 and 48 & 8 is 0,
                            // giving true, while '8' is 56 and 56 & 8 is 8, giving false. If
                            // nothing remains after stripping, indexing the empty byte array
                            // throws and the generic handler reports it.
                            isSuccessful = !(System.Convert.ToBoolean(System.Convert.ToInt32(Encoding.ASCII.GetBytes(rxInput)[0]) & 8));
                            break;

                        default:
                            // Scale types without a zero command land here, and so does a null
                            // ScaleType.
                            throw new ScaleException("The requested zero operation is not supported for the configured scale type.");
                    }
                }
                catch (ScaleException Ex)
                {
                    this.Error(Ex.Message);
                }
                catch (Exception Ex)
                {
                    Logger.LogString(Ex.Message, "Exception", this.Config);
                    this.Error("Unable to read response from scale.  Please consult with an Administrator.");
                }
                finally
                {
                    // Closing happens even when the command was never written, since opening may
                    // have succeeded before the failure.
                    this.CloseConnection();
                }
                return isSuccessful;
            }
        }

        /// <summary>
        /// Supplies fixed values for the test interface without touching any device: 1.5 for
        /// Weight, 1 and 8 for the two weight parts (1 + 8 / 16 is 1.5, matching the
        /// pounds-and-ounces split used elsewhere), and 10, 11 and 12 for the dimensions.
        /// </summary>
        private bool WeighInternalTest()
        {
            bool isSuccessful = true;
            // Pauses 250 ms, the same step the serial polling loops use.
            System.Threading.Thread.Sleep(250);
            this.Measurement.Weight = "1.5";
            this.Measurement.WeightMajor = "1";
            this.Measurement.WeightMinor = "8";
            this.Measurement.Length = "10";
            this.Measurement.Width = "11";
            this.Measurement.Height = "12";
            return isSuccessful;
        }

        /// <summary>
        /// Reads one HID input report and decodes a status, a unit code, a signed exponent and a
        /// 16-bit raw value from fixed byte positions. Gram, kilogram, ounce and pound codes are
        /// converted into a KG or LB result with major and minor parts. Every other status or unit
        /// ends in a ScaleException.
        /// </summary>
        private bool WeighUSB()
        {
            bool isSuccessful = false;
            // UsbScale is null unless OpenConnection created it, which happens only for the USB
            // interface type.
            if (this.UsbScale != null)
            {
                try
                {
                    // Passes 250 to Read. A report whose Data is too short for the byte positions
                    // used below throws, and the generic catch turns that into a device-selection
                    // message.
                    HidDeviceData inData = this.UsbScale.Read(250);

                    // Byte 1 carries the status and byte 2 the unit code. Byte 0 is not used here.
                    int status = Convert.ToInt16(inData.Data[1]);
                    int unitOfMeasurement = Convert.ToInt16(inData.Data[2]);
                    // Casting through sbyte is what gives the exponent its sign. Reading the byte
                    // directly would turn negative exponents into large positive ones.
                    double exponent = Convert.ToDouble((sbyte)inData.Data[3]);
                    decimal rawWeight, d4, d5;

                    // Bytes 4 and 5 hold the raw value, low byte first. They are combined only
                    // once the status is known to be usable.
                    d4 = Convert.ToDecimal(inData.Data[4]);
                    d5 = Convert.ToDecimal(inData.Data[5]);
                    // The whole report is logged before the status check, so rejected reports are
                    // still recorded.
                    Logger.LogByteArray(inData.Data, "USB scale data", this.Config);

                    if ((status == 2) || (status == 4))		// stable or safe range weight
                    {
                        // Combines the two bytes little-endian. For example, byte 4 = 44 and byte
                        // 5 = 1 give 1 × 256 + 44 = 300.
                        rawWeight = d5 * new decimal(256) + d4;
                        if (exponent != 0)
                        {
                            // The exponent byte is signed. For example, 0xFF (-1) gives 10^-1, so
                            // a raw 300 becomes 30.0. An exponent of 0 leaves the raw value unscaled.
                            rawWeight *= (decimal)Math.Pow(10, exponent);
                        }

                        float weightInOunces, weight, weightInGrams;
                        switch (unitOfMeasurement)
                        {
                            // Grams are turned into kilograms. Major is the whole kilograms and
                            // Minor is the remainder in grams. For example, 1250 g gives major 1,
                            // minor 250 and weight 1.25.
                            case 2:					// SI-g: Weight(g) = raw * 10^exponent
                                weightInGrams = (float)rawWeight;
                                weight = weightInGrams / 1000.0f;
                                this.Measurement.WeightUoM = "KG";
                                this.Measurement.WeightMajor = Math.Floor(weight).ToString();
                                // Rounding to five places trims the binary noise that float values
                                // carry once they are widened to double for Math.Round. Without
                                // it, a value such as a float 0.1 would print with many extra
                                // digits.
                                this.Measurement.WeightMinor = Math.Round(weightInGrams % 1000.0f, 5, MidpointRounding.AwayFromZero).ToString();
                                this.Measurement.Weight = Math.Round(weight, 5, MidpointRounding.AwayFromZero).ToString();
                                break;

                            case 3:					// SI-kg: Weight(kg) = raw * 10^exponent
                                // A kilogram reading is expanded to grams only to find the
                                // remainder. For example, raw 1.25 gives 1250 grams, major 1,
                                // minor 250 and weight 1.25.
                                weight = (float)rawWeight;
                                weightInGrams = weight * 1000.0f;
                                this.Measurement.WeightUoM = "KG";
                                this.Measurement.WeightMajor = Math.Floor(weight).ToString();
                                this.Measurement.WeightMinor = Math.Round(weightInGrams % 1000.0f, 5, MidpointRounding.AwayFromZero).ToString();
                                this.Measurement.Weight = Math.Round(weight, 5, MidpointRounding.AwayFromZero).ToString();
                                break;

                            case 11:					// NonSI-ounce: Weight(oz) = raw * 10^exponent
                                // Ounces are reported as pounds, with the leftover ounces as the
                                // minor part. For example, 40 oz gives weight 2.5, major 2 and
                                // minor 40 % 16 = 8.
                                weightInOunces = (float)rawWeight;
                                weight = weightInOunces / 16.0f;
                                this.Measurement.WeightUoM = "LB";
                                this.Measurement.WeightMajor = Math.Floor(weight).ToString();
                                this.Measurement.WeightMinor = Math.Round(weightInOunces % 16.0f, 5, MidpointRounding.AwayFromZero).ToString();
                                this.Measurement.Weight = Math.Round(weight, 5, MidpointRounding.AwayFromZero).ToString();
                                break;
                            case 12:					// NonSI-pound: Weight(lb) = raw * 10^exponent
                                // Pounds are turned into ounces and back so the split matches the
                                // ounce case. For example, 2.5 lb gives 40 oz, major floor(40 /
                                // 16) = 2 and minor 8.
                                weight = (float)rawWeight;
                                weightInOunces = weight * 16.0f;
                                this.Measurement.WeightUoM = "LB";
                                this.Measurement.WeightMajor = Math.Floor(weightInOunces / 16.0f).ToString();
                                this.Measurement.WeightMinor = Math.Round(weightInOunces % 16.0f, 5, MidpointRounding.AwayFromZero).ToString();
                                this.Measurement.Weight = Math.Round(weight, 5, MidpointRounding.AwayFromZero).ToString();
                                break;
                            // An unknown unit code reads no weight.
                            default:
                                rawWeight = 0;
                                this.Error("No weight could be read. The USB scale was not ready, out of range or mis-configured.");
                                break;
                        }
                        // Reached only by the four unit cases, since Error in the default branch
                        // throws.
                        isSuccessful = true;
                    }

                    else
                    {
                        // Any status other than 2 or 4 is reported through Error, which throws a
                        // ScaleException.
                        this.Error("No weight could be read. The USB scale was not ready, out of range or mis-configured.");
                    }

                }
                catch (ScaleException)
                {
                    // A ScaleException raised by Error above is passed on unchanged, so its
                    // specific message is not replaced by the generic one below.
                    throw;
                }
                catch (Exception Ex)
                {
                    // Other failures, such as a report too short for the byte positions used, are
                    // logged and replaced by a message about device selection.
                    Logger.LogString(Ex.Message, "Exception", this.Config);
                    this.Error("The USB Scale could not be read. Please ensure that the correct device has been selected and it is available for use.");
                }
            }
            else
            {
                // Error throws here, so the return below is not reached on this path.
                this.Error("No USB scale was selected.");
            }
            return isSuccessful;
        }

        /// <summary>
        /// Drives the serial scale named by ScaleType over the port opened by OpenConnection. Each
        /// case sends its request (or only listens), polls the port, logs both directions and
        /// parses the reply text into Measurement. Problems are raised as ScaleException and caught
        /// once at the end, logged, and thrown again through Error. Other exception types are not
        /// caught here and reach the generic handler in Weigh.
        /// </summary>
        private bool WeighSerial()
        {
            // Starts true, so any case that finishes without throwing counts as success. Inside
            // the switch, only the pounds-and-ounces branch of the frame-based listener further
            // down assigns it.
            bool isSuccessful = true;

            string message = string.Empty;
            string rxInput = string.Empty;
            // Shared by every case as the poll counter. The multi-query case resets it before each
            // further request.
            int msWaited = 0;

            bool hasWeight = false;
            string txOutput = string.Empty;

            try
            {
                // A null ScaleType matches no case and reaches the default, which throws.
                switch (this.ScaleType)
                {
                    case SerialScaleType.PitneyBowesJ0JNJBImperial:
                        #region PitneyBowesJ0JNJBImperial
                        // The Imperial request is the single character W. The reply is complete
                        // once both STX and CR have arrived, with up to 2000 ms of polling.
                        txOutput = "W";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        while ((!(rxInput.Contains("\u0002") && rxInput.Contains("\r"))) && msWaited < 2000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                        }
                        // The response is logged whether or not it is complete, so a timeout still
                        // leaves the partial text in the log.
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                        if (!(rxInput.Contains("\u0002") && rxInput.Contains("\r")))
                        {
                            throw new ScaleException("Unable to read response from scale within timeout period.");
                        }
                        else
                        {
                            // After framing and spaces are removed, the reply is expected to read
                            // as pounds, then lb, then ounces, then oz.
                            rxInput = rxInput.Replace("\u0002", "");
                            rxInput = rxInput.Replace("\r", "");
                            rxInput = rxInput.Replace(" ", "");
                            if (rxInput.Contains("lb"))
                            {
                                // Turning lb into a separator splits pounds from ounces. For
                                // example, "3lb4.5oz" becomes "3|4.5oz", which splits into "3" and
                                // "4.5oz", and dropping the oz suffix leaves 4.5.
                                rxInput = rxInput.Replace("lb", "|");
                                string[] weights = rxInput.Split('|');
                                // A reply with pounds only, such as "3lb", splits into "3" and an
                                // empty string, which is treated as 0 ounces.
                                if (string.IsNullOrEmpty(weights[1]))
                                {
                                    weights[1] = "0";
                                }
                                else
                                {
                                    weights[1] = weights[1].Replace("oz", "");
                                }
                                this.Measurement.WeightMajor = Math.Round(Convert.ToDouble(weights[0]), 5, MidpointRounding.AwayFromZero).ToString();
                                this.Measurement.WeightMinor = Math.Round(Convert.ToDouble(weights[1]), 5, MidpointRounding.AwayFromZero).ToString();
                                // Ounces are added as sixteenths of a pound, so 3 lb and 4.5 oz
                                // give 3 + 4.5 × 0.0625 = 3.28125.
                                this.Measurement.Weight = Math.Round(Convert.ToDouble(weights[0]) + (Convert.ToDouble(weights[1]) * 0.0625), 5, MidpointRounding.AwayFromZero).ToString();
                            }
                            else
                            {
                                // A reply with no lb marker carries no weight.
                                throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                            }
                        }
                        #endregion
                        break;

                    case SerialScaleType.PitneyBowesJ0JNJBMetric:
                        #region PitneyBowesJ0JNJBMetric
                        // The metric request is D, and the reply must have the same STX and CR
                        // framing as in the Imperial case.
                        txOutput = "D";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        while ((!(rxInput.Contains("\u0002") && rxInput.Contains("\r"))) && msWaited < 2000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                        }
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                        if (!(rxInput.Contains("\u0002") && rxInput.Contains("\r")))
                        {
                            throw new ScaleException("Unable to read response from scale within timeout period.");
                        }
                        else
                        {
                            rxInput = rxInput.Replace("\u0002", "");
                            rxInput = rxInput.Replace("\r", "");
                            rxInput = rxInput.Replace(" ", "");
                            if (rxInput.Contains("kg"))
                            {
                                rxInput = rxInput.Replace("kg", "");
                                // The kg suffix is removed and the rest is parsed. For example,
                                // "1.250kg" gives 1.25 kg, 1250 g, major 1 and minor 250, and
                                // Weight is stored in kilograms.
                                double rawKg = Math.Round(Convert.ToDouble(rxInput), 5, MidpointRounding.AwayFromZero);
                                double rawG = rawKg * 1000d;
                                this.Measurement.WeightMajor = Math.Floor(rawG / 1000).ToString();
                                this.Measurement.WeightMinor = Math.Round(rawG % 1000, 5, MidpointRounding.AwayFromZero).ToString();
                                this.Measurement.Weight = rawKg.ToString();
                            }
                            else
                            {
                                throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                            }
                        }
                        #endregion
                        break;


                    case SerialScaleType.DetectoAS410:
                        #region DetectoAS410
                        // Sends a two-character request and then polls for ETX for up to 2000 ms.
                        txOutput = "\x0f" + "~";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        while (!(rxInput.Contains("\x03")) && msWaited < 2000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                        }
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                        // An empty reply is an error, while a non-empty reply still lacking ETX
                        // after the time limit is parsed anyway.
                        if (!string.IsNullOrEmpty(rxInput))
                        {
                            try
                            {
                                // Pounds and ounces are each read from the four characters just
                                // before " LB" and " OZ" in the upper-cased reply. For example, "
                                // 12 LB  8.0 OZ" gives "  12" and " 8.0", so Weight is 12 + 8 / 16
                                // = 12.5 while WeightMinor keeps the raw 8.
                                string stripped = rxInput.ToUpper();
                                int lbStart = (stripped.IndexOf(" LB") - 4);
                                float weightMajor = float.Parse(stripped.Substring(lbStart, 4));
                                this.Measurement.WeightMajor = weightMajor.ToString();
                                int ozStart = (stripped.IndexOf(" OZ") - 4);
                                float weightMinor = (float.Parse(stripped.Substring(ozStart, 4))) / 16;
                                this.Measurement.WeightMinor = float.Parse(stripped.Substring(ozStart, 4)).ToString();
                                this.Measurement.Weight = Math.Round((weightMajor + weightMinor), 5, MidpointRounding.AwayFromZero).ToString();
                            }
                            catch
                            {
                                // Any failure in the block becomes the standard no-weight
                                // ScaleException. This includes a missing marker, which makes the
                                // start index negative so that Substring throws.
                                throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                            }
                        }
                        else
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }
                        #endregion
                        break;


                    case SerialScaleType.DetectoAS420D:
                        #region DetectoAS420D
                        // Uses the same request and ETX wait as the case above, but takes the
                        // weight as a single number.
                        txOutput = "\x0f" + "~";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        while (!(rxInput.Contains("\x03")) && msWaited < 2000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                        }
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                        if (!string.IsNullOrEmpty(rxInput))
                        {
                            float weight;
                            // The weight is the second space-separated token. For example, " 12.5
                            // lb" splits into "", "12.5" and "lb", giving 12.5. A reply with no
                            // space has no second token, and the resulting
                            // IndexOutOfRangeException is not a ScaleException, so it goes to the
                            // generic handler in Weigh.
                            if (float.TryParse(rxInput.Split(' ')[1], out weight))
                            {
                                this.Measurement.SetMajorMinor(weight, "lbs");
                                this.Measurement.Weight = weight.ToString();
                            }
                            else
                            {
                                throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                            }
                        }
                        else
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }
                        #endregion
                        break;


                    case SerialScaleType.ExpressCube150250:
                        #region ExpressCube150250

                        #region Weight Dimension Dims
                        {

                            // Four queries are sent in turn, each answered by a comma-separated
                            // line ending in CR and LF. The answer to code 48 is stored as the
                            // weight, 47 as the length, 46 as the width and 45 as the height.
                            txOutput = "EC,GET,48,\r\n";
                            this.SerialPort.Write(txOutput);
                            Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                            // The loop waits for both CR and LF, as the check after it needs both.
                            while (!(rxInput.Contains("\r") && rxInput.Contains("\n")) && msWaited < 3000)
                            {
                                System.Threading.Thread.Sleep(250);
                                msWaited += 250;
                                rxInput += this.SerialPort.ReadExisting();
                            }
                            Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                            // A reply still missing either line ending after 3000 ms counts as a
                            // failed value.
                            if (!string.IsNullOrEmpty(rxInput) && rxInput.Contains("\r") && rxInput.Contains("\n"))
                            {
                                try
                                {
                                    float weight = 0;
                                    // The value is the fourth comma-separated field. For example,
                                    // "EC,GET,48,12.5\r\n" gives "12.5\r\n", and float.TryParse
                                    // accepts the trailing CR and LF as white space, giving 12.5.
                                    if (float.TryParse(rxInput.Split(',')[3], out weight))
                                    {
                                        this.Measurement.SetMajorMinor(weight, "lbs");
                                        this.Measurement.Weight = weight.ToString();
                                    }
                                    else
                                    {
                                        throw new Exception();
                                    }
                                }
                                catch
                                {
                                    // Failures are collected instead of thrown, so the remaining
                                    // queries still run. A reply without a fourth field also ends
                                    // here, because the index error is caught.
                                    message += "No weight could be read. The scale was not ready, out of range or mis-configured." + "\r" + "\n";
                                }
                            }
                            else
                            {
                                message += "No weight could be read. The scale was not ready, out of range or mis-configured." + "\r" + "\n";
                            }

                            // The buffer and timer are cleared before each new query. Otherwise
                            // the CR and LF already in the buffer would end the next wait at once,
                            // and the old reply would be parsed again.
                            rxInput = string.Empty;
                            msWaited = 0;
                            txOutput = "EC,GET,47,\r\n";
                            this.SerialPort.Write(txOutput);
                            Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                            while (!(rxInput.Contains("\r") && rxInput.Contains("\n")) && msWaited < 3000)
                            {
                                System.Threading.Thread.Sleep(250);
                                msWaited += 250;
                                rxInput += this.SerialPort.ReadExisting();
                            }
                            Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                            if (!string.IsNullOrEmpty(rxInput) && rxInput.Contains("\r") && rxInput.Contains("\n"))
                            {
                                try
                                {
                                    float length = 0;
                                    if (float.TryParse(rxInput.Split(',')[3], out length))
                                    {
                                        this.Measurement.Length = length.ToString();
                                    }
                                    else
                                    {
                                        throw new Exception();
                                    }
                                }
                                catch
                                {
                                    message += "No length could be read. The scale was not ready, out of range or mis-configured." + "\r" + "\n";
                                }
                            }
                            else
                            {
                                message += "No length could be read. The scale was not ready, out of range or mis-configured." + "\r" + "\n";
                            }

                            rxInput = string.Empty;
                            msWaited = 0;
                            txOutput = "EC,GET,46,\r\n";
                            this.SerialPort.Write(txOutput);
                            Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                            while (!(rxInput.Contains("\r") && rxInput.Contains("\n")) && msWaited < 3000)
                            {
                                System.Threading.Thread.Sleep(250);
                                msWaited += 250;
                                rxInput += this.SerialPort.ReadExisting();
                            }
                            Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                            if (!string.IsNullOrEmpty(rxInput) && rxInput.Contains("\r") && rxInput.Contains("\n"))
                            {
                                try
                                {
                                    float width = 0;
                                    if (float.TryParse(rxInput.Split(',')[3], out width))
                                    {
                                        this.Measurement.Width = width.ToString();
                                    }
                                    else
                                    {
                                        throw new Exception();
                                    }
                                }
                                catch
                                {
                                    message += "No width could be read. The scale was not ready, out of range or mis-configured." + "\r" + "\n";
                                }
                            }
                            else
                            {
                                message += "No width could be read. The scale was not ready, out of range or mis-configured." + "\r" + "\n";
                            }

                            rxInput = string.Empty;
                            msWaited = 0;
                            txOutput = "EC,GET,45,\r\n";
                            this.SerialPort.Write(txOutput);
                            Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                            while (!(rxInput.Contains("\r") && rxInput.Contains("\n")) && msWaited < 3000)
                            {
                                System.Threading.Thread.Sleep(250);
                                msWaited += 250;
                                rxInput += this.SerialPort.ReadExisting();
                            }
                            Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                            if (!string.IsNullOrEmpty(rxInput) && rxInput.Contains("\r") && rxInput.Contains("\n"))
                            {
                                try
                                {
                                    float height = 0;
                                    if (float.TryParse(rxInput.Split(',')[3], out height))
                                    {
                                        this.Measurement.Height = height.ToString();
                                    }
                                }
                                catch
                                {
                                    message += "No height could be read. The scale was not ready, out of range or mis-configured." + "\r" + "\n";
                                }
                            }
                            else
                            {
                                message += "No height could be read. The scale was not ready, out of range or mis-configured." + "\r" + "\n";
                            }
                            // If any value failed, one ScaleException lists each failure on its
                            // own line. Values that did parse stay in Measurement.
                            if (!string.IsNullOrEmpty(message))
                            {
                                throw new ScaleException(message);
                            }

                        }
                        #endregion

                        #endregion
                        break;

                    // The request is "W\r" and the loop waits for ETX. The weight is everything
                    // before the first "LB".
                    case SerialScaleType.Fairbanks7024534:
                        #region Fairbanks7024534
                        txOutput = "W" + "\r";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        while (!(rxInput.Contains("\x03")) && msWaited < 2000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                        }
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                        if (!string.IsNullOrEmpty(rxInput))
                        {
                            try
                            {
                                float weight = 0;
                                // Everything before the first LB, in any letter case, is parsed.
                                // For example, "  12.50 LB" followed by ETX gives pos 8 and the
                                // text "  12.50 ", which parses to 12.5. pos must be above 0 so
                                // there is at least one character to parse.
                                int pos = rxInput.ToUpper().IndexOf("LB");
                                if (pos > 0)
                                {
                                    if (float.TryParse(rxInput.Substring(0, pos), out weight))
                                    {
                                        this.Measurement.SetMajorMinor(weight, "lbs");
                                        this.Measurement.Weight = weight.ToString();
                                    }
                                    else
                                    {
                                        // These plain exceptions only jump to the catch below,
                                        // which replaces them with the standard ScaleException.
                                        throw new Exception();
                                    }
                                }
                                else
                                {
                                    throw new Exception();
                                }
                            }
                            catch
                            {
                                throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                            }
                        }
                        else
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }
                        #endregion
                        break;


                    case SerialScaleType.MettlerToledo:
                        #region MettlerToledo
                        // This driver also sends W, but the loop below runs for the full 2000 ms
                        // unless it breaks out after finding a reply framed by STX and CR.
                        txOutput = "W";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        hasWeight = false;
                        while (msWaited < 2000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                            // Each pass checks the accumulated text. An incomplete reply is logged
                            // and polling continues.
                            if (rxInput.Contains("\u0002") && rxInput.Contains("\r"))
                            {
                                Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                                rxInput = rxInput.Replace("\u0002", "");
                                rxInput = rxInput.Replace("\r", "");
                                float weight;
                                // A question mark, or text that does not parse as a number, means
                                // the reply carries status bits instead of a weight.
                                if (rxInput.Contains("?") || !(float.TryParse(rxInput, out weight)))
                                {
                                    rxInput = rxInput.Replace("?", "");
                                    // The first remaining character is turned into the bits of its
                                    // two-byte value, and bits 0 to 4 select the messages. For
                                    // example, a status character '1' has code 0x31, so bits 0, 4
                                    // and 5 are set, giving Scale In Motion and Centre of Zero;
                                    // bit 5 has no message.
                                    BitArray flags = new BitArray((BitConverter.GetBytes(rxInput[0])));
                                    message = string.Empty;
                                    if (flags[0] == true)
                                    {
                                        message += "Scale In Motion" + "\r" + "\n";
                                    }
                                    if (flags[1] == true)
                                    {
                                        message += "Over Capacity" + "\r" + "\n";
                                    }
                                    if (flags[2] == true)
                                    {
                                        message += "Under Zero" + "\r" + "\n";
                                    }
                                    if (flags[3] == true)
                                    {
                                        message += "Outside Capture Range" + "\r" + "\n";
                                    }
                                    if (flags[4] == true)
                                    {
                                        message += "Centre of Zero" + "\r" + "\n";
                                    }
                                    // When no status bit is set, the loop breaks with hasWeight still
                                    // false, and the code falls through to the generic "no weight"
                                    // error.
                                    if (string.IsNullOrEmpty(message))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        // Any set status bit ends the read with the combined
                                        // messages.
                                        throw new ScaleException(message);
                                    }
                                }
                                else
                                {
                                    // A clean numeric reply such as "12.34" after stripping is
                                    // passed to SetMajorMinor with the "lbs" unit and stored as
                                    // the weight.
                                    this.Measurement.SetMajorMinor(weight, "lbs");
                                    this.Measurement.Weight = weight.ToString();
                                    hasWeight = true;
                                }
                                break;
                            }
                            else
                            {
                                Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                            }
                        }
                        // Also covers a timeout, when no reply framed by STX and CR arrived within
                        // 2000 ms.
                        if (!hasWeight)
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }
                        #endregion
                        break;


                    case SerialScaleType.MettlerToledoPanther:
                        #region MettlerToledoPanther
                        // Sends SI followed by CR and LF, then waits until the buffer holds
                        // exactly 17 characters. A reply that reaches more than 17 characters
                        // never matches and fails after 2000 ms.
                        txOutput = "SI" + "\r" + "\n";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        while (!(rxInput.Length == 17) && msWaited < 2000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                        }
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                        if (!string.IsNullOrEmpty(rxInput) && rxInput.Length == 17)
                        {
                            // The reply text decides the outcome: "S S" means a weight to parse,
                            // "S D" is reported as Scale In Motion, and anything else is the
                            // generic failure.
                            if (rxInput.Contains("S S"))
                            {
                                float weight;
                                // The number is read from the 12 characters starting at index 4,
                                // and float.TryParse accepts padding spaces around it.
                                if (float.TryParse(rxInput.Substring(4, 12), out weight))
                                {
                                    this.Measurement.SetMajorMinor(weight, "lbs");
                                    this.Measurement.Weight = weight.ToString();
                                }
                                else
                                {
                                    throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                                }
                            }
                            else
                            {
                                if (rxInput.Contains("S D"))
                                {
                                    throw new ScaleException("Scale In Motion");
                                }
                                else
                                {
                                    throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                                }
                            }
                        }
                        else
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }
                        #endregion
                        break;


                    case SerialScaleType.NCIWeightronics:
                        #region NCIWeightronics
                        // Sends W and CR, then waits 350 ms before polling, so the total wait can
                        // reach 2350 ms.
                        txOutput = "W" + "\r";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        System.Threading.Thread.Sleep(350);
                        while (!(rxInput.Contains("\x03")) && msWaited < 2000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                        }
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                        if (!string.IsNullOrEmpty(rxInput))
                        {
                            // Takes the seven characters just before the first LB. For example,
                            // with LB at index 9, pos is 2 and characters 2 to 8, such as "
                            // 12.50", parse as 12.5. An LB before index 7, or no LB at all, gives
                            // a negative pos.
                            int pos = rxInput.ToUpper().IndexOf("LB") - 7;
                            if (pos >= 0)
                            {
                                float weight;
                                if (float.TryParse(rxInput.Substring(pos, 7), out weight))
                                {
                                    this.Measurement.SetMajorMinor(weight, "lbs");
                                    this.Measurement.Weight = weight.ToString();
                                }
                                else
                                {
                                    throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                                }
                            }
                            else
                            {
                                throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                            }
                        }
                        else
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }
                        #endregion
                        break;


                    case SerialScaleType.NCIWeightronics7815R:
                        #region NCIWeightronics7815R
                        // Uses the same request and 350 ms pause as the case above, but polling
                        // allows up to 3000 ms and the reply is cleaned before parsing.
                        txOutput = "W" + "\r";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        System.Threading.Thread.Sleep(350);
                        while (!(rxInput.Contains("\x03")) && msWaited < 3000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                        }
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                        // Every character with a code of 32 or less, which covers control
                        // characters and the space, is removed. The loop walks the original string
                        // even while rxInput is reassigned, because foreach keeps the string it
                        // started with. For example, "\n 12.5 LB\r" becomes "12.5LB".
                        foreach (char ch in rxInput)
                        {
                            if (ch <= 32)
                            {
                                rxInput = rxInput.Replace(ch.ToString(), "");
                            }
                        }
                        if (!string.IsNullOrEmpty(rxInput))
                        {
                            // With spaces gone, the number runs from the start up to LB. In
                            // "12.5LB", pos is 4 and "12.5" is parsed.
                            int pos = rxInput.ToUpper().IndexOf("LB");
                            if (pos > 0)
                            {
                                float weight;
                                if (float.TryParse(rxInput.Substring(0, pos), out weight))
                                {
                                    this.Measurement.SetMajorMinor(weight, "lbs");
                                    this.Measurement.Weight = weight.ToString();
                                }
                                else
                                {
                                    throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                                }
                            }
                            else
                            {
                                throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                            }
                        }
                        else
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }
                        #endregion
                        break;


                    case SerialScaleType.QuantronixCubiscan150:
                        #region QuantronixCubiscan150
                        // The request wraps M between STX and ETX and ends with CR and LF. This
                        // case allows the longest wait, 8000 ms.
                        txOutput = "\x02" + "M" + "\x03" + "\r" + "\n";
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);
                        while (!(rxInput.Contains("\r") && rxInput.Contains("\n")) && msWaited < 8000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                        }
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);
                        if (!string.IsNullOrEmpty(rxInput) && rxInput.Contains("\r") && rxInput.Contains("\n"))
                        {
                            // Length, width, height and weight are read from after the tags ,L,
                            // ,W, ,H and ,K. A reply lacking any one of the tags is rejected as a
                            // whole.
                            if (rxInput.Contains(",L") && rxInput.Contains(",W") && rxInput.Contains(",H") && rxInput.Contains(",K"))
                            {
                                float length = 0;
                                float width = 0;
                                float height = 0;
                                float weight = 0;

                                int start, finish;
                                string measurement;

                                // Each value runs from just after its tag to the next comma. For
                                // example, in "...,L 12.5,W..." the text " 12.5" parses to 12.5. A
                                // tag with no later comma makes the length negative so Substring
                                // throws, and that exception reaches the generic handler in Weigh.
                                // A value that fails to parse is left at 0.
                                start = rxInput.IndexOf(",L") + 2;
                                finish = rxInput.IndexOf(",", start);
                                measurement = rxInput.Substring(start, finish - start);
                                measurement.Replace(" ", "");
                                float.TryParse(measurement, out length);

                                start = rxInput.IndexOf(",W") + 2;
                                finish = rxInput.IndexOf(",", start);
                                measurement = rxInput.Substring(start, finish - start);
                                measurement.Replace(" ", "");
                                float.TryParse(measurement, out width);

                                start = rxInput.IndexOf(",H") + 2;
                                finish = rxInput.IndexOf(",", start);
                                measurement = rxInput.Substring(start, finish - start);
                                measurement.Replace(" ", "");
                                float.TryParse(measurement, out height);

                                start = rxInput.IndexOf(",K") + 2;
                                finish = rxInput.IndexOf(",", start);
                                measurement = rxInput.Substring(start, finish - start); measurement.Replace(" ", "");
                                float.TryParse(measurement, out weight);

                                // Only the weight goes through SetMajorMinor, with the "lbs" unit;
                                // the dimensions are stored as plain numbers.
                                this.Measurement.SetMajorMinor(weight, "lbs");
                                this.Measurement.Length = length.ToString();
                                this.Measurement.Width = width.ToString();
                                this.Measurement.Height = height.ToString();
                                this.Measurement.Weight = weight.ToString();
                            }
                            else
                            {
                                throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured." + Environment.NewLine + Environment.NewLine);
                            }
                        }
                        else
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured." + Environment.NewLine + Environment.NewLine);
                        }
                        #endregion
                        break;


                    case SerialScaleType.SalterBrecknell335:
                        #region SalterBrecknell335
                        // Sends no request and only listens, collecting raw bytes for 3000 ms. It
                        // expects frames that start with byte 2 and have byte 13 at index 9.
                        hasWeight = false;
                        List<int> rxData = new List<int>();
                        while (msWaited < 3000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            // Drains every byte available on this pass one ReadByte at a time, so
                            // a frame can build up across passes.
                            while (SerialPort.BytesToRead > 0)
                            {
                                rxData.Add(SerialPort.ReadByte());
                            }
                            // The buffer is kept only while its first byte is 2. Anything else is
                            // dropped whole, so reading starts again on a batch that begins with
                            // 2.
                            if ((rxData.Count > 0) && (rxData[0] != 2))
                            {
                                rxData = new List<int>();
                            }
                            // A complete frame needs at least ten bytes, with 2 at index 0 and 13
                            // at index 9.
                            if (rxData.Count > 9 && rxData[0] == 2 && rxData[9] == 13)
                            {
                                // Byte 1 selects the unit branch, and bytes 4 to 8 are five ASCII
                                // characters of weight.
                                int units = rxData[1];
                                string rawWeight = string.Empty;
                                for (int i = 4; i < 9; i++)
                                {
                                    rawWeight += (char)rxData[i];
                                }
                                float weight = 0;

                                try
                                {

                                    switch (units)
                                    {

                                        //KG
                                        case 0xA0:
                                            {
                                                // For kilograms, a decimal point is placed before
                                                // the last two characters. For example, "01250"
                                                // becomes "012.50", which is 12.5 kg.
                                                if (float.TryParse(rawWeight.Substring(0, 3) + "." + rawWeight.Substring(3, 2), out weight))
                                                {
                                                    this.Measurement.SetMajorMinor(weight, "kgs");
                                                }
                                                else
                                                {
                                                    throw new Exception();
                                                }
                                                break;
                                            }

                                        //LB/OZ
                                        case 0xB0:
                                            {
                                                float lbs;
                                                float ozs;
                                                if (float.TryParse(rawWeight.Substring(0, 2), out lbs))
                                                {
                                                    // Pounds are the first two characters and ounces the
                                                    // next three, with a point before the last, so
                                                    // "05083" gives 5 lb and 8.3 oz and a weight of 5 +
                                                    // 8.3 × 0.0625 = 5.51875. The ounce parse result
                                                    // becomes isSuccessful, so a failed ounce parse
                                                    // leaves ozs at 0 and the method returns false
                                                    // without an exception.
                                                    isSuccessful = float.TryParse(rawWeight.Substring(2, 2) + "." + rawWeight.Substring(4, 1), out ozs);
                                                    weight = (float)Math.Round((lbs + (ozs * 0.0625f)), 5, MidpointRounding.AwayFromZero);
                                                    this.Measurement.WeightMajor = lbs.ToString();
                                                    this.Measurement.WeightMinor = ozs.ToString();
                                                }
                                                else
                                                {
                                                    throw new Exception();
                                                }
                                                break;
                                            }

                                        //GRAMS
                                        case 0xC0:
                                            {
                                                // For grams, all five characters are parsed and
                                                // passed to SetMajorMinor as grams, then divided by
                                                // 1000, so "01250" leaves 1.25 for the Weight field.
                                                if (float.TryParse(rawWeight.Substring(0, 5), out weight))
                                                {
                                                    this.Measurement.SetMajorMinor(weight, "gs");
                                                    weight = weight / 1000;
                                                }
                                                else
                                                {
                                                    throw new Exception();
                                                }
                                                break;
                                            }
                                        default:
                                            {
                                                // An unknown unit byte is thrown to the catch below
                                                // and becomes the standard no-weight ScaleException.
                                                throw new Exception();
                                            }
                                    }
                                }
                                catch
                                {
                                    throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                                }
                                finally
                                {
                                    // The frame is logged in the finally block, so a frame that
                                    // failed to decode is still recorded before the exception
                                    // leaves.
                                    byte[] frame = new byte[rxData.Count];
                                    for (int j = 0; j < rxData.Count; j++)
                                    {
                                        frame[j] = (byte)rxData[j];
                                    }
                                    Logger.LogByteArray(frame, "Response", this.Config);
                                }
                                // The loop carries on after a frame is decoded, so Weight ends up
                                // from the last complete frame seen in the 3000 ms window.
                                this.Measurement.Weight = weight.ToString();
                                hasWeight = true;
                            }
                        }
                        if (!hasWeight)
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }
                        #endregion
                        break;


                    case SerialScaleType.GenericDriver:
                        #region GenericDriver
                        {
                        // This driver is described by two configured patterns. TxExpression is the
                        // request, and RxExpression describes the reply around a [x.xx]
                        // placeholder.
                        string readExpression = this.Config.RxExpression;
                        string writeExpression = this.Config.TxExpression;

                        if (string.IsNullOrEmpty(readExpression) || string.IsNullOrEmpty(writeExpression))
                        {
                            throw new ScaleException("The Geneic Driver is not properly configured. Please consult with an Administrator");
                        }

                        string translateWrite = string.Empty;
                        string translateRead = string.Empty;

                        string before = string.Empty;
                        string after = string.Empty;
                        string delimiter = string.Empty;

                        bool translate = true;

                        #region Translate Write

                        translateWrite = writeExpression;

                        // Named CR and LF tags are replaced first and empty <> pairs are removed.
                        // The loop below then handles numeric tags.
                        translateWrite = translateWrite.Replace("<CR>", "\r");
                        translateWrite = translateWrite.Replace("<LF>", "\n");
                        translateWrite = translateWrite.Replace("<>", "");

                        translate = true;

                        int start = 0;
                        int finish = 0;

                        // Each pass handles the first remaining <...> tag: a numeric tag becomes
                        // the character with that code, and any other tag is deleted. The search
                        // restarts at the same index because the tag text is gone after
                        // replacement. For example, "W<13>" becomes "W\r". A < with no closing >
                        // ends the translation and is left as written.
                        while (translate)
                        {
                            int charValue;

                            start = translateWrite.IndexOf('<', start);
                            if (start >= 0)
                            {
                                finish = translateWrite.IndexOf('>', start + 1);

                                if (finish >= 0)
                                {
                                    before = start > 0 ? translateWrite.Substring(0, start) : string.Empty;
                                    after = finish < (translateWrite.Length - 1) ? translateWrite.Substring(finish + 1, (translateWrite.Length - (finish + 1))) : string.Empty;
                                    delimiter = translateWrite.Substring(start + 1, finish - (start + 1));

                                    if (int.TryParse(delimiter, out charValue))
                                    {
                                        try
                                        {
                                            delimiter = ((char)charValue).ToString();
                                        }
                                        catch
                                        {
                                            delimiter = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        delimiter = string.Empty;
                                    }

                                    translateWrite = before + delimiter + after;
                                }
                                else
                                {
                                    translate = false;
                                }
                            }
                            else
                            {
                                translate = false;
                            }
                        }
                        #endregion

                        #region Translate Read

                        translateRead = readExpression;

                        start = 0;
                        finish = 0;

                        // Only the first <...> tag in the reply pattern is used, and it names the
                        // terminator that marks the end of a reply.
                        start = translateRead.IndexOf('<', start);
                        if (start >= 0)
                        {
                            finish = translateRead.IndexOf('>', start);
                        }

                        if (start >= 0 && finish >= 0)
                        {
                            delimiter = translateRead.Substring(start + 1, finish - (start + 1));
                        }
                        else
                        {
                            delimiter = string.Empty;
                        }

                        //REMOVE DELIMITER TAGS
                        readExpression = readExpression.Replace("<" + delimiter + ">", "");

                        //TRANSLATE SPECIFIC DELIMITERS
                        if (delimiter != string.Empty)
                        {
                            // The terminator can be named CR or LF, or given as a decimal
                            // character code. For example, RxExpression "[x.xx] lb<CR>" gives the
                            // terminator "\r" and leaves the pattern "[x.xx] lb" once the tag is
                            // removed.
                            if (delimiter.ToUpper() == "CR")
                            {
                                delimiter = "\r";
                            }
                            if (delimiter.ToUpper() == "LF")
                            {
                                delimiter = "\n";
                            }

                            int charValue;
                            if (int.TryParse(delimiter, out charValue))
                            {
                                delimiter = ((char)charValue).ToString();
                            }
                        }

                        #endregion

                        txOutput = translateWrite;
                        this.SerialPort.Write(txOutput);
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(txOutput), "Request", this.Config);

                        msWaited = 0;
                        // Polls for up to 3000 ms and stops early once the terminator appears
                        // after the first character. With no terminator configured, the loop
                        // always waits the full time.
                        while (msWaited < 3000)
                        {
                            System.Threading.Thread.Sleep(250);
                            msWaited += 250;
                            rxInput += this.SerialPort.ReadExisting();
                            if (delimiter != string.Empty && rxInput.IndexOf(delimiter) > 0)
                            {
                                break;
                            }
                        }
                        Logger.LogByteArray(Encoding.ASCII.GetBytes(rxInput), "Response", this.Config);

                        // IndexOf with an empty terminator returns 0, so this check passes when no
                        // terminator is configured. It only rejects replies in which a configured
                        // terminator never arrived.
                        if (rxInput.IndexOf(delimiter) < 0)
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }

                        if (delimiter != string.Empty)
                        {
                            rxInput = rxInput.Replace(delimiter, string.Empty);
                        }

                        if (rxInput != string.Empty)
                        {
                            // The literal text around [x.xx] in the pattern is removed from the
                            // reply, then all spaces, leaving the number. For example, the pattern
                            // "[x.xx] lb" yields the piece " lb", so the reply " 12.34 lb" becomes
                            // " 12.34" and then "12.34".
                            foreach (string s in readExpression.Split(new string[] { "[x.xx]" }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                rxInput = rxInput.Replace(s, string.Empty);
                            }

                            rxInput = rxInput.Replace(" ", string.Empty);
                        }

                        if (rxInput != string.Empty)
                        {
                            try
                            {
                                // float.Parse throws on any leftover text that is not a number,
                                // and the catch turns that into the standard failure.
                                float weight = float.Parse(rxInput);
                                this.Measurement.SetMajorMinor(weight, "lbs");
                                this.Measurement.Weight = weight.ToString();
                            }
                            catch
                            {
                                throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                            }
                        }
                        else
                        {
                            throw new ScaleException("No weight could be read. The scale was not ready, out of range or mis-configured.");
                        }

                        }
                        #endregion
                        break;

                    default:
                        throw new ScaleException("The requested operation is not supported for the configured scale type.");
                }
            }
            catch (ScaleException Ex)
            {
                // Every ScaleException raised in the cases above is logged here before Error
                // throws it again for Weigh.
                Logger.LogString(Ex.Message, "Exception", this.Config);
                Error(Ex.Message);
                isSuccessful = false;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Gets weight and dimensions from an external component addressed by the configured host
        /// name and copies its string fields into Measurement unchanged.
        /// </summary>
        private bool WeighQubeVu()
        {
            var isSuccessful = false;
            try
            {
                var qubeVuMeasurement = Telrino.Client.QubeVu.QubeVuComponent.GetWeightAndDimensions(this.Config.CurrentHostName);

                // A null result means nothing was measured.
                if (qubeVuMeasurement != null)
                {
                    Measurement.DimensionUoM = qubeVuMeasurement.DimensionUoM;
                    Measurement.Height = qubeVuMeasurement.Height;
                    Measurement.Width = qubeVuMeasurement.Width;
                    Measurement.Length = qubeVuMeasurement.Length;

                    Measurement.WeightUoM = qubeVuMeasurement.WeightUoM;
                    Measurement.Weight = qubeVuMeasurement.Weight;
                    Measurement.WeightMajor = qubeVuMeasurement.WeightMajor;
                    Measurement.WeightMinor = qubeVuMeasurement.WeightMinor;

                    isSuccessful = true;
                }

                // Error throws inside the try, so this path also passes through the catch below,
                // which logs the message and throws the same text again.
                if (!isSuccessful)
                {
                    Error("No weight could be read. The scale was not ready, out of range or mis-configured.");
                }
            }
            catch (Exception Ex)
            {
                Logger.LogString(Ex.Message, "Exception", this.Config);
                Error("No weight could be read. The scale was not ready, out of range or mis-configured.");
            }
            return isSuccessful;
        }

        /// <summary>
        /// Loads Config on first use and copies the current interface and scale type from it. It
        /// then creates the serial port or HID device that the interface needs and opens it. It
        /// must run before any reader, since the readers use the handles it sets.
        /// </summary>
        private void OpenConnection()
        {
            if (this.Config == null)
            {
                this.Config = new Config();
                this.Config.Load();
            }
            // Interface and scale type are re-read on every call, so settings changed in Config
            // apply to the next Weigh or Zero.
            this.InterfaceType = this.Config.CurrentInterface;
            this.ScaleType = this.Config.CurrentScale;
            // Both handles are cleared first, so only the handle for the current interface is set
            // and CloseConnection sees only what this call created.
            this.SerialPort = null;
            this.UsbScale = null;
            switch (this.InterfaceType)
            {
                case InterfaceType.Serial:
                    // Port name, speed, parity, data bits and stop bits all come from Config.
                    this.SerialPort = new SerialPort(
                        this.Config.CurrentSerialPort,
                        this.Config.CurrentBPS,
                        this.Config.CurrentParity,
                        this.Config.CurrentDataBits,
                        this.Config.CurrentStopBits);
                    break;
                case InterfaceType.USB:
                    this.UsbScale = new HidDevice(this.Config.CurrentDevicePath);
                    break;
            }
            switch (this.ScaleType)
            {
                case SerialScaleType.PitneyBowesJ0JNJBImperial:
                case SerialScaleType.PitneyBowesJ0JNJBMetric:
                    // This switch looks at ScaleType alone, so for these types it relies on
                    // SerialPort having been created above for the serial interface.
                    this.SerialPort.RtsEnable = true;
                    break;
            }
            //Open the device
            switch (this.InterfaceType)
            {
                case InterfaceType.Serial:
                    // Open fails if the named port is missing or already in use, and Weigh and
                    // Zero catch that failure in their generic handler.
                    this.SerialPort.Open();
                    break;
                case InterfaceType.USB:
                    if (this.UsbScale != null)
                    {
                        this.UsbScale.OpenDevice();
                    }
                    break;
                // The test interface needs no device.
                case InterfaceType.InternalTest:
                    break;
            }
        }

        /// <summary>
        /// Releases whatever OpenConnection created. It checks each handle for null, so it can run
        /// after an open that failed part way.
        /// </summary>
        private void CloseConnection()
        {
            if (this.SerialPort != null && this.SerialPort.IsOpen)
            {
                this.SerialPort.Close();
            }
            if (this.UsbScale != null)
            {
                this.UsbScale.CloseDevice();
                // The HID device is closed and disposed each time, and OpenConnection creates a
                // new one on the next call.
                this.UsbScale.Dispose();
            }
        }

        /// <summary>
        /// Every call throws, so code after a call to Error does not run. The readers use it to
        /// raise user-facing messages as ScaleException.
        /// </summary>
        private void Error(string message)
        {
            throw new ScaleException(message);
        }

        /// <summary>
        /// Created by OpenConnection for the serial interface and closed by CloseConnection.
        /// </summary>
        private SerialPort SerialPort { get; set; }
        /// <summary>
        /// Created by OpenConnection for the USB interface, then closed and disposed by
        /// CloseConnection.
        /// </summary>
        private HidDevice UsbScale { get; set; }
        /// <summary>
        /// Nullable; a null value falls to the default branch of the scale-type switches.
        /// </summary>
        private SerialScaleType? ScaleType { get; set; }
        private InterfaceType InterfaceType { get; set; }
        /// <summary>
        /// Public so a caller can supply settings. When it is left null, OpenConnection creates and
        /// loads one.
        /// </summary>
        public Config Config { get; set; }
        private int InternalTests { get; set; }

        /// <summary>
        /// Static, so the lock taken in Weigh and Zero is shared by every instance in the process.
        /// </summary>
        static readonly object inUse = new object();
    }
}

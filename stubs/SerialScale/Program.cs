// STAND-IN: a serial scale (a device) on a serial line, here one end of a pseudo-terminal pair
// made by socat. It answers the request of the scale model it is told to be, as the scale
// component expects it, with the weight it was given.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs.SerialScale
{
    /// <summary>
    /// Stand-in for a serial scale: plays one scale model on a serial line (here one end of a
    /// pseudo-terminal pair made by socat), answering that model's request with the weight it was
    /// given, in the model's reply format. Usage:
    ///   SerialScale PORT MODEL WEIGHT [LENGTH WIDTH HEIGHT]
    /// WEIGHT is in the model's unit (kg for PitneyBowesJ0JNJBMetric, lb otherwise); "motion"
    /// makes a model that can say so report that the load is still moving. Zero ("Z") sets the
    /// weight to 0. It runs until the line closes.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string model = args[1];
            bool motion = args[2] == "motion";
            double weight = motion ? 0 : double.Parse(args[2], CultureInfo.InvariantCulture);
            double[] dimensions = { 0, 0, 0 };
            for (int i = 0; i < 3 && args.Length > 3 + i; i++)
            {
                dimensions[i] = double.Parse(args[3 + i], CultureInfo.InvariantCulture);
            }

            using (FileStream line = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                if (model == "SalterBrecknell335")
                {
                    // This model sends a frame continuously and takes no request.
                    while (true)
                    {
                        Write(line, Salter(weight));
                        Thread.Sleep(100);
                    }
                }

                string request = string.Empty;
                byte[] buffer = new byte[256];
                int count;
                while ((count = line.Read(buffer, 0, buffer.Length)) > 0)
                {
                    request += Encoding.ASCII.GetString(buffer, 0, count);
                    if ((model.StartsWith("PitneyBowes") && request.EndsWith("Z")))
                    {
                        weight = 0;
                        Write(line, "\x02" + "00" + "\r");
                        request = string.Empty;
                        continue;
                    }
                    string reply = Reply(model, request, weight, dimensions, motion);
                    if (reply != null)
                    {
                        Write(line, reply);
                        request = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// The reply to a complete request, or null while the request is not complete.
        /// </summary>
        private static string Reply(string model, string request, double weight, double[] dimensions, bool motion)
        {
            double pounds = Math.Floor(weight);
            double ounces = Math.Round((weight - pounds) * 16, 1);
            switch (model)
            {
                case "PitneyBowesJ0JNJBImperial":
                    return request.EndsWith("W") ? Format("\x02{0}lb{1}oz\r", pounds, ounces) : null;
                case "PitneyBowesJ0JNJBMetric":
                    return request.EndsWith("D") ? Format("\x02{0:0.000}kg\r", weight) : null;
                case "DetectoAS410":
                    return request.EndsWith("\x0f~") ? Format("\x02{0,4} LB{1,4} OZ\x03", pounds, ounces) : null;
                case "DetectoAS420D":
                    return request.EndsWith("\x0f~") ? Format("\x02 {0:0.00} LB\x03", weight) : null;
                case "ExpressCube150250":
                    // Codes 48, 47, 46 and 45 ask for weight, length, width and height.
                    Match match = Regex.Match(request, "EC,GET,(4[5-8]),\r\n$");
                    if (!match.Success)
                    {
                        return null;
                    }
                    int code = int.Parse(match.Groups[1].Value);
                    return Format("EC,GET,{0},{1:0.0}\r\n", code, code == 48 ? weight : dimensions[47 - code]);
                case "Fairbanks7024534":
                case "NCIWeightronics":
                case "NCIWeightronics7815R":
                    return request.EndsWith("W\r") ? Format("\n{0,7:0.00}lb\r\n00\r\x03", weight) : null;
                case "MettlerToledo":
                    // With '?', the next character's low bits are status flags; bit 0 is motion.
                    return request.EndsWith("W") ? (motion ? "\x02?!\r" : Format("\x02{0:000.00}\r", weight)) : null;
                case "MettlerToledoPanther":
                    return request.EndsWith("SI\r\n") ? Format("S {0} {1,11:0.00}\r\n", motion ? "D" : "S", weight) : null;
                case "QuantronixCubiscan150":
                    return request.EndsWith("\x02M\x03\r\n") ? Format("\x02MAC,L{0,5:0.0},W{1,5:0.0},H{2,5:0.0},K{3,6:0.0},E\x03\r\n", dimensions[0], dimensions[1], dimensions[2], weight) : null;
                case "GenericDriver":
                    return request.EndsWith("\r") ? Format("{0} lb\r", weight) : null;
            }
            throw new ArgumentException("Unknown scale model " + model);
        }

        /// <summary>
        /// STX, the unit (0xB0: pounds and ounces), two status bytes, five digits (lb as dd, oz as
        /// dd.d without the point) and CR.
        /// </summary>
        private static byte[] Salter(double weight)
        {
            double pounds = Math.Floor(weight);
            string digits = Format("{0:00}{1:000}", pounds, Math.Round((weight - pounds) * 160));
            byte[] frame = { 0x02, 0xB0, 0x30, 0x30, 0, 0, 0, 0, 0, 0x0D };
            Encoding.ASCII.GetBytes(digits, 0, 5, frame, 4);
            return frame;
        }

        private static string Format(string format, params object[] values)
        {
            return string.Format(CultureInfo.InvariantCulture, format, values);
        }

        private static void Write(FileStream line, string reply)
        {
            Write(line, Encoding.ASCII.GetBytes(reply));
        }

        private static void Write(FileStream line, byte[] data)
        {
            line.Write(data, 0, data.Length);
            line.Flush();
        }
    }
}

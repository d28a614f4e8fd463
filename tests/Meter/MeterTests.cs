/*
 * Calls private members of the meter library through reflection and checks three things: a decimal
 * encoded while the thread culture uses a comma, the sequence banner text for long descriptions,
 * and the serial transceiver's answer to a received frame. The serial test needs socat on the
 * path. socat links two pseudo-terminals; the Transceiver gets one end and the test plays the
 * meter on the other.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using ELDALIA.PM.Meter;
using Xunit;

namespace Telrino.Tests.Meter
{
    /// <summary>
    /// The DM series meter library (ELDALIA.PM.Meter) on its own. Its commands and sequence banners first read
    /// Windows' performance counter, which Mono does not have, so those pieces are reached past
    /// that call; the serial transceiver runs on one end of a pseudo-terminal pair from socat.
    /// </summary>
    public class MeterTests
    {
        /// <summary>
        /// The method is looked up on the given declaring type rather than on target.GetType(), so
        /// a method declared on a base class, as on BaseCommand, is found. If no non-public
        /// instance method has that name, GetMethod returns null and the call throws.
        /// </summary>
        private static object Invoke(object target, Type type, string method, params object[] args)
        {
            return type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        [Fact]
        public void PostageIsEncodedUnderACommaDecimalCulture()
        {
            // The culture is saved so that finally restores it for later tests on this thread.
            // Under de-DE, 12.5 prints as "12,5", so any culture-dependent text step in the
            // encoder shows up in the bytes.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // GetUninitializedObject makes a MeterCommand without running its constructor, so
                // the performance counter read described in the class summary is never reached.
                object command = FormatterServices.GetUninitializedObject(typeof(MeterCommand));
                byte[] data = (byte[])Invoke(command, typeof(BaseCommand), "EncodeDecimal", 12.5m);
                Assert.Equal(new byte[] { 0x53, 0x01, 0x25, 0x00 }, data);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SequenceHeaderTakesALongDescription()
        {
            string description = new string('x', 70);
            // The 70-character description must come through whole, followed by a space; only the
            // start is checked, so whatever follows that space may vary.
            string header = (string)Invoke(new Tracer(), typeof(Tracer), "CreateHeader", description);
            Assert.StartsWith("========== " + description + " ", header);
        }

        [Fact]
        public void SequenceFooterTakesALongDescription()
        {
            // EndSequence appends the duration to its description.
            string description = new string('x', 50) + " - Duration=0300 ms";
            // Unlike the header test, this one demands the exact text, so the footer may add
            // nothing after the description's trailing space.
            string footer = (string)Invoke(new Tracer(), typeof(Tracer), "CreateFooter", description);
            Assert.Equal("========== " + description + " ", footer);
        }

        [Fact]
        public void FrameAfterAStrayByteIsAcknowledged()
        {
            // A fresh GUID-named folder keeps the link names of concurrent runs apart.
            string folder = Path.Combine(Path.GetTempPath(), "meter-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string port = Path.Combine(folder, "port");
            string device = Path.Combine(folder, "device");
            // The first link, port, goes to the Transceiver; the second, device, is the end the
            // test writes and reads as the meter.
            Process socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", port, device)) { UseShellExecute = false });
            try
            {
                // This waits up to 100 × 50 ms = 5 s for socat to create both links before either
                // end is opened.
                for (int i = 0; i < 100 && !(File.Exists(port) && File.Exists(device)); i++)
                {
                    Thread.Sleep(50);
                }
                Transceiver transceiver = new Transceiver(new ComMeter(), new Tracer(), port, 9600);
                // The private SerialPort field is read only so that BytesToRead can be polled
                // below.
                SerialPort serialPort = (SerialPort)typeof(Transceiver).GetField("SerialPort", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(transceiver);
                using (FileStream line = new FileStream(device, FileMode.Open, FileAccess.ReadWrite))
                {
                    // A noise byte, then the meter's PCN reply "G9" with its two check bytes.
                    byte[] received = { 0x41, 0x02, 0x20, 0x60, 0x47, 0x39, 0x95, 0x69, 0x03 };
                    line.Write(received, 0, received.Length);
                    line.Flush();
                    // This polls until all nine written bytes are readable on the Transceiver's
                    // side, giving up after 5 s.
                    for (int i = 0; i < 100 && serialPort.BytesToRead < received.Length; i++)
                    {
                        Thread.Sleep(50);
                    }
                    // Mono's serial port raises no DataReceived event, so its handler is run here.
                    Invoke(transceiver, typeof(Transceiver), "Receive", null, null);
                    // ReadByte runs on a task so that a missing reply fails the 5 s wait instead
                    // of blocking the test forever; 0x06 is ASCII ACK.
                    Task<int> reply = Task.Run(() => line.ReadByte());
                    Assert.True(reply.Wait(5000));
                    Assert.Equal(0x06, reply.Result);
                }
                transceiver.Dispose();
            }
            finally
            {
                // Killing socat and waiting for it to exit comes before the folder holding its
                // links is deleted.
                socat.Kill();
                socat.WaitForExit();
                Directory.Delete(folder, true);
            }
        }
    }
}

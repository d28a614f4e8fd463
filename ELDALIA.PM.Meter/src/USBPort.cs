using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;
using ELDALIA.PM.Meter;
using System.Threading;
using System.Runtime.InteropServices;


namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Overlapped HID-style access to a device path. One background thread loops on reads, and
    /// writers take turns with it through three events.
    /// </summary>
    internal class USBPort 
    {
        private string deviceName = string.Empty;
        private SafeFileHandle deviceHandle;
        private int bytesToRead = 0;

        ManualResetEvent waitingToRead;
        ManualResetEvent waitingToWrite;
        ManualResetEvent waitingToCancelRead;
        /// <summary>
        /// Read by the read thread without synchronization; the reader hands over to a writer only
        /// after it finishes a read cycle.
        /// </summary>
        bool weAreWaitingToWrite;

        ThreadStart readMethod;
        Thread readThread;

        public USBDataReceivedEventHandler DataReceived;

        private List<byte> abuffer = new List<byte>();
        private byte[] readBuffer = new byte[1024];

        public USBPort(string deviceName)
        {
            this.deviceName = deviceName;
            this.waitingToRead = new ManualResetEvent(false);
            this.waitingToWrite = new ManualResetEvent(false);
            this.waitingToCancelRead = new ManualResetEvent(false);
        }

        public string DeviceName
        {
            get
            {
                return deviceName;
            }
            set
            {
                deviceName = value;
            }
        }

        public SafeFileHandle DeviceHandle
        {
            get
            {
                return deviceHandle;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the port is open.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                if (deviceHandle == null)
                    return false;
                else
                    return (!deviceHandle.IsClosed);
            }
        }

        /// <summary>
        ///	Gets the number of bytes queued to be read.
        /// </summary>
        public int BytesToRead
        {
            get
            {
                return bytesToRead;
            }
        }

        /// <summary>
        /// Opens a connection to a device for serial communication.
        /// </summary>
        public void Open()
        {
            string openPrefix = "  Opening USB Port...";
            if (IsOpen)
            {
                throw new InvalidOperationException("Device already open");
            }
            this.deviceHandle = UnsafeNativeMethods.CreateFile(
                this.deviceName,
                NativeConstants.GENERIC_READ_WRITE,
                FileShare.Read,
                IntPtr.Zero,
                FileMode.Open,
                NativeConstants.FILE_FLAG_OVERLAPPED,
                IntPtr.Zero);
            if (deviceHandle.IsInvalid)
            {
                int errCode = Marshal.GetLastWin32Error();
                // The invalid handle is closed so IsOpen reports false and a later Open can try
                // again.
                deviceHandle.Close();
                throw new Exception(string.Format("Could not open the device.  Error code = {0}",
                    errCode.ToString()));
            }
            readMethod = new ThreadStart(StartReading);
            readThread = new Thread(readMethod);
            readThread.Name = "Read Thread " + DateTime.Now.ToString();
            readThread.Start();
            // Lets the read thread begin its first read.
            waitingToRead.Set();  // we can try to read now

            System.Diagnostics.Trace.WriteLine(openPrefix + "Port Open" + Environment.NewLine);
        }

        /// <summary>
        /// Reset the device.
        /// </summary>
        public void Reset()
        {
            uint nBytesReturned = 0;
            System.Diagnostics.Trace.WriteLine(string.Format("{0}  Resetting Device", Environment.NewLine));
            // Control code 0 with no buffers; this only asks the driver to act on the handle.
            UnsafeNativeMethods.DeviceIoControl(deviceHandle, 0, IntPtr.Zero, nBytesReturned, IntPtr.Zero, nBytesReturned,
                ref nBytesReturned, IntPtr.Zero);
            System.Diagnostics.Trace.WriteLine(string.Format("  Device Reset{0}", Environment.NewLine));
        }
        /// <summary>
        /// Writes a series of bytes to the specified device.
        /// </summary>
        /// <param name="byteBuffer">The byte array that contains the data to write to the port.</param>
        public void Write(byte[] byteBuffer)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("Device not open");
            }
            if (byteBuffer == null)
            {
                throw new ArgumentNullException("byteBuffer", "Buffer is null");
            }
            if (byteBuffer.Length == 0)
            {
                return;
            }

            System.Diagnostics.Trace.Write("     +Requesting Permission To Write");
            // Wakes the reader from its pending read, since one handle cannot wait on read and
            // write together here.
            waitingToCancelRead.Set();
            weAreWaitingToWrite = true;
            // If the reader never grants permission, the write still goes ahead after 60 s,
            // possibly alongside a read.
            if (!waitingToWrite.WaitOne(60000, true))
            {
                System.Diagnostics.Trace.WriteLine("waitingToWrite timed out");
            }
            waitingToWrite.Reset();
            System.Diagnostics.Trace.Write("     +Permission To Write Granted");

            uint nBytesWritten = 0;
            string writeError = null;
            // A local on this thread's stack and a pinned buffer, so the garbage collector cannot
            // move either while the write is pending.
            NativeOverlapped overlappedWrite = new NativeOverlapped();
            GCHandle pinnedBuffer = GCHandle.Alloc(byteBuffer, GCHandleType.Pinned);
            // Each call creates a new event, closed once the write has ended.
            WaitHandle[] waitHandles = new WaitHandle[1] { new ManualResetEvent(false) };
            overlappedWrite.EventHandle = waitHandles[0].SafeWaitHandle.DangerousGetHandle();

            System.Diagnostics.Trace.Write("     +Writing Data");
            if (!UnsafeNativeMethods.WriteFile(deviceHandle, byteBuffer,
                Convert.ToUInt32(byteBuffer.Length),
                out nBytesWritten,
                ref overlappedWrite))
            {
                int errCode = Marshal.GetLastWin32Error();
                if (errCode != Convert.ToInt32(ErrorCode.ERROR_IO_PENDING))
                {
                    pinnedBuffer.Free();
                    throw new Exception("Write error");
                }
            }
            int writeTimeoutMilli = 100;
            // Only 100 ms is allowed for a write; on timeout the I/O is cancelled and the device
            // reset, and the caller is told once the read thread has the handle back.
            if (WaitHandle.WaitAny(waitHandles, writeTimeoutMilli, true) == WaitHandle.WaitTimeout)
            {
                // Timeout
                System.Diagnostics.Trace.WriteLine("Write timed out");
                if (!UnsafeNativeMethods.CancelIo(deviceHandle))
                {
                    System.Diagnostics.Trace.WriteLine("CancelIO() failed");
                }
                // The cancelled write is waited out before its buffer and overlapped are released.
                IntPtr nBytesCancelled;
                UnsafeNativeMethods.GetOverlappedResult(deviceHandle, ref overlappedWrite, out nBytesCancelled, true);
                Reset();
                writeError = "Write timed out";
            }
            else
            {
                // No timeout
                IntPtr nBytesTransferred;
                nBytesTransferred = new IntPtr();
                if (!UnsafeNativeMethods.GetOverlappedResult(deviceHandle,
                    ref overlappedWrite,
                    out nBytesTransferred,
                    false))
                {
                    int errCode = Marshal.GetLastWin32Error();
                    System.Diagnostics.Trace.WriteLine("GetOverlappedResult() returned " + errCode.ToString());
                    // 5 = device driver disabled or otherwise unloaded
                    // 995 = device disconnected
                    if (errCode == 5)
                    {
                        System.Diagnostics.Trace.WriteLine(deviceHandle.IsInvalid.ToString());
                    }
                    writeError = "Write error " + errCode.ToString();
                }
            }
            pinnedBuffer.Free();
            waitHandles[0].Close();
            this.weAreWaitingToWrite = false;
            waitingToCancelRead.Reset();
            // Give the handle back to the read thread.
            waitingToRead.Set();
            if (writeError != null)
            {
                throw new Exception(writeError);
            }
        }

        public void StartReading()
        {
            // The loop ends only when the handle is closed, which happens on driver error 5 or a
            // failed read; otherwise Dispose aborts the thread.
            while (!deviceHandle.IsClosed)
            {
                // Small delay
                System.Threading.Thread.Sleep(100);
                // Wait until we are signaled we can read,
                // otherwise the write falls to the wayside
                waitingToRead.WaitOne(-1, true);
                // 64 = max input report length including report ID byte
                // unless the device uses larger reports
                byte[] localBuffer = new byte[64];
                uint inputReportLength = Convert.ToUInt32(localBuffer.Length);
                int nBytesRead = 0;
                NativeOverlapped overlappedRead = new NativeOverlapped();
                // Pinned until the read has ended, so the driver never writes into moved memory.
                GCHandle pinnedBuffer = GCHandle.Alloc(localBuffer, GCHandleType.Pinned);
                WaitHandle[] waitHandles = new WaitHandle[2] { new ManualResetEvent(false), waitingToCancelRead };
                overlappedRead.EventHandle = waitHandles[0].SafeWaitHandle.DangerousGetHandle();

                System.Diagnostics.Trace.Write("     +Beginning Read");
                if (!UnsafeNativeMethods.ReadFile(deviceHandle,
                    localBuffer,
                    inputReportLength,
                    ref nBytesRead,
                    ref overlappedRead))
                {
                    int errCode = Marshal.GetLastWin32Error();
                    // 997 is ERROR_IO_PENDING, the normal result for an overlapped read. Any other
                    // error, such as an unplugged device, closes the handle like an unloaded
                    // driver, which ends this loop.
                    if (errCode != Convert.ToInt32(ErrorCode.ERROR_IO_PENDING))
                    {
                        System.Diagnostics.Trace.WriteLine("ReadFile() returned " + errCode.ToString());
                        deviceHandle.Close();
                        pinnedBuffer.Free();
                        break;
                    }
                }
                // Time out after this many milliseconds
                // to allow other stuff to execute
                int readTimeoutMilli = 15000;
                System.Diagnostics.Trace.Write("     +Waiting For Data");
                // Index 1 is waitingToCancelRead, so a writer can break into this wait. A cancelled
                // read is waited out before its buffer is released.
                IntPtr nBytesCancelled;
                int waitResult = WaitHandle.WaitAny(waitHandles, readTimeoutMilli, true);
                if (waitResult == WaitHandle.WaitTimeout)
                {
                    System.Diagnostics.Trace.Write("     +Read Timed Out - Clearing Buffer With CancelIO");
                    if (!UnsafeNativeMethods.CancelIo(deviceHandle))
                    {
                        System.Diagnostics.Trace.WriteLine("CancelIO() failed");
                    }
                    UnsafeNativeMethods.GetOverlappedResult(deviceHandle, ref overlappedRead, out nBytesCancelled, true);
                }
                else if (waitResult == 1)
                {
                    // We were interrupted to do a write
                    System.Diagnostics.Trace.Write("     +Read Cancelled");
                    if (!UnsafeNativeMethods.CancelIo(deviceHandle))
                    {
                        System.Diagnostics.Trace.WriteLine("CancelIO() failed");
                    }
                    UnsafeNativeMethods.GetOverlappedResult(deviceHandle, ref overlappedRead, out nBytesCancelled, true);
                }
                else
                {
                    // We got data
                    IntPtr nBytesTransferred;
                    nBytesTransferred = new IntPtr();

                    if (!UnsafeNativeMethods.GetOverlappedResult(deviceHandle,
                        ref overlappedRead,
                        out nBytesTransferred,
                        false))
                    {
                        System.Diagnostics.Trace.Write("     +Read Errored");
                        int errCode = Marshal.GetLastWin32Error();

                        // 5 = device driver disabled or otherwise unloaded
                        // 995 = device disconnected
                        if (errCode == 5)
                        {
                            deviceHandle.Close();
                            // Marks the handle so IsOpen and the loop condition both see it as
                            // gone.
                            deviceHandle.SetHandleAsInvalid();
                            System.Diagnostics.Trace.WriteLine(Environment.NewLine + new string('=', 33) + Environment.NewLine
                                + "===> USB Driver has unloaded <===" + Environment.NewLine + new string('=', 33) + Environment.NewLine);
                        }
                        else
                        {
                            System.Diagnostics.Trace.WriteLine("GetOverlappedResult() returned " + errCode.ToString());
                        }
                    }
                    else
                    {
                        System.Diagnostics.Trace.Write("     +Incoming Data");
                        abuffer.Clear();
                        for (int i = 0; i < nBytesTransferred.ToInt32(); i++)
                        {
                            abuffer.Add(localBuffer[i]);
                        }
                        // Throws NullReferenceException if nothing is subscribed, which ends the
                        // read thread.
                        foreach (USBDataReceivedEventHandler d in this.DataReceived.GetInvocationList())
                            d.Invoke(abuffer.ToArray());
                    }
                }
                pinnedBuffer.Free();
                waitHandles[0].Close();
                // The handover happens only here, after the current read attempt has ended, so a
                // writer waits for up to one read cycle.
                if (weAreWaitingToWrite)
                {
                    waitingToRead.Reset();
                    waitingToWrite.Set();
                }
            } // while deviceHandle !IsClosed
        }

        public void GotData()
        {
        }

        public void Close()
        {
            // it's here for "completeness", but since we broke the pipe the read will fail
        }

        public void Dispose()
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("Aborting read thread");
                // Thread.Abort ends the read loop, which otherwise has no stop signal while the
                // handle stays open; the handle itself is not closed here.
                readThread.Abort();
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("Abort Exception");

            }
        }
        /// <summary>
        /// Called when half of a read operation is complete for debugging.
        /// </summary>
        private void ReadBuffer(IAsyncResult result)
        {
            try
            {
                System.Diagnostics.Trace.Write("<<<  ");
                System.Diagnostics.Trace.Write(string.Format(" 0x{0:X2}", readBuffer[0]));
                System.Diagnostics.Trace.Write(string.Format(" 0x{0:X2}", readBuffer[1]));
                System.Diagnostics.Trace.Write(string.Format(" 0x{0:X2}", readBuffer[2]));
                System.Diagnostics.Trace.Write(string.Format(" 0x{0:X2}", readBuffer[3]));
                System.Diagnostics.Trace.WriteLine("");
            }
            catch (OperationCanceledException)
            {
                System.Diagnostics.Trace.WriteLine("<<<  Read canceled");
            }
        }

        /// <summary>
        /// Called upon completion of a write operation.
        /// </summary>
        private void WriteComplete(IAsyncResult result)
        {
        }

        /// <summary>
        /// Reads incoming data from the device.
        /// </summary>
        /// <param name="byteBuffer">The buffer to place read data into.</param>
        public int Read(byte[] byteBuffer)
        {
            return 0;
        }


        private void DoSomething()
        {

        }
    }

}

namespace Microsoft.Win32
{
    internal static class NativeConstants
    {
        internal const int GENERIC_READ = unchecked((int)0x80000000);
        internal const int GENERIC_WRITE = unchecked((int)0x40000000);
        internal const int GENERIC_READ_WRITE = unchecked((int)0xC0000000);
        internal const int FILE_FLAG_OVERLAPPED = 0x40000000;


    }
    internal enum ErrorCode
    {
        ERROR_IO_PENDING = 997 // http://msdn.microsoft.com/en-us/library/ms681382.aspx
    }
}

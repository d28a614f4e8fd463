/*
 * Declares kernel32 entry points for raw Windows handle I/O: opening a device path as a file,
 * device control calls, overlapped and completion-routine reads and writes, cancelling and
 * collecting pending I/O, serial event masks, alertable sleeping and high-resolution timing. Every
 * import sets SetLastError, so a caller can read the Win32 error code through
 * Marshal.GetLastWin32Error right after a call returns false.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace Microsoft.Win32
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the runtime's stack walk for unmanaged-code permission
    /// on each call into these imports.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    static class UnsafeNativeMethods
    {
        /// <summary>
        /// Matches the completion-routine signature that ReadFileEx expects. Windows runs it only
        /// while the issuing thread is in an alertable wait such as SleepEx with bAlertable true,
        /// and the delegate must stay referenced until then.
        /// </summary>
        internal delegate void callback(int nErrorCode,
                                               int nNumberOfBytesTransfered,
                                               ref NativeOverlapped ol);

        /// <summary>
        /// The input and output buffers are raw pointers, so the caller allocates and frees that
        /// unmanaged memory.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true,
            EntryPoint = "DeviceIoControl")]
        internal static extern bool DeviceIoControl(SafeFileHandle handle, uint dwIoControlCode,
            IntPtr lpInBuffer, uint nInBufferSize,
            [Out] IntPtr lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned,
            IntPtr lpOverlapped);

        /// <summary>
        /// Overlapped ReadFile, WriteFile and WaitCommEvent calls need a handle created with the
        /// overlapped flag in flagsAndAttributes.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto, BestFitMapping = false, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(String fileName,
                                                         int desiredAccess, FileShare shareMode,
                                                         IntPtr securityAttributes_MustBeZero,
                                                         FileMode fileMode, int flagsAndAttributes,
                                                         IntPtr handleOfTemplateFile_MustBeZero);

        /// <summary>
        /// On an overlapped handle, a false return with ERROR_IO_PENDING means the read is still
        /// running; GetOverlappedResult later reports the byte count.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool ReadFile(SafeFileHandle handle, [Out] byte[] buffer,
                                             uint numberOfBytesToRead, ref int nbr,
                                             [In] ref NativeOverlapped overlapped);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool WriteFile(SafeFileHandle handle, byte[] buffer,
                                              uint numberOfBytesToWrite, out uint numberOfBytesWritten,
                                              [In] ref NativeOverlapped overlapped);

        /// <summary>
        /// The reliability contract declares that a failed close leaves process state uncorrupted.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        internal static extern bool CloseHandle(SafeFileHandle handle);

        /// <summary>
        /// Cancels I/O that the calling thread issued on this handle.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool CancelIo(SafeFileHandle handle);

        /// <summary>
        /// With wait true, this blocks until the operation tied to the overlapped structure
        /// finishes.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool GetOverlappedResult(SafeFileHandle handle,
                                                                 [In] ref NativeOverlapped overlapped,
                                                                 out IntPtr numberOfBytesTransferred,
                                                                 bool wait);
        /// <summary>
        /// The comm functions take a raw IntPtr, so the caller must keep the owning handle open for
        /// the duration of each call.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool GetCommMask(IntPtr handle, out UInt32 eventMask);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetCommMask(IntPtr handle, UInt32 eventMask);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool WaitCommEvent(IntPtr handle, out UInt32 eventMask,
                                                                 [In]  ref NativeOverlapped overlapped);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool ReadFileEx(IntPtr hFile, 
                                                                [Out] byte[] lpBuffer, 
                                                                UInt32 nNumberOfBytesToRead, 
                                                                [In] ref NativeOverlapped lpOverlapped,
                                                                callback lpCompletionRoutine);

        /// <summary>
        /// Returns early when a queued completion routine runs during an alertable sleep.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 SleepEx(UInt32 dwMilliseconds, Boolean bAlertable);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool QueryPerformanceCounter(out long lpPerformanceCount);
        /// <summary>
        /// Elapsed seconds equal the counter difference divided by this frequency, so 3,000,000
        /// ticks at 10,000,000 per second is 0.3 seconds.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool QueryPerformanceFrequency(out long lpPerformanceFrequency);
    }
}

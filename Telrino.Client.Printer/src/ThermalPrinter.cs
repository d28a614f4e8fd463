/*
 * Sends raw printer bytes, such as label commands, to a named Windows printer through the spooler
 * API. Print pins the byte array so native code can read it, then calls SendBytesToPrinter once
 * per copy. Each call opens the printer, starts a RAW document with one page, writes the whole
 * buffer, then ends the page and document and closes the printer. A failed copy makes Print throw
 * PrinterException, while a null array prints nothing and raises no error.
 */
using System;
using System.Runtime.InteropServices;

namespace Telrino.Client.Printer
{
    internal class ThermalPrinter
    {
        public static void Print(string printerName, byte[] label, int copies)
        {
            bool success = false;
            try
            {
                // A null label skips printing entirely, without an exception.
                if (label != null)
                {
                    // Pinning stops the garbage collector from moving the array while WritePrinter
                    // reads from its address.
                    var gcHandle = GCHandle.Alloc(label, GCHandleType.Pinned);
                    IntPtr unmanagedBytes = gcHandle.AddrOfPinnedObject();
                    // Each copy is a separate spooler job. Sending stops at the first copy that
                    // fails, and zero copies also ends in an error.
                    for (int i = 0; i < copies && (i == 0 || success); i++)
                        success = LabelPrinterHelper.SendBytesToPrinter(printerName, "Thermal Label.prn", unmanagedBytes, label.Length);
                    // The handle is freed once every copy has been sent, before the success check
                    // throws.
                    if (gcHandle.IsAllocated)
                        gcHandle.Free();
                    if (!success)
                        throw new PrinterException("Your label did not print.  Please verify your printer configuration and if this persists, please consult with an Administrator.");
                }
            }
            catch (PrinterException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Wraps the winspool.drv calls, and each of its methods is static.
        /// </summary>
        private sealed class LabelPrinterHelper
        {
            // Structure and API declarions:
            [System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            private class DOCINFOA
            {
                /// <summary>
                /// The fields must stay in this order and in sequential layout to match the native
                /// DOC_INFO_1A structure, and each one is marshalled as an ANSI char pointer.
                /// </summary>
                [System.Runtime.InteropServices.MarshalAs(UnmanagedType.LPStr)]
                public string docName;
                [System.Runtime.InteropServices.MarshalAs(UnmanagedType.LPStr)]
                public string outputFile;
                [System.Runtime.InteropServices.MarshalAs(UnmanagedType.LPStr)]
                public string dataType;
            }

            #region ExternalDeclarations
            /// <summary>
            /// The ANSI entry point matches the LPStr printer name. SendBytesToPrinter always
            /// passes 0 as the third argument.
            /// </summary>
            [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
            private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string printer, out IntPtr printerHandle, Int64 pd);

            [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
            private static extern bool ClosePrinter(IntPtr printerHandle);

            /// <summary>
            /// Level 1 tells the spooler that di is a DOC_INFO_1 structure.
            /// </summary>
            [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
            private static extern bool StartDocPrinter(IntPtr printerHandle, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

            [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
            private static extern bool EndDocPrinter(IntPtr printerHandle);

            [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
            private static extern bool StartPagePrinter(IntPtr printerHandle);

            [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
            private static extern bool EndPagePrinter(IntPtr printerHandle);

            /// <summary>
            /// Writes count bytes starting at the pointer and reports how many were written in
            /// written.
            /// </summary>
            [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
            private static extern bool WritePrinter(IntPtr printerHandle, IntPtr bytes, Int32 count, out Int32 written);
            #endregion

            /// <summary>
            /// Returns true only when every step up to WritePrinter succeeded and WritePrinter
            /// returned true; any earlier failure returns false. The written count is not compared
            /// with labelLength.
            /// </summary>
            public static bool SendBytesToPrinter(string printerName, string fileName, IntPtr label, Int32 labelLength)
            {
                bool success = false;
                try
                {
                    Int32 written = 0;
                    IntPtr hPrinter = new IntPtr(0);
                    DOCINFOA di = new DOCINFOA();
                    // The spooler shows this name for the job, and Print always passes "Thermal
                    // Label.prn".
                    di.docName = fileName;
                    di.outputFile = string.Empty;
                    // The RAW data type makes the spooler pass the bytes to the printer unchanged,
                    // so the label commands arrive exactly as given.
                    di.dataType = "RAW";

                    //Open the printer.
                    if (OpenPrinter(printerName, out hPrinter, 0))
                    {
                        //Start a document.
                        if (StartDocPrinter(hPrinter, 1, di))
                        {
                            //Start a page.
                            if (StartPagePrinter(hPrinter))
                            {
                                // Write your bytes.
                                success = WritePrinter(hPrinter, label, labelLength, out written);
                                // Each end or close call runs only when its matching start
                                // succeeded, which closes the handles in reverse order. Their
                                // return values are ignored.
                                EndPagePrinter(hPrinter);
                            }
                            EndDocPrinter(hPrinter);
                        }
                        ClosePrinter(hPrinter);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                return success;
            }
        }
    }
}

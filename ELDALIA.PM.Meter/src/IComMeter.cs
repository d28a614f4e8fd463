using System;
using System.Runtime.InteropServices;

namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// READ BEFORE MODIFYING INTERFACE!!!
    /// For a complete discussion of interfaces, refer to the developer
    /// documentation, especially the Scale (7900) chapters.  Pay 
    /// particular attention to the interface versioning section.  Also, 
    /// it is important to understand the requirements of exporting the
    /// interface and inheriting from the interface.  Finally, the careful
    /// use of COM attributes is important to prevent errors in COM
    /// clients and to ensure that the methods do not return back to the
    /// client until they are actually complete.
    /// </summary>
    [Guid("A0FDF1C2-7264-4cf8-8045-773DEE67D509")]
    public interface IComMeter
    {
        #region Methods

        /// <summary>
        /// Various properties need to be initialized before the meter class
        /// can function properly.  This method initializes the 1100 specific
        /// properties.
        /// </summary>
        /// <param name="key">partnering key</param>
        void Initialize(string key);

        /// <summary>
        /// Turns on meter diagnostic logging by setting Meter.DiagnosticLogger.Enabled
        /// to true.  See class LoggerBase for more information.
        /// </summary>
        /// <remarks>
        /// Diagnostic file is overwritten every time we turn diagnostic logging on.
        /// </remarks>
        /// <param name="filePath">
        ///     Absolute path and name of the file.  No appending in this case.
        /// </param>
        void BeginDiagnostics(string filePath, bool append);

        /// <summary>
        /// Turns off meter diagnostic logging by setting Meter.DiagnosticLogger.Enabled
        /// to false.
        /// </summary>
        /// <remarks>
        /// Close must be called after Open to clean up the objects created at open time.
        /// Cleanup happens only if the meter is connected.
        /// </remarks>
        void EndDiagnostics();

        /// <summary>
        /// Returns a list of discovered meters.
        /// </summary>
        /// <returns>
        /// Comma (",") delimited list of com ports and/or usb connection strings.
        /// </returns>
        /// <remarks>
        /// Method is for use with the config file.
        /// </remarks>
        /// <example>
        /// "COM3,USB,COM7"
        /// </example>
        string DiscoverMeters();

        /// <summary>
        /// Connects the meter to the specified port with the specified baud rate.
        /// </summary>
        /// <param name="portName">name of the port to connect to, ie "COM1"</param>
        /// <param name="baudRate">baud rate to connect with, ie 9600</param>
        /// <returns>
        /// True if open was sucessful; otherwise false.
        /// </returns>
        bool OpenSerial(string portName, int baudRate);

        /// <summary>
        /// Connects the meter to a USB connected meter.
        /// </summary>
        /// <param name="usb">complete string passed from the system software
        /// to .Net.  For example, the usb parameter for the IComMeter.OpenUSB 
        /// method should be the usb string from the following example.</param>
        /// <remarks>
        /// USB address normally looks like the following:
        /// \\?\\usb#vid<xxx>&pid_<yyy>#0&0000#{a5dcbf10-6530-11d2-901f-00c04fb951ed}
        /// where xxx = [0000 - FFFF] uppercase hex
        /// where yyy = [0000 - FFFF] uppercase hex
        /// </remarks>
        /// <returns>
        /// True if open was successful; otherwise false.
        /// </returns>
        bool OpenUSB(string usb);

        /// <summary>
        /// Requests the PCN string from the meter.
        /// </summary>
        /// <returns>
        /// Returns the PCN string from the meter.
        /// </returns>
        string RequestPCN();

        /// <summary>
        /// Requests the serial number from the meter.
        /// </summary>
        /// <returns>
        /// Returns the serial number as a string.
        /// </returns>
        string RequestSerialNumber();

        /// <summary>
        /// Requests the firmware version number from the meter.
        /// </summary>
        /// <returns>
        /// Returns the firmware version number as a string.
        /// </returns>
        string RequestFirmwareVersion();

        /// <summary>
        /// Requests the base model number from the meter.
        /// </summary>
        /// <returns>
        /// Returns the base model number as a string.
        /// </returns>
        string RequestBaseModel();

        /// <summary>
        /// Requests the current postage value from the meter.
        /// </summary>
        /// <returns>
        /// Returns the postage value as a double.
        /// </returns>
        double RequestPostage();

        /// <summary>
        /// Attempt to set postage in the meter.
        /// <param name="postage">postage amount</param>
        /// </summary>
        /// <returns>
        ///     True on success
        /// </returns>
        bool SetPostage(double postage);

        /// <summary>
        /// Checks for a meter discrepancy condition.
        /// </summary>
        /// <remarks>
        ///     Calculates the CRC of the current firmware on the meter and 
        ///     compares it to the one stored in the registry.  If the two CRCs
        ///     do not match, a discrepancy event is raised, which will disconnect
        ///     the meter.
        /// </remarks>
        void CheckForDiscrepancy();

        /// <summary>
        /// This method flushes any outstanding serial data if the com port of 
        /// the serial port was selected during the call to the Connect method.
        /// </summary>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool Flush();

        /// <summary>
        /// Trips the meter for the given postage.
        /// </summary>
        /// <param name="postage">100th cent value to trip</param>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool TripMeter(double postage);

        /// <summary>
        /// Enables the meter for printing.
        /// </summary>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool EnableMeter();

        /// <summary>
        /// Disables the meter for printing.
        /// </summary>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool DisableMeter();

        /// <summary>
        /// Resets the meter registers.
        /// </summary>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool ResetRegisters();

        /// <summary>
        /// Opens the batch with the specified postage value.
        /// </summary>
        /// <param name="postage">
        /// Postage value for starting a batch.
        /// </param>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool OpenBatch(double postage);

        /// <summary>
        /// Opens the batch without specifying a postage value.
        /// </summary>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool OpenBatchWithoutPostage();

        /// <summary>
        /// Closes the current batch.
        /// </summary>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool CloseBatch();

        /// <summary>
        /// Clears the current batch.
        /// </summary>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool ClearBatch();

        /// <summary>
        /// Returns batch information for the current batch.
        /// </summary>
        /// <param name="batchCount">current count of the number of pieces
        /// printed in the batch.</param>
        /// <param name="batchPostage">current postage amount in the batch.
        /// </param>
        /// <returns>
        /// True on success; otherwise, false.
        /// </returns>
        bool BatchStatus(ref int batchCount, ref double batchPostage);

        /// <summary>
        /// Requests the count of pieces printed in the current batch.
        /// </summary>
        /// <returns>
        /// Returns the count of pieces printed in the current batch.
        /// </returns>
        int RequestBatchCount();

        /// <summary>
        /// Requests the current batch postage amount.
        /// </summary>
        /// <returns>
        /// Returns the current batch postage amount.
        /// </returns>
        double RequestBatchPostage();

        #endregion

        #region Properties

        /// <summary>
        /// Current discrepancy represented as a decimal value.
        /// </summary>
        double Discrepancy { get; }

        /// <summary>
        /// Flag indicating whether postage is low or not.
        /// </summary>
        bool PostageLow { get; }

        /// <summary>
        /// Returns the assembly version from the file version resource from 
        /// the assembly.  Defaults to 0.0.0.0 if the version cannot be found.
        /// </summary>
        string AssemblyVersion { get; }

        /// <summary>
        /// Ascending register value expressed as a decimal from USPS coding:
        /// (nnnnnnn.nn)
        /// </summary>
        double AscendingRegister { get; }

        /// <summary>
        /// Descending register value expressed as a decimal from USPS coding:
        /// (nnnnnnn.nn)
        /// </summary>
        double DescendingRegister { get; }

        /// <summary>
        /// Control Sum value expressed as a decimal from USPS coding:
        /// (nnnnnnn.nn)
        /// </summary>
        double ControlSum { get; }

        /// <summary>
        /// Gets the high lock value for this model of meter.
        ///	Returns -1 for none or when the meter has not returned a 
        ///	valid value.
        /// </summary>
        double HighLockValue { get; }

        /// <summary>
        /// Current piece count value as an integer from USPS coding.
        /// </summary>
        int PieceCount { get; }

        /// <summary>
        /// Meter enabled property
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// State of the meter
        /// </summary>
        MeterState State { get; }

        #endregion

        /// <summary>
        /// Releases the resources held by the meter.
        /// </summary>
        void Dispose();
    }
}

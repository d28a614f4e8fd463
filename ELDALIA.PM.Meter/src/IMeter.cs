using System;
using System.Runtime.InteropServices;

namespace ELDALIA.PM.Meter
{
	/// <summary>
	/// Defines the COM/.NET visible interface for the meter library.  This
	/// interface must be exported (COM visibility) to work with the Windows
	/// application.  Normally, a class that is visible to COM automatically
	/// generates a default version of this interface.  This interface explicitly
	/// defines the COM/.NET interface for the COM manager, which prevents changes 
	/// to the COM/.NET interfaces between versions.
	/// </summary>
	[ComVisible(true)]
	public interface IMeter : IDisposable
	{
		#region Methods
		/// <summary>
		/// Initializes the meter.
		/// </summary>
		/// <param name="key">
		/// Partner key value.
		/// </param>
		void Initialize(string key);

		/// <summary>
		/// Begins diagnostic logging.
		/// </summary>
		/// <param name="filePath">
		/// Path of the diagnostic log file.
		/// </param>
		/// <remarks>
		/// The file is overwritten.
		/// </remarks>
		void BeginDiagnostics(string filePath);

		/// <summary>
		/// Begins diagnostic logging.
		/// </summary>
		/// <param name="filePath">
		/// Path of the diagnostic log file.
		/// </param>
		/// <param name="append">
		/// True if the log information should be appended.
		/// </param>
		/// <remarks>
		/// Diagnostic file is overwritten every time we turn diagnostic 
		/// logging on.
		/// </remarks>
		void BeginDiagnostics(string filePath, bool append);

		/// <summary>
		/// Ends diagnostic logging.
		/// </summary>
		void EndDiagnostics();

		/// <summary>
		/// Opens a serial connection to a meter
		/// </summary>
		/// <param name="portName">
		/// Port name; looks like "COM1".
		/// </param>
		/// <param name="baudRate">
		/// Baud rate; set on the meter.
		/// </param>
		/// <returns>Success!</returns>
		bool OpenSerial(string portName, int baudRate);
		
		/// <summary>
		/// Opens a USB connection to a meter.
		/// </summary>
		/// <param name="usb">
		/// String from WM_DEVICECHANGE message; looks like 
		/// "\\?\\usb#vid_22cf&pid_0046#0000000_0#{a5dcbf10-6530-11d2-901f-00c04fb951ed}"
		/// </param>
		/// <returns>Success!</returns>
		bool OpenUSB(string usb);

		/// <summary>
		/// Flushes serial communication port; this is a no-op if the meter
		/// was connected using USB.
		/// </summary>
		/// <returns>Success!</returns>
		bool Flush();

		/// <summary>
		/// Checks the meter for a discrepancy condition.
		/// </summary>
		/// <remarks>
		/// Calculates the CRC of the current firmware on the meter and 
		/// compares it to the one stored in the registry.  If the two CRCs
		/// do not match, a discrepancy event is raised, which will disconnect
		/// the meter.
		/// </remarks>
		void CheckForDiscrepancy();

		/// <summary>
		/// Check meter status information
		/// </summary>
		/// <returns>
		/// Returns true if all of the meter status bits are cleared
		/// </returns>
		bool RequestStatus();
		
		/// <summary>
		/// Requests the serial number from the meter.
		/// </summary>
		/// <returns>
		/// Returns the serial number as a string.
		/// </returns>
		string RequestSerialNumber();
		
		/// <summary>
		/// Requests the PCN from the meter.
		/// </summary>
		/// <returns>
		/// Returns the PCN as a string.
		/// </returns>
		string RequestPCN();
		
		/// <summary>
		/// Request the ascending register from the meter
		/// </summary>
		/// <returns>
		/// Decimal value of the ascencing register
		/// </returns>
		decimal RequestAscendingRegister();

		/// <summary>
		/// Request the descending register from the meter
		/// </summary>
		/// <returns>
		/// Decimal value of the descending register
		/// </returns>
		decimal RequestDescendingRegister();

		/// <summary>
		/// Request the control sum from the meter
		/// </summary>
		/// <returns>
		/// decimal value of the control sum
		/// </returns>
		decimal RequestControlSum();

		/// <summary>
		/// Request the piece count from the meter
		/// </summary>
		/// <returns>
		/// integer value of the piece count
		/// </returns>
		int RequestPieceCount();

		/// <summary>
		/// Request the hardware software version number from the meter
		/// </summary>
		/// <returns>
		/// returns the version as a string
		/// </returns>
		string RequestSoftwareVersion();

		/// <summary>
		/// Sets the given postage value on the meter
		/// </summary>
		/// <param name="postage">postage value to set</param>
		/// <returns>
		/// returns TRUE if successfully set the postage value given
		/// </returns>
		bool SetPostage(decimal postage);

		/// <summary>
		/// Get the current postage value from the meter
		/// </summary>
		/// <returns>
		/// decimal value of the current postage value from the meter
		/// </returns>
		decimal RequestPostage();

		/// <summary>
		/// Decrements the postage on the meter and performs a trip.
		/// </summary>
		/// <param name="postage">Postage to decrement by.</param>
		/// <returns>
		/// True on success; false otherwise.
		/// </returns>
		bool TripMeter(decimal postage);

		/// <summary>
		/// Disables the meter.
		/// </summary>
		/// <returns>
		/// True if the meter was disabled; false otherwise.
		/// </returns>
		bool DisableMeter();

		/// <summary>
		/// Enables the meter.
		/// </summary>
		/// <returns>
		/// True if the meter was enabled; false otherwise.
		/// </returns>
		bool EnableMeter();

		/// <summary>
		/// Resets the registers on the meter.
		/// </summary>
		/// <returns>
		/// True if the registers were reset; false otherwise.
		/// </returns>
		bool ResetRegisters();

		/// <summary>
		/// Opens a batch of indicia for the given indicia.
		/// </summary>
		/// <returns>
		/// True if the batch was opened; false otherwise.
		/// </returns>
		bool OpenBatch(decimal postage);

		/// <summary>
		/// Requests the current count of pieces printed in the current batch
		/// from the meter.
		/// </summary>
		/// <returns>
		/// Returns the count of pieces printed in the current batch.
		/// </returns>
		int RequestBatchCount();

		/// <summary>
		/// Requests the current batch postage from the meter
		/// </summary>
		/// <returns>
		/// Decimal value of the current batch postage
		/// </returns>
		decimal RequestBatchPostage();

		/// <summary>
		/// Closes a batch of indicia for the given indicia.
		/// </summary>
		/// <returns>
		/// True if the batch was closed; false otherwise.
		/// </returns>
		bool CloseBatch();

		/// <summary>
		/// Requests the current number of indicia printed in the current batch
		/// and the current postage of the current batch.
		/// </summary>
		/// <param name="batchCount">
		/// Returns the count of pieces printed in the current batch.
		/// </param>
		/// <param name="batchPostage">
		/// Returns the current postage of the batch.
		/// </param>
		/// <returns>
		/// True if the batch information was valid; otherwise false.
		/// </returns>
		bool BatchStatus(ref long batchCount, ref decimal batchPostage);

		/// <summary>
		/// Clears the batch.
		/// </summary>
		/// <returns>
		/// True if the batch was cleared; false otherwise.
		/// </returns>
		bool ClearBatch();

		#endregion

		#region Properties
		/// <summary>
		/// Current discrepancy represented as a decimal value.
		/// </summary>
		decimal Discrepancy { get; }

		/// <summary>
		/// Flag indicating whether postage is low or not.
		/// </summary>
		bool PostageLow { get; }

		// Returns true if meter is enabled
		bool MeterEnabled { get; }

		/// <summary>
		/// Ascending register value expressed as a decimal from USPS coding:
		/// (nnnnnnn.nn)
		/// </summary>
		decimal AscendingRegister { get; }

		/// <summary>
		/// Descending register value expressed as a decimal from USPS coding:
		/// (nnnnnnn.nn)
		/// </summary>
		decimal DescendingRegister { get; }

		/// <summary>
		/// Control Sum value expressed as a decimal from USPS coding:
		/// (nnnnnnn.nn)
		/// </summary>
		decimal ControlSum { get; }

		/// <summary>
		/// Current piece count value as an integer from USPS coding.
		/// </summary>
		int PieceCount { get; }

		/// <summary>
		/// Gets the high lock value for this model of meter.
		///	Returns -1 for none or when the meter has not returned a 
		///	valid value.
		/// </summary>
		decimal HighLockValue { get; }

		/// <summary>
		/// Flags value: ServiceMode has the Discrepant and Normal bits set as well, so test it with
		/// equality rather than HasFlag(Normal).
		/// </summary>
		MeterState MeterState { get; }

		#endregion
	}
}

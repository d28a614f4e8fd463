/*
 * Exposes Meter to COM through IComMeter, converting the base class's decimal amounts to doubles
 * on the way out and incoming doubles to decimals on the way in. Most members write a MyLogger
 * line around the base call. That logging sits in its own try/catch, so an exception while
 * building the text is itself logged and the member goes on to its real work. State and
 * RequestFirmwareVersion pass straight through without logging.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using ELDALIA.PM.Meter;

namespace ELDALIA.PM.Meter
{
	/// <summary>
	/// Summary description for ComMeter.
	/// </summary>
	[Guid("BC8CD6FB-6129-4d6c-A22B-196D6B63CEB6")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IComMeter))]
    [ClassInterface(ClassInterfaceType.None)]
	public class ComMeter : Meter, IComMeter
	{
		/// <summary>
		/// Returns the inherited meterState field as it stands; no log line is written and nothing
		/// is asked of the meter.
		/// </summary>
		public MeterState State
		{
			get { return meterState; }
		}
		public double AscendingRegister
		{
			get
			{
				// The register is read once to build the log text and again for the return value;
				// if the first read throws, the exception is only logged, and the second read
				// decides what the caller gets.
				try
				{
					MyLogger.Log("ComMeter.AscendingRegister "+Convert.ToString(local.AscendingRegister));
				}
				catch(Exception ex)
				{
					MyLogger.Log("ComMeter.AscendingRegister Exception"+ex.Message);
				}
				return Convert.ToDouble(local.AscendingRegister);
			}
		}
		public double DescendingRegister
		{
			get
			{
				try
				{
					MyLogger.Log("ComMeter.DescendingRegister "+Convert.ToString(local.DescendingRegister));
				}
				catch(Exception ex)
				{
					MyLogger.Log("ComMeter.DescendingRegister Exception"+ex.Message);
				}
				return Convert.ToDouble(local.DescendingRegister);
			}
		}
		public double ControlSum
		{
			get
			{
				try
				{
					MyLogger.Log("ComMeter.ControlSum "+Convert.ToString(local.ControlSum));
				}
				catch(Exception ex)
				{
					MyLogger.Log("ComMeter.ControlSum Exception"+ex.Message);
				}
				return Convert.ToDouble(local.ControlSum);
			}
		}
		/// <summary>
		/// Discrepancy and HighLockValue read inherited fields, so they return whatever the base
		/// class last stored rather than querying the meter.
		/// </summary>
		public double Discrepancy
		{
			get 
			{
				try
				{
					MyLogger.Log("ComMeter.Discrepancy "+Convert.ToString(this.discrepancy));
				}
				catch(Exception ex)
				{
					MyLogger.Log("ComMeter.Discrepancy Exception"+ex.Message);
				}
				return Convert.ToDouble(this.discrepancy);
			}
		}		

		public double HighLockValue
		{
			get 
			{
				try
				{
					MyLogger.Log("ComMeter.HighLockValue "+Convert.ToString(this.highLockValue));
				}
				catch(Exception ex)
				{
					MyLogger.Log("ComMeter.HighLockValue Exception"+ex.Message);
				}
				return Convert.ToDouble(this.highLockValue);
			}
		}

		public bool Enabled
		{
			get 
			{
				try
				{
					MyLogger.Log("ComMeter.Enabled "+Convert.ToString(this.meterEnabled));
				}
				catch(Exception ex)
				{
					MyLogger.Log("ComMeter.Enabled Exception"+ex.Message);
				}
				return this.meterEnabled;
			}
		}


		/// <summary>
		/// The double becomes a decimal of at most 15 significant digits, so 0.30000000000000004 is
		/// sent as 0.3. A NaN, infinite or out-of-range value makes the conversion throw
		/// OverflowException; the log step swallows that, but the conversion in the return
		/// statement lets it reach the caller.
		/// </summary>
		public bool TripMeter( double postage )
		{
			try
			{
				MyLogger.Log("ComMeter.TripMeter "+Convert.ToString(postage));
				// Convert.ToString formats the decimal with the current culture, so the separator
				// in this log line can still be a comma.
				MyLogger.Log("ComMeter.TripMeter culture convert"+Convert.ToString(Convert.ToDecimal(postage, new CultureInfo("en-US"))));
				MyLogger.Log("ComMeter.TripMeter convert "+Convert.ToString(Convert.ToDecimal(postage)));
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.TripMeter Exception"+ex.Message);
			}

			return base.TripMeter(Convert.ToDecimal(postage, new CultureInfo("en-US")));
        }
		public bool DisableMeter()
		{
			// Recorded before the command is sent, so the wanted state stays set even if the base
			// call throws.
			EnableDesired = false;
			// The command is sent once, and the log line shows its result.
			bool success = base.DisableMeter();
			try
			{
				MyLogger.Log("ComMeter.DisableMeter "+Convert.ToString(success));
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.DisableMeter Exception"+ex.Message);
			}
			return success;
		}
		public bool EnableMeter()
		{
			EnableDesired = true;
			// The command is sent once, and the log line shows its result.
			bool success = base.EnableMeter();
			try
			{
				MyLogger.Log("ComMeter.EnableMeter "+Convert.ToString(success));
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.EnableMeter Exception"+ex.Message);
			}
			return success;
		}
		/// <summary>
		/// The keyboard is never addressed; the call only logs and reports false.
		/// </summary>
		public bool DisableKeyboard()
		{
			try
			{
				MyLogger.Log("ComMeter.DisableKeyboard False");
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.DisableKeyboard Exception "+ex.Message);
			}
			return false;
		}
		public bool EnableKeyboard()
		{
			try
			{
				MyLogger.Log("ComMeter.EnableKeyboard False");
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.EnableKeyboard Exception "+ex.Message);
			}
			return false;
		}	
		public bool OpenBatch(double postage)
		{
			try
			{
				MyLogger.Log("ComMeter.OpenBatch "+ Convert.ToString(postage));
				MyLogger.Log("ComMeter.OpenBatch "+ Convert.ToString(Convert.ToDecimal(postage)));
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.OpenBatch Exception "+ex.Message);
			}
			return base.OpenBatch(Convert.ToDecimal(postage));
		}
		public bool OpenBatchWithoutPostage()
		{
			// The batch is opened once, and the log line shows the result.
			bool success = base.OpenBatch();
			try
			{
				MyLogger.Log("ComMeter.OpenBatchWithoutPostage "+Convert.ToString(success));
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.OpenBatchWithoutPostage Exception "+ex.Message);
			}			
			return success;
		}
		/// <summary>
		/// The caller's incoming values are ignored and both are overwritten. Convert.ToInt32
		/// throws OverflowException for a count above 2,147,483,647.
		/// </summary>
		public bool BatchStatus(ref int batchCount, ref double batchPostage)
		{
			long lBatchCount=0;
			decimal dBatchPostage = decimal.Zero;
			base.BatchStatus(ref lBatchCount, ref dBatchPostage);
			batchCount = Convert.ToInt32(lBatchCount);
			batchPostage = Convert.ToDouble(dBatchPostage);
			// An exception from the base call or from either conversion propagates; otherwise the
			// result is true.
			try
			{
				MyLogger.Log("ComMeter.BatchStatus True");
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.BatchStatus Exception "+ex.Message);
			}
			return true;
		}
		public double RequestBatchPostage()
		{
			try
			{
				MyLogger.Log("ComMeter.RequestBatchPostage "+Convert.ToString(base.RequestBatchPostage()));
				MyLogger.Log("ComMeter.RequestBatchPostage "+Convert.ToString(Convert.ToDouble(base.RequestBatchPostage())));
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.RequestBatchPostage Exception "+ex.Message);
			}		
          
			return Convert.ToDouble(base.RequestBatchPostage());

		}
		public double RequestPostage()
		{
			try
			{
				MyLogger.Log("ComMeter.RequestPostage "+Convert.ToString(base.RequestPostage()));
				MyLogger.Log("ComMeter.RequestPostage Convert "+Convert.ToString(Convert.ToDouble(base.RequestPostage())));
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.RequestPostage Exception "+ex.Message);
			}
			return Convert.ToDouble(base.RequestPostage());
		}
		public bool SetPostage(double postage)
		{
			try
			{
				MyLogger.Log("ComMeter.SetPostage "+Convert.ToString(postage));
				MyLogger.Log("ComMeter.SetPostage "+Convert.ToString(Convert.ToDecimal(postage)));
			}
			catch(Exception ex)
			{
				MyLogger.Log("ComMeter.SetPostage Exception "+ex.Message);
			}		

			return base.SetPostage(Convert.ToDecimal(postage));

		}

		public string RequestFirmwareVersion()
		{
			// Returns the text form of whatever the base call produces.
			return base.RequestFirmwareVersion().ToString();
		}
	}
}

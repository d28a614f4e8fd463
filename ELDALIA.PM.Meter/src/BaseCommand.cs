using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;

namespace ELDALIA.PM.Meter
{
	/// <summary>
	/// Summary description for BaseCommand.
	/// </summary>
	internal class BaseCommand
	{
		#region Private Fields
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		[DllImport ("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long lpPerformanceFrequency);
		private long frequency;

		private Transceiver transceiver;
		private MessageClass messageClass;
		private MessageHeader messageHeader;
		private byte[] messageData = new byte[0];
		private byte[] arc = new byte[0];
		/// <summary>
		/// These are the defaults used when the factory does not set values of its own: 300 ms and
		/// 3 attempts.
		/// </summary>
		private int timeout = 300;
		private int attemptsAllowed = 3;
		internal ManualResetEvent waitCondition = new ManualResetEvent(false);
		#endregion

		#region Internal Constructors
		internal BaseCommand(Transceiver transceiver)
		{
			Transceiver = transceiver;			
			// The frequency is read here but is not used in any of the methods shown.
			QueryPerformanceFrequency(out frequency);
		}
		#endregion

		#region Public Properties
		public Transceiver Transceiver
		{
			get { return transceiver; }
			set { transceiver = value; }
		}

		public MessageClass MessageClass
		{
			get { return messageClass; }
			set { messageClass = value; }
		}

		public MessageHeader MessageHeader
		{
			get { return messageHeader; }
			set { messageHeader = value; }
		}

		public byte[] MessageData
		{
			get { return messageData; }
			set { messageData = value; }
		}

		public byte[] Arc
		{
			get { return arc; }
			set { arc = value; }
		}

		internal int Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}

		internal int AttemptsAllowed
		{
			set { attemptsAllowed = value; }
		}
		#endregion

		#region Public Methods
		public bool Send(decimal postage)
		{
			MessageData = EncodeDecimal(postage);
			return Send();
		}

		/// <summary>
		/// Returns true once a response arrives. It throws when the transceiver reports an
		/// exception or when all attempts go unanswered.
		/// </summary>
		public bool Send()
		{
			int attempt = 0;
			// The first time through this loop the value is always true.
			// Send the command
			bool waiting = true;
			while (waiting && (attempt < attemptsAllowed))
			{
				attempt++;
				// Request is sent it is now up to the response handler to set the signal that
				// allows this loop to exit.  Keeping the manualResetEvent reset until instructed.
				// This avoids a race between this calling method and the response handler.
				waitCondition.Reset();
				Transceiver.SendMessage(MessageClass, MessageHeader, MessageData, Arc, Timeout);
				// Timeout is passed to the transceiver and timeout is used for the wait, and both
				// read the same field.
				waiting = !waitCondition.WaitOne(timeout, true);
				if (Transceiver.exception != null)
				{
					ExceptionHandler.Throw(Transceiver.exception);
				}
				if (waiting && (attempt < attemptsAllowed))
				{
					// This changes the field on the command itself, so any later Send on the same
					// object also waits 4000 ms.
					timeout = 4000;		// All messages after the meter has alerted can take as long as 4 seconds.
					Trace.WriteLine(string.Format("{2}\t<NoResponse Attempt={0}>The meter is unresponsive.  Will try again in {1}ms if needed.<NoResponse>{2}", attempt, timeout, Environment.NewLine));
					// This second wait happens inside the same attempt, so a single attempt can
					// take timeout + 4000 ms.
					waiting = !waitCondition.WaitOne(timeout, true);
					// If no response is returned then flush the IO buffers
					if (waiting)
					{
						Transceiver.Reset();
					}
				}
				else if (waiting)
				{
					Trace.WriteLine(string.Format("{1}\t<NoResponse Attempt={0}>The meter is unresponsive.  Giving up!<MessageDelay>{1}", attempt, Environment.NewLine));
					ExceptionHandler.Throw(new MeterNotAvailableException("Meter did not respond to the command"));
				}
			}
			return true;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// The number is formatted with three decimals and packed as BCD from right to left, with
		/// the format byte placed first. For example, 12.5 becomes "12.500", which is packed as
		/// 0x53, 0x01, 0x25, 0x00 with the format byte (5&lt;&lt;4)|3 = 0x53.
		/// </summary>
		private byte[] EncodeDecimal(decimal number)
		{
			// Formatted with the invariant culture, so the separator is always the "." checked
			// below, whatever the current culture.
			char[] digit = number.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture).ToCharArray();
			byte decimalPlaces = 0xF;
			byte digitCount = 0;
			System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();

			for (int i = digit.Length - 1; i >= 0; i--)
			{
				if (digit[i] == '.')
				{
					decimalPlaces = digitCount;
					continue;
				}
				++digitCount;
                
				byte b = Convert.ToByte(digit[i].ToString());
				if ((digitCount % 2) > 0)
				{
					result.Add(b);
				}
				else
				{
					result[result.Count - 1] = Convert.ToByte(result[result.Count - 1] | b << 4);
				}
			}
            // A digit count above 15 overflows the byte conversion and throws OverflowException.
            byte postageFormat = Convert.ToByte((digitCount << 4) | decimalPlaces);
			result.Add(postageFormat);
			result.Reverse();
			return result.ToArray();
		}
		#endregion
	}
}

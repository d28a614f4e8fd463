using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace ELDALIA.PM.Meter
{
	/// <summary>
	/// Writes timed trace output to the trace listeners and, after BeginDiagnostics, to a file as
	/// well. One instance keeps a single method timer and a single sequence timer, so nested
	/// StartMethod or StartSequence calls overwrite the earlier start count.
	/// </summary>
	internal class Tracer
	{
		private long methodStartCount;
		private long methodEndCount;
		private long methodFrequency;
		private long sequenceStartCount;
		private long sequenceEndCount;
		private long sequenceFrequency;
		private System.Text.StringBuilder methodText = new System.Text.StringBuilder(100);
		private StreamWriter streamWriter = null;

		internal Tracer()
		{
			Trace.WriteLine(Environment.NewLine);
		}

		internal void BeginDiagnostics(string filePath, bool append)
		{
			// The writer flushes on every line so the trace file stays complete if the process
			// stops without EndDiagnostics.
			streamWriter = new StreamWriter(filePath, append);
			streamWriter.AutoFlush = true;
		}

		internal void EndDiagnostics()
		{
			if(streamWriter != null)
			{
				streamWriter.Close();
				streamWriter.Dispose();
				streamWriter = null;
			}
		}

		internal void StartMethod(string value)
		{
			UnsafeNativeMethods.QueryPerformanceCounter(out methodStartCount);
			UnsafeNativeMethods.QueryPerformanceFrequency(out methodFrequency);
			// A fresh builder for each method; EndMethod sets it to null, so Append between
			// EndMethod and the next StartMethod throws NullReferenceException.
			methodText = new System.Text.StringBuilder(256);
			WriteLine(value);
		}

		internal void EndMethod()
		{
			EndMethod(string.Empty);
		}

		internal void EndMethod(string value)
		{
			if(methodText != null && methodText.Length > 0)
			{
				WriteLine(methodText.ToString());
			}
			methodText = null;

			UnsafeNativeMethods.QueryPerformanceCounter(out methodEndCount);
			// Ticks are divided by ticks per millisecond. For example 3,000,000 ticks at a
			// frequency of 10,000,000 gives 3,000,000 / 10,000 = 300 ms. The frequency is divided
			// as a long before conversion, so a frequency under 1000 gives zero and the duration
			// comes out as infinity.
			WriteLine(string.Format("{2}Duration={0:0000} ms{1}",
				(Convert.ToDouble(methodEndCount - methodStartCount) / Convert.ToDouble(methodFrequency / 1000)),
				Environment.NewLine,
				value.PadRight(50)));
		}

		internal void StartSequence(string description)
		{
			UnsafeNativeMethods.QueryPerformanceCounter(out sequenceStartCount);
			UnsafeNativeMethods.QueryPerformanceFrequency(out sequenceFrequency);
			string rule = new string('=', 80);
			string header = CreateHeader(description);
			WriteLine(string.Format("{0}{2}{1}{2}{0}{2}", rule, header, Environment.NewLine));
		}

		internal void EndSequence(string description)
		{
			string rule = new string('=', 80);
			UnsafeNativeMethods.QueryPerformanceCounter(out sequenceEndCount);
			string descrip = string.Format("{0} - Duration={1:0000} ms", description,
				(Convert.ToDouble(sequenceEndCount - sequenceStartCount) / Convert.ToDouble(sequenceFrequency / 1000)));
			WriteLine(string.Format("{0}{2}{1}{2}{0}{2}", rule, CreateFooter(descrip), Environment.NewLine));
		}

		internal void Append(string text)
		{
			methodText.Append(text);
		}
						
		/// <summary>
		/// Creates a header from the text supplied with plenty of equals signs.
		/// </summary>
		private string CreateHeader(string description)
		{
			string lead = new string('=', 10);
			// The banner is 80 characters wide: 10 '=' plus two spaces plus the text plus the
			// trail. A description longer than 68 characters gets no trail and runs past 80.
			string trail = new string('=', Math.Max(0, 80 - (description.Length + 2 + lead.Length)));
			string timePrefix = Convert.ToString(DateTime.Now);
			// The second line pads the current time the same way, so both lines line up at 80
			// columns.
			return string.Format("{0} {1} {2}{4}{0} {3} {5}", lead, description, trail, timePrefix, Environment.NewLine, new string('=', (80 - (timePrefix.Length + 2 + lead.Length))));
		}

		/// <summary>
		/// Creates a footer from the text supplied with plenty of equals signs.
		/// </summary>
		private string CreateFooter(string description)
		{
			string lead = new string('=', 10);
			// Same 80-column rule as the header. Because the footer text includes the duration,
			// the description can be about 45 characters shorter before it runs past 80.
			string trail = new string('=', Math.Max(0, 80 - (description.Length + 2 + lead.Length)));
			return string.Format("{0} {1} {2}", lead, description, trail);
		}

		public void WriteLine(string value)
		{
			Trace.WriteLine(value);
			if(streamWriter != null)
			{
				streamWriter.WriteLine(value);
			}
		}
	}
}

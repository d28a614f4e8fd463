/*
 * Writes the exception's text to the trace listeners, and in the second overload also the meter's
 * assembly version, then throws the same exception object.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Summary description for ExceptionHandler.
    /// </summary>
    [ComVisible(false)]
    public static class ExceptionHandler
    {
        public static void Throw(Exception exception)
        {
            Trace.WriteLine(string.Format("\tThrowing Exception [{0}]", exception.ToString()));
            // Throwing the passed object sets its stack trace to begin here.
            throw exception;
        }

        public static void Throw(Exception exception, Meter meter)
        {
            Trace.WriteLine(string.Format("\tThrowing Exception [{0}]", exception.ToString()));
            Trace.WriteLine(string.Format("\tMeter Version = {0}", meter.AssemblyVersion));
            throw exception;
        }
    }
}

/*
 * Printing failures whose message PrintConnector sends back as an error.
 */
using System;

namespace Telrino.Client.Printer
{
    internal class PrinterException : Exception
    {
        public PrinterException(string message) : base(message) { }
    }
}

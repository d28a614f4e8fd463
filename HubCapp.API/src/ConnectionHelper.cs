using System;

namespace HubCapp.API
{
    /// <summary>
    /// Represents a method called when an error occurs
    /// </summary>
    public delegate void ErrorHandler(string errorMessage);

    /// <summary>
    /// Represents a method called when the connection is made or has changed
    /// </summary>
    public delegate void ConnectionHandler();

    /// <summary>
    /// Delegate method called on connection change
    /// </summary>
    /// <param name="connectionState"></param>
    public delegate void ConnectionStatusChangeHandler(ConnectionState connectionState);

    internal enum PollingStatus
    {
        /// <summary>
        /// TimeOut is the default value, 0.
        /// </summary>
        TimeOut = 0,
        Disconnected,
        Data
    }

    /// <summary>
    /// Represents various states of the Connection
    /// </summary>
    public enum ConnectionState
    {
        Disconnected = 0,
        Connected,
        /// <summary>
        /// Negative values mark failure states; values of 0 and above are normal states.
        /// </summary>
        ConnectionError = -1,
        /// <summary>
        /// Matches a refused (403) request, which the request class raises as
        /// HubCappLicenseException.
        /// </summary>
        LicenseError = -2
    }

    internal enum LogEventType
    {
        None = 0,
        Error,
        Warning
    }
}

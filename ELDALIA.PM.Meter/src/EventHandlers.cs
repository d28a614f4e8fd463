using System.Diagnostics;

namespace ELDALIA.PM.Meter
{
    #region Event code
    /// <summary>
    /// Defines the delegate that handles data received over USB.
    /// </summary>
    [MonitoringDescription("DataReceived")]
    public delegate void USBDataReceivedEventHandler(byte[] data);

    /// <summary>
    /// Defines the delegate that handles a request to set properties.
    /// </summary>
    [MonitoringDescription("SettingProperties")]
    public delegate void SetPropertyRequestEventHandler(byte[] data);
    #endregion
}

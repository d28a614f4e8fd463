/*
 * Holds a meter's PCN, serial number and firmware version as plain strings.
 */
namespace Telrino.Client.PostalMeter.Configuration
{
    public struct MeterInfo
    {
        public string PCN;
        public string SerialNumber;
        public string FirmwareVersion;
    }
}

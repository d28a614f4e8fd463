/*
 * Lists the three ways a postal meter can be connected, numbered from one.
 */
namespace Telrino.Client.PostalMeter.Configuration
{
    public enum MeterConnectionType
    {
        USB = 1,
        Serial = 2,
        IP = 3
    }
}

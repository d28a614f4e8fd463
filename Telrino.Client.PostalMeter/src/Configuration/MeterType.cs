/*
 * Lists the meter kinds a configuration can choose, including None and an internal test meter.
 */
namespace Telrino.Client.PostalMeter.Configuration
{
    public enum MeterType
    {
        None,
        InternalTest,
        DMSeries,
        ConnectPlus
    }
}

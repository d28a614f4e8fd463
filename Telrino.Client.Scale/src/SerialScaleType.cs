namespace Telrino.Client.Scale
{
    /// <summary>
    /// The serial scale models Scale.WeighSerial can talk to; GenericDriver takes its request and
    /// reply formats from Config.
    /// </summary>
    public enum SerialScaleType
    {
        PitneyBowesJ0JNJBImperial,
        PitneyBowesJ0JNJBMetric,
        DetectoAS410,
        DetectoAS420D,
        ExpressCube150250,
        Fairbanks7024534,
        MettlerToledo,
        MettlerToledoPanther,
        NCIWeightronics,
        NCIWeightronics7815R,
        QuantronixCubiscan150,
        SalterBrecknell335,
        GenericDriver
    }
}

namespace Telrino.Client.Scale
{
    /// <summary>
    /// How the scale is reached: the built-in test mode, a USB HID scale, a serial scale or the
    /// dimensioning station.
    /// </summary>
    public enum InterfaceType
    {
        InternalTest,
        USB,
        Serial,
        QubeVu
    }
}

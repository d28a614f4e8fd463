using System;
using System.Runtime.InteropServices;

namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Ties a port to the serial number of the meter last used on it; the repository file keeps one
    /// per port, and the serial number names the file holding that meter's local registers.
    /// </summary>
    [Serializable, ComVisible(false)]
    public class MeterAssociation
    {
        public string Port;
        public string SerialNumber;
    }
}

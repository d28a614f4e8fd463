/*
 * Carries no data; its one constructor yields an empty instance.
 */
using System.Runtime.InteropServices;
using ELDALIA.PM.Meter;

namespace ELDALIA.PM.Meter
{
    [ComVisible(false)]
    public class MeterCapabilities
    {
        public MeterCapabilities() : base()
        {
        }
    }
}

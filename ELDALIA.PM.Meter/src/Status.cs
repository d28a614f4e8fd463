using System.Runtime.InteropServices;
using ELDALIA.PM.Meter;

namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// This class holds the two status bytes, and the bit positions come from the masks used in
    /// LoadStatus.
    /// </summary>
    [ComVisible(false)]
    public class Status
    {
        internal bool EnergyStarStatus;             //byte 1, bit 7
        internal bool CheckDate;                    //byte 1, bit 6
        internal bool InsufficientFunds;            //byte 1, bit 5
        internal bool LowPostageWarning;            //byte 1, bit 4
        internal bool ServiceMode;                  //byte 1, bit 3
        internal bool MeterEnabled;                 //byte 1, bit 2
        internal bool BatchRegistersCleared;        //byte 1, bit 1
        internal bool TripComplete;                 //byte 1, bit 0

        internal bool FatalError;                   //byte 2, bit 7
        internal bool KeyboardDisabled;             //byte 2, bit 6
        internal bool DateDucked;                   //byte 2, bit 5
        internal bool InspectionsDue;               //byte 2, bit 4
        internal bool MfgPins;                      //byte 2, bit 3
        internal bool MfgMode;                      //byte 2, bit 2
        internal bool ProceduralError;              //byte 2, bit 1
        internal bool PrivilegeAccess;              //byte 2, bit 0
    }
}

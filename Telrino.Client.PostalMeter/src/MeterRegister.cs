/*
 * Holds one numeric reading of a meter's registers: ascending and descending values, control sum
 * and piece count. PostalMeterConnector converts it into the string-based RegisterInfo.
 */
using Diag = System.Diagnostics;

using Meter = ELDALIA.PM.Meter;
using Config = Telrino.Client.PostalMeter.Configuration;

namespace Telrino.Client.PostalMeter
{
    public class MeterRegister
    {
        #region Constructor

        public MeterRegister( double ascendingValue, double descendingValue, double controlSum, int pieceCount )
        {
            Ascending = ascendingValue;
            Descending = descendingValue;
            ControlSum = controlSum;
            PieceCount = pieceCount;
        }

        /// <summary>
        /// All values stay zero; MeterBase.GetMeterRegisters returns this when a driver does not
        /// override it.
        /// </summary>
        public MeterRegister( )
        {

        }

        #endregion

        public double Ascending { get; set; }

        public double Descending { get; set; }

        public double ControlSum { get; set; }

        public int PieceCount { get; set; }
    }
}

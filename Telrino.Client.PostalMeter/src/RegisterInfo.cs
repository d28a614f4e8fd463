/*
 * Holds a meter register reading as strings. PostalMeterConnector builds it from MeterRegister and
 * sends it alone as "Registers" or inside ConnectionInfo.
 */
using System.Xml.Serialization;

using Diag = System.Diagnostics;
using IO = System.IO;
using RegEx = System.Text.RegularExpressions;

namespace Telrino.Client.PostalMeter
{
    class RegisterInfo
    {
        /// <summary>
        /// Every field starts empty, the same value the connector uses when the driver returns no
        /// reading.
        /// </summary>
        public RegisterInfo()
        {
            AscendingRegister = string.Empty;
            DescendingRegister = string.Empty;
            ControlSum = string.Empty;
            PieceCount = string.Empty;
        }
        #region Properties

        public string AscendingRegister { get; set; }

        public string DescendingRegister { get; set; }

        public string ControlSum { get; set; }
        public string PieceCount { get; set; }
        #endregion
    }

}

/*
 * Carries the identity, version and register readings of a connected meter as plain strings;
 * PostalMeterConnector.MeterConnect fills it and sends it with the "MeterConnected" message.
 */
using System.Xml.Serialization;

using Diag = System.Diagnostics;
using IO = System.IO;
using RegEx = System.Text.RegularExpressions;

namespace Telrino.Client.PostalMeter
{
    class ConnectionInfo
    {
        /// <summary>
        /// Every string starts empty and RegisterInfo starts as an empty instance, so a property
        /// that an initializer leaves unset is never null.
        /// </summary>
        public ConnectionInfo()
        {
            ModelNumber = string.Empty;
            SerialNumber = string.Empty;
            DisplayName = string.Empty;
            Name = string.Empty;
            Location = string.Empty;
            SMIVersion = string.Empty;
            FirmwareVersion = string.Empty;
            RegisterInfo = new RegisterInfo();
        }
        #region Properties

        public string ModelNumber { get; set; }

        public string SerialNumber { get; set; }

        public string DisplayName { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }

        public string SMIVersion { get; set; }

        public string FirmwareVersion { get; set; }

        public RegisterInfo RegisterInfo { get; set; }
        #endregion 
    }
}

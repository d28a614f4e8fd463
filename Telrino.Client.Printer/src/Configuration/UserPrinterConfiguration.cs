/*
 * Holds one user's printer choices as a User element with a Name attribute: thermal, laser and
 * form printers, the thermal format as an OutputFormat number, and image scaling and offsets.
 */
namespace Telrino.Client.Printer.Configuration
{
    using System.Xml.Serialization;

    public class UserPrinterConfiguration
    {
        public UserPrinterConfiguration()
        {
            this.CurrentPrinter = string.Empty;
            this.CurrentFormat = (int)OutputFormat.Eltron;
            this.CurrentLaserPrinter = string.Empty;
            this.CurrentFormPrinter = string.Empty;
            this.ResizeImagePercentage = 100;
        }

        /// <summary>
        /// The constructor leaves this null, unlike the other fields, so it must be set or read
        /// from the file before use.
        /// </summary>
        [XmlAttribute("Name")]
        public string UserName { get; set; }

        public string CurrentPrinter { get; set; }
        public int CurrentFormat { get; set; }
        public string CurrentLaserPrinter { get; set; }
        public string CurrentFormPrinter { get; set; }
        public int ResizeImagePercentage { get; set; }
        public int ImageLeftMargin { get; set; }
        public int ImageTopMargin { get; set; }

    }
}

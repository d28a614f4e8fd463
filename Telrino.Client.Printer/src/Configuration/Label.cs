/*
 * Pairs a label output's type number and name with per-user label settings, each written as a
 * repeated User element with no wrapper element.
 */
namespace Telrino.Client.Printer.Configuration
{
    using System.Xml.Serialization;

   public class Label : OutputBase
    {
        public Label()
        {
            UserLabelConfiguration = new System.Collections.Generic.List<UserLabelConfiguration>();
        }

        [XmlElement("User")]
        public System.Collections.Generic.List<UserLabelConfiguration> UserLabelConfiguration { get; set; }
    }
}

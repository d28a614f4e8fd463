using System.Collections.Generic;

namespace Telrino.Client.Printer
{
    /// <summary>
    /// Groups label entries with the resize and offset shared by all of them.
    /// </summary>
    internal class LabelSettings
    {
        public LabelSettings()
        {
            // Starts with an empty list so callers can add entries without a null check.
            LabelInfo = new List<LabelInfo>();
        }
        /// List of Labels to be printed.
        public List<LabelInfo> LabelInfo { get; set; }        
        /// resize of percentage for labels that should be printed.
        public int ResizePercentage { get; set; }
        /// The number of pixels from the left margin of the label to be printed at.
        public int LeftMargin { get; set; }
        /// The number of pixels from the top margin of the label to be printed at.
        public int TopMargin { get; set; }
    }
}

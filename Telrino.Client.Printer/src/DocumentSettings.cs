using System.Collections.Generic;

namespace Telrino.Client.Printer
{
    /// <summary>
    /// Groups document entries with the resize and offset shared by all of them.
    /// </summary>
    internal class DocumentSettings
    {
        public DocumentSettings()
        {
            // Starts with an empty list so callers can add entries without a null check.
            DocumentInfo = new List<DocumentInfo>();
        }
        /// List of Documents to be printed.
        public List<DocumentInfo> DocumentInfo { get; set; }
        ///resize of percentage for documents that should be printed.
        public int ResizePercentage { get; set; }
        /// The number of pixels from the left margin of the document to be printed at.
        public int LeftMargin { get; set; }
        /// The number of pixels from the top margin of the document to be printed at.
        public int TopMargin { get; set; }
    }
}

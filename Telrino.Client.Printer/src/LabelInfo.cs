namespace Telrino.Client.Printer
{
    /// <summary>
    /// One label type to print, with copies, target printer and format text.
    /// </summary>
    internal class LabelInfo
    {
        public LabelInfo()
        {
            // Defaults to one copy and empty strings, so Printer and Format are never null after
            // construction.
            Copies = 1;
            Printer = string.Empty;
            Format = string.Empty;
        }
        /// The type of label.
        public int Type { get; set; }
        /// The number of copies of the label to print.
        public int Copies { get; set; }
        /// The name of the printer associated with this label.
        public string Printer { get; set; }
        /// The format of the label.
        public string Format { get; set; }
    }
}

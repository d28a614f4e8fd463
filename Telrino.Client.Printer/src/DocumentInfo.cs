namespace Telrino.Client.Printer
{
    /// <summary>
    /// One document type to print, with its copy count and target printer.
    /// </summary>
    internal class DocumentInfo
    {
        public  DocumentInfo()
        {
            // Defaults to a single copy and no printer, so an unset entry never prints zero
            // copies.
            Copies = 1;
            Printer = string.Empty;
        }

        /// The type of document.
        public int Type { get; set; }
        /// The number of copies of the document to print.
        public int Copies { get; set; }
        /// The name of the printer associated with this document.
        public string Printer { get; set; }
    }
}

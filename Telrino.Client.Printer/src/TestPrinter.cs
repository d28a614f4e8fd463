/*
 * Holds a type, a printer name and a format as settable values.
 */
namespace Telrino.Client.Printer
{
    internal class TestPrinter
    {
        public int type { get; set; }
        public string printer { get; set; }
        public int format { get; set; }
    }
}

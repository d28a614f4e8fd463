/*
 * Holds a print request's type, output format, width, height, content and stock, with no behaviour
 * of its own.
 */
namespace Telrino.Client.Printer
{
    public class PrintInfo
    {
        public int Type { get; set; }
        public OutputFormat Format { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string Content { get; set; }
        public int Stock { get; set; }
    }
}

/*
 * Request data that PrintConnector.PrintItem routes by Format; Content is base64, and
 * ResponseToken decides how the reply is addressed.
 */
namespace Telrino.Client.Printer
{
    public class PrintItem
    {
        public int Type { get; set; }
        public string Description { get; set; }
        public OutputFormat Format { get; set; }
        public int Stock { get; set; }
        public string Content { get; set; }
        public string UserName { get; set; }
        public string ResponseToken { get; set; }
    }
}

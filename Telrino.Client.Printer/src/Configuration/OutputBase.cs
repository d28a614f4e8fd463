/*
 * Base class carrying the numeric output type and the name shared by documents and labels.
 */
namespace Telrino.Client.Printer.Configuration
{
    public class OutputBase
    {
        public OutputBase()
        {

        }

        public int Type { get; set; }
        public string Name { get; set; }
    }
}

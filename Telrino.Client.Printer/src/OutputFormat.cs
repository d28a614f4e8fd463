/*
 * Numbers the output formats, which are stored as plain integers, such as CurrentFormat's default
 * of 2 for Eltron, so changing a value changes the meaning of saved files.
 */
namespace Telrino.Client.Printer
{
    public enum OutputFormat
    {
        None            = 0,
        Image           = 1,
        Eltron          = 2,
        Zebra           = 3,
        Unimark         = 4,
        Windows         = 5,
        CrystalReports  = 6,
        ActiveReports   = 7,
        BarTender       = 8,
        Telrino      = 9,
        Loftware        = 10,
        Datamax         = 11,
        PDF             = 12,
        ESCP            = 13,
        HTML            = 14,
        EndOfDayFile    = 15,
        PDFRaw          = 16,
        PNG16M          = 17,
        BMP16M          = 18
    }
}

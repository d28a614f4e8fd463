/*
 * Builds fixed test pages and sends each one to a named printer. Thermal and form pages are ASCII
 * bytes sent as raw spooler jobs through ThermalPrinter.Print with a copy count of 1. The laser
 * page instead draws text through a PrintDocument, so it passes through the printer's Windows
 * driver. The methods are static and share no state, so they can be called in any order. Nothing
 * here catches exceptions: a failed raw send surfaces as the PrinterException thrown by
 * ThermalPrinter.Print, and a driver print error comes from PrintDocument.Print.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Text;

namespace Telrino.Client.Printer
{
    /// <summary>
    /// Sends fixed sample pages so the user can check a printer and its format setting.
    /// </summary>
    internal class PrinterTest
    {
        /// <summary>
        /// The private constructor leaves only the static methods usable, since no instance can be
        /// created from outside.
        /// </summary>
        private PrinterTest()
        {
        }

        /// <summary>
        /// The format is an int compared against OutputFormat values cast to int, so any number
        /// that is not Zebra or Datamax, including one outside the enum, takes the default branch.
        /// </summary>
        public static void PrintThermal(string printer, int format)
        {
            // Each case builds its whole page into this string, and the string is encoded once
            // after the switch.
            string printtest = "";
            switch (format)
            {
                // Any format that is not Zebra or Datamax, ESCP included, gets the EPL page.
                case (int)OutputFormat.Eltron:
                default:
                    printtest = "N\r\n";
                    printtest += "OD10\r\n";
                    printtest += "q812\r\n";
                    printtest += "Q1218,24\r\n";
                    printtest += "D15\r\n";
                    printtest += "ZB\r\n";
                    printtest += "A10,30,0,1,1,1,N,\"FROM\"\r\n";
                    printtest += "A85,30,0,1,1,1,N,\"Sender Name\"\r\n";
                    printtest += "A85,60,0,1,1,1,N,\"Sender Company\"\r\n";
                    printtest += "A85,90,0,1,1,1,N,\"Sender Address\"\r\n";
                    printtest += "A85,120,0,2,1,1,N,\"City, State Zip\"\r\n";
                    printtest += "A85,150,0,2,1,1,N,\"Country\"\r\n";
                    printtest += "A10,240,0,4,1,1,N,\"TO\"\r\n";
                    printtest += "A85,240,0,4,1,1,N,\"Receiver Name\"\r\n";
                    printtest += "A85,270,0,4,1,1,N,\"Receiver Company\"\r\n";
                    printtest += "A85,300,0,4,1,1,N,\"Receiver Address\"\r\n";
                    printtest += "A85,330,0,4,1,1,N,\"City, State Zip\"\r\n";
                    printtest += "A85,360,0,4,1,1,N,\"Country\"\r\n";
                    printtest += "A85,500,0,4,1,1,N,\"Printer Configuration Test\"\r\n";
                    printtest += "P1\r\n";
                    printtest += "N\r\n";
                    break;
                // In C# the default branch runs only when no case matches, whatever its position,
                // so placing it before the Zebra and Datamax cases does not stop either from
                // matching.
                case (int)OutputFormat.Zebra:
                    printtest = "~SD20\r\n";
                    printtest += "^XA^CI13\r\n";
                    printtest += "^LH10,10^FS\r\n";
                    printtest += "^PR4,4,2^FS\r\n";
                    printtest += "^FT10,30^A0N,20,20^FDFROM^FS\r\n";
                    printtest += "^FT85,30^A0N,20,20^FDSender Name^FS\r\n";
                    printtest += "^FT85,60^A0N,20,20^FDSender Company^FS\r\n";
                    printtest += "^FT85,90^A0N,20,20^FDSender Address^FS\r\n";
                    printtest += "^FT85,120^A0N,20,20^FDCity, State Zip^FS\r\n";
                    printtest += "^FT85,150^A0N,20,20^FDCountry^FS\r\n";
                    printtest += "^FT10,240^A0N,30,30^FDTO^FS\r\n";
                    printtest += "^FT85,240^A0N,30,30^FDReceiver Name^FS\r\n";
                    printtest += "^FT85,270^A0N,30,30^FDReceiver Company^FS\r\n";
                    printtest += "^FT85,300^A0N,30,30^FDReceiver Address^FS\r\n";
                    printtest += "^FT85,330^A0N,30,30^FDCity, State Zip^FS\r\n";
                    printtest += "^FT85,360^A0N,30,30^FDCountry^FS\r\n";
                    printtest += "^FT85,500^A0N,30,30^FDPrinter Configuration Test^FS\r\n";
                    printtest += "^XZ\r\n";
                    break;
                case (int)OutputFormat.Datamax:
                    //<STX>
                    printtest = "\x02" + "f165\r\n";  // sets label length to 165
                    // The escape \x02 is one STX character. Only the first two commands carry it;
                    // the lines after them are sent without it.
                    printtest += "\x02" + "L\r\n"; // Label Format Command
                    printtest += "W\r\n"; // Label Width
                    printtest += "D11\r\n"; // Print Density
                    printtest += "H10\r\n"; // Heat Setting
                    printtest += "C0000\r\n"; // Horrizontal Shift
                    printtest += "R0000\r\n"; // Vertical Shift
                    printtest += "PK\r\n"; // Print Speed
                    printtest += "SO\r\n"; // Sensor Off
                    printtest += "191100105500010FROM\r\n"; //Text Fields
                    printtest += "191100105500060Sender Name\r\n";
                    printtest += "191100105350060Sender Company\r\n";
                    printtest += "191100105200060Sender Address\r\n";
                    printtest += "191100105050060City, State Zip\r\n";
                    printtest += "191100104900060Country\r\n";
                    printtest += "191100304400010TO\r\n";
                    printtest += "191100304400060Receiver Name\r\n";
                    printtest += "191100304250060Receiver Company\r\n";
                    printtest += "191100304100060Receiver Address\r\n";
                    printtest += "191100303950060City, State Zip\r\n";
                    printtest += "191100303800060Country\r\n";
                    printtest += "191100303000060Printer Configuration Test\r\n";
                    printtest += "E\r\n"; // Print Label
                    break;
            }
            // ASCII encoding: the page text is plain ASCII, including the STX control byte at the
            // start of the Datamax commands.
            ASCIIEncoding encoding = new ASCIIEncoding();
            // A send that fails throws out of ThermalPrinter.Print to the caller of PrintThermal,
            // because this method has no handler.
            ThermalPrinter.Print(printer, encoding.GetBytes(printtest), 1);
        }

        public static void PrintForm(string printer)
        {
            string printtest = "Client Printing: Form Test Page";
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] textBytes = encoding.GetBytes(printtest);
            // A form feed followed by a carriage return, so a form printer ejects the page after
            // the text.
            byte[] formfeed = new byte[2] { 0x0C, 0x0D };
            // The page is the text bytes followed by the two control bytes. The 31-character test
            // string gives a 33-byte array, with the form feed at index 31 and the carriage return
            // at index 32.
            byte[] page = new byte[textBytes.Length + formfeed.Length];
            textBytes.CopyTo(page, 0);
            formfeed.CopyTo(page, textBytes.Length);
            ThermalPrinter.Print(printer, page, 1);
        }

        /// <summary>
        /// Prints a text line through the Windows driver, not raw bytes.
        /// </summary>
        public static void PrintLaser(string printer)
        {

            // The using block disposes the document after Print returns.
            using (PrintDocument lptPrintDocument = new PrintDocument())
            {
                lptPrintDocument.PrintPage +=
                    new PrintPageEventHandler(printLaserTest_PrintPage);
                // Only the printer name is set, so paper size, copies and other settings come from
                // that printer's defaults. If the name does not match an installed printer, Print
                // throws InvalidPrinterException.
                lptPrintDocument.PrinterSettings.PrinterName = printer;
                lptPrintDocument.Print();
            }
        }

        private static void printLaserTest_PrintPage(object sender, PrintPageEventArgs e)
        {
            string text = "Printer Test Page";
            // The font is created for each page and disposed once the string is drawn. The text
            // goes at point 0,0 of the page graphics in black 12-point Courier New.
            using (Font printFont = new Font("Courier New", 12))
            {
                e.Graphics.DrawString(text, printFont,
                    Brushes.Black, 0, 0);
            }
        }
    }
}

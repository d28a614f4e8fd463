using System;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Export.Image.Page;
using GrapeCity.ActiveReports.PageReportModel;

namespace Examples.PageImageExport
{
    /// <summary>
    /// Usage: PageImageExport.exe [FOLDER]. Writes page1.png and page2.png of a two-page Letter
    /// report (8.5 x 11 inches, 1440 twips per inch) and prints their pixel sizes.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : ".";
            Directory.CreateDirectory(folder);
            var report = new PageReport(2, new SizeF(12240, 15840));
            report.Items.Add(new LayoutArea(new TextBox { Text = "Page image export", FontSize = 24, BackColor = Color.LightSteelBlue },
                new RectangleF(1440, 1440, 9360, 1440)));

            new ImageRendering().Render(report, page => File.Create(Path.Combine(folder, "page" + page + ".png")), null);

            for (int page = 1; page <= report.PageCount; page++)
            {
                string path = Path.Combine(folder, "page" + page + ".png");
                using (var image = Image.FromFile(path))
                    Console.WriteLine("{0}: {1} x {2}", path, image.Width, image.Height);
            }
        }
    }
}

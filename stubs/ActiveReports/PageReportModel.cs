// STAND-IN: the report engine's page report model and page settings, as the page-image export
// (GrapeCity.ActiveReports.Export.Image) uses them. The real engine lays out report definitions; this plain stand-in's report is
// a fixed page size, a page count and the text boxes and pictures drawn on every page.
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// A report of PageCount pages of PageSize (twips), each drawing the same Items.
    /// </summary>
    public class PageReport : IReport
    {
        private readonly bool _fixedPage;

        public PageReport(int pageCount, SizeF pageSize, bool fixedPage = true)
        {
            PageCount = pageCount;
            PageSize = pageSize;
            _fixedPage = fixedPage;
        }

        public int PageCount { get; }

        public SizeF PageSize { get; }

        public List<LayoutArea> Items { get; } = new List<LayoutArea>();

        IEnumerable<ILayoutArea> IReport.Items => Items;

        public int EvaluationPosition => 0;

        public bool IsFixedPage()
        {
            return _fixedPage;
        }
    }

    /// <summary>
    /// An item placed on the page (bounds in twips).
    /// </summary>
    public class LayoutArea : ILayoutArea
    {
        public LayoutArea(IReportItem reportItem, RectangleF bounds)
        {
            ReportItem = reportItem;
            Bounds = bounds;
        }

        public IReportItem ReportItem { get; }

        public RectangleF Bounds { get; }

        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// Text on a background.
    /// </summary>
    public class TextBox : IReportItem
    {
        public string Text { get; set; }

        public float FontSize { get; set; } = 12;

        public Color ForeColor { get; set; } = Color.Black;

        public Color BackColor { get; set; } = Color.Transparent;
    }

    /// <summary>
    /// A picture, loaded once per Name.
    /// </summary>
    public class Picture : IReportItem
    {
        public Picture(string name, ImageInfo image)
        {
            Name = name;
            Image = image;
        }

        public string Name { get; }

        public ImageInfo Image { get; }
    }
}

namespace GrapeCity.ActiveReports.ImageRenderers.PageControl
{
    /// <summary>
    /// Which pages are drawn: paginated from StartPage (0 is the first page), or all on one page.
    /// </summary>
    public class PageControllerSettings
    {
        public bool IsPaginated { get; set; } = true;

        public int StartPage { get; set; }
    }

    /// <summary>
    /// Watermark settings; the stand-in draws no watermark.
    /// </summary>
    public class WatermarkSettings
    {
    }
}

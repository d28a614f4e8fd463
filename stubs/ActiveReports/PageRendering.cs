// STAND-IN: the report engine's page rendering, as the page-image export (GrapeCity.ActiveReports.Export.Image) calls it. The
// real engine is a renderer that is not served by any registry; this plain stand-in lays out
// nothing: a report hands it its page count, page size and the areas it draws on every page,
// and the renderers below draw those areas through System.Drawing onto a generator's pages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// A report ready to be drawn: sizes are in twips (1440 per inch).
    /// </summary>
    public interface IReport
    {
        bool IsFixedPage();

        /// <summary>Where page-dependent values are evaluated; the stand-in's reports hold none.</summary>
        int EvaluationPosition { get; }

        int PageCount { get; }

        SizeF PageSize { get; }

        /// <summary>The areas drawn on every page.</summary>
        IEnumerable<ILayoutArea> Items { get; }
    }

    /// <summary>
    /// An item of a report that a renderer can draw.
    /// </summary>
    public interface IReportItem
    {
    }
}

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>
    /// A laid-out item: the item and its bounds on the page, in twips.
    /// </summary>
    public interface ILayoutArea
    {
        IReportItem ReportItem { get; }

        RectangleF Bounds { get; }

        bool Visible { get; }
    }
}

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
    public enum TargetDeviceKind
    {
        Image,
        Tiff,
    }

    /// <summary>
    /// An image and its MIME type.
    /// </summary>
    public class ImageInfo
    {
        public ImageInfo(Stream stream, string mimeType)
        {
            Stream = stream;
            MimeType = mimeType;
        }

        public Stream Stream { get; }

        public string MimeType { get; }
    }

    /// <summary>
    /// Replaces images that cannot be loaded as they are; null leaves the image unchanged.
    /// </summary>
    public interface IImageConverterService
    {
        ImageInfo Convert(ImageInfo image);
    }

    public interface IRenderer
    {
    }

    /// <summary>
    /// Draws an item onto a canvas within the given bounds (twips).
    /// </summary>
    public interface IGraphicsRenderer : IRenderer
    {
        void Render(IDrawingCanvas canvas, IReportItem item, RectangleF bounds);
    }

    /// <summary>
    /// Renders a layout area into an image.
    /// </summary>
    public interface IImageRenderer : IRenderer
    {
        ImageInfo Render(ILayoutArea area, string mimeType, SizeF dpi);

        ImageInfo RenderBackground(ILayoutArea area, string mimeType, SizeF dpi);
    }

    public interface IRenderersFactory
    {
        TRenderer GetRenderer<TRenderer>(IReportItem reportItem) where TRenderer : class, IRenderer;
    }

    /// <summary>
    /// The built-in renderers: a graphics renderer for the stand-in's text boxes and pictures,
    /// nothing for any other item or renderer kind.
    /// </summary>
    public sealed class RenderersFactory : IRenderersFactory
    {
        public static readonly RenderersFactory Instance = new RenderersFactory();

        private readonly ItemGraphicsRenderer _graphicsRenderer = new ItemGraphicsRenderer();

        public TRenderer GetRenderer<TRenderer>(IReportItem reportItem) where TRenderer : class, IRenderer
        {
            if (typeof(TRenderer) == typeof(IGraphicsRenderer) && (reportItem is TextBox || reportItem is Picture))
                return (TRenderer)(IRenderer)_graphicsRenderer;
            return null;
        }

        private sealed class ItemGraphicsRenderer : IGraphicsRenderer
        {
            public void Render(IDrawingCanvas canvas, IReportItem item, RectangleF bounds)
            {
                if (item is TextBox textBox)
                {
                    canvas.FillRectangle(textBox.BackColor, bounds);
                    canvas.DrawText(textBox.Text, textBox.FontSize, textBox.ForeColor, bounds);
                }
                else if (item is Picture picture)
                {
                    canvas.DrawImage(picture.Image, picture.Name, bounds);
                }
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Drawing.Core
{
    /// <summary>
    /// Hands out the fonts that canvases draw with.
    /// </summary>
    public interface IFontsFactory
    {
        Font GetFont(float sizeInPoints);
    }

    /// <summary>
    /// The system's sans-serif family in the requested size, one font per size.
    /// </summary>
    public sealed class FontsFactory : IFontsFactory
    {
        public static readonly FontsFactory Instance = new FontsFactory();

        private readonly Dictionary<float, Font> _fonts = new Dictionary<float, Font>();

        public Font GetFont(float sizeInPoints)
        {
            lock (_fonts)
            {
                if (!_fonts.TryGetValue(sizeInPoints, out Font font))
                    _fonts[sizeInPoints] = font = new Font(FontFamily.GenericSansSerif, sizeInPoints, GraphicsUnit.Point);
                return font;
            }
        }
    }

    /// <summary>
    /// Measures text for layout; the stand-in's layout is fixed and measures nothing.
    /// </summary>
    public interface ITextMetricsProvider
    {
    }

    public sealed class TextMetricsProvider : ITextMetricsProvider
    {
        public TextMetricsProvider(IFontsFactory fonts, bool antiAlias)
        {
        }
    }
}

namespace GrapeCity.ActiveReports.Drawing
{
    /// <summary>
    /// A page being drawn; coordinates are in twips. Disposing it ends the page.
    /// </summary>
    public interface IDrawingCanvas : IDisposable
    {
        void FillRectangle(Color color, RectangleF bounds);

        void DrawText(string text, float sizeInPoints, Color color, RectangleF bounds);

        void DrawImage(ImageInfo image, string cacheId, RectangleF bounds);
    }

    /// <summary>
    /// A canvas over System.Drawing graphics, which converts twips to the graphics' pixels.
    /// </summary>
    public sealed class GraphicsCanvas : IDrawingCanvas
    {
        private readonly Graphics _graphics;
        private readonly ImageManager _images;
        private readonly IFontsFactory _fonts;

        public GraphicsCanvas(Graphics graphics, ImageManager images, IFontsFactory fonts, bool antiAlias)
        {
            _graphics = graphics;
            _images = images;
            _fonts = fonts;
            if (antiAlias)
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
            }
        }

        /// <summary>Called once when the canvas is disposed.</summary>
        public Action OnDispose { get; set; }

        public void FillRectangle(Color color, RectangleF bounds)
        {
            using (var brush = new SolidBrush(color))
                _graphics.FillRectangle(brush, ToPixels(bounds));
        }

        public void DrawText(string text, float sizeInPoints, Color color, RectangleF bounds)
        {
            using (var brush = new SolidBrush(color))
                _graphics.DrawString(text, _fonts.GetFont(sizeInPoints), brush, ToPixels(bounds));
        }

        public void DrawImage(ImageInfo image, string cacheId, RectangleF bounds)
        {
            _images.GetImage(image, cacheId).Draw(_graphics, ToPixels(bounds));
        }

        public void Dispose()
        {
            var onDispose = OnDispose;
            OnDispose = null;
            onDispose?.Invoke();
        }

        private RectangleF ToPixels(RectangleF twips)
        {
            float x = _graphics.DpiX / 1440f, y = _graphics.DpiY / 1440f;
            return new RectangleF(twips.X * x, twips.Y * y, twips.Width * x, twips.Height * y);
        }
    }
}

namespace GrapeCity.ActiveReports.Rendering.Export
{
    public enum InteractivityType
    {
        None,
    }

    /// <summary>
    /// Receives a document's pages and what links them; each page is drawn on the canvas that
    /// NewPage returns and ends when that canvas is disposed.
    /// </summary>
    public interface IGenerator
    {
        void Init(IReport report);

        IDrawingCanvas NewPage(int pageNumber, SizeF sizeTwips);

        bool IsDelayedContentSupported { get; }

        bool ProfessionalEdition { get; }

        InteractivityType InteractivitySupport { get; }

        ITextMetricsProvider MetricsProvider { get; }

        IRenderersFactory RenderersFactory { get; }

        void StartOutline(string key, string parentKey, int targetPage, RectangleF targetArea, string name);

        void EndOutline(string key);

        void AddBookmark(string key, int sourcePage, RectangleF sourceArea, int targetPage, RectangleF targetArea);

        void BookmarkGoTo(string key, int sourcePage, RectangleF sourceArea);

        void UrlGoTo(string link, int sourcePage, RectangleF sourceArea);

        void DrillthroughGoTo(string reportName, IDictionary<string, object> parameters, int sourcePage, RectangleF sourceArea);

        void FinishLinks();

        void AddToggle(string key, int sourcePage, RectangleF sourceArea);

        void AddSorting(string key, int sourcePage, RectangleF sourceArea);
    }

    /// <summary>
    /// Draws one layout area alone on a page of its own size.
    /// </summary>
    public sealed class ItemRenderer
    {
        private readonly ILayoutArea _area;
        private readonly IGenerator _generator;

        public ItemRenderer(ILayoutArea area, IGenerator generator)
        {
            _area = area;
            _generator = generator;
        }

        /// <summary>
        /// The stand-in's items have no rotation and no values to check, so the last two flags
        /// change nothing.
        /// </summary>
        public void Render(TargetDeviceKind target, bool visibilityRequired, bool enableRotation, bool ignoreInvalidValues)
        {
            var bounds = new RectangleF(PointF.Empty, _area.Bounds.Size);
            using (var canvas = _generator.NewPage(1, bounds.Size))
            {
                if (!visibilityRequired || _area.Visible)
                    _generator.RenderersFactory.GetRenderer<IGraphicsRenderer>(_area.ReportItem)?.Render(canvas, _area.ReportItem, bounds);
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Draws a report's pages through a generator: one page per report page from the start
    /// page on, or, unpaginated, all pages one below the other on a single page.
    /// </summary>
    public sealed class DocumentRenderer
    {
        private readonly IReport _report;
        private readonly IGenerator _generator;

        public DocumentRenderer(IReport report, IGenerator generator)
        {
            _report = report;
            _generator = generator;
        }

        /// <summary>
        /// The stand-in draws no watermark and evaluates nothing, so those arguments are unused.
        /// </summary>
        public void Render(TargetDeviceKind target, bool paginated, PageControllerSettings pageSettings, WatermarkSettings watermark, int evaluationPosition)
        {
            _generator.Init(_report);
            var size = _report.PageSize;
            if (!paginated)
            {
                using (var canvas = _generator.NewPage(1, new SizeF(size.Width, size.Height * _report.PageCount)))
                {
                    for (int index = 0; index < _report.PageCount; index++)
                        DrawPage(canvas, size.Height * index);
                }
            }
            else
            {
                for (int index = pageSettings.StartPage; index < _report.PageCount; index++)
                {
                    using (var canvas = _generator.NewPage(index + 1, size))
                        DrawPage(canvas, 0);
                }
            }
            _generator.FinishLinks();
        }

        private void DrawPage(IDrawingCanvas canvas, float top)
        {
            foreach (var area in _report.Items)
            {
                if (!area.Visible)
                    continue;
                var bounds = area.Bounds;
                bounds.Offset(0, top);
                _generator.RenderersFactory.GetRenderer<IGraphicsRenderer>(area.ReportItem)?.Render(canvas, area.ReportItem, bounds);
            }
        }
    }
}

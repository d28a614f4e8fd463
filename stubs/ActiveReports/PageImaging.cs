// STAND-IN: the report engine's page imaging, as the page-image export (GrapeCity.ActiveReports.Export.Image) calls it. The real
// engine encodes pages through Windows Imaging Component (WIC) or its own codecs; this plain
// stand-in holds no WIC (GcWicBitmap.IsSupported is false) and encodes every page through
// System.Drawing, which Mono provides with libgdiplus.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.Documents.Drawing
{
    /// <summary>
    /// A loaded picture that can be drawn into graphics.
    /// </summary>
    public interface IImage : IDisposable
    {
        void Draw(Graphics graphics, RectangleF bounds);
    }
}

namespace GrapeCity.Documents.Imaging.Windows
{
    using GrapeCity.ActiveReports.Rendering.Image;

    /// <summary>
    /// Windows Imaging Component bitmaps; the stand-in holds none.
    /// </summary>
    public static class GcWicBitmap
    {
        public static bool IsSupported => false;
    }

    /// <summary>
    /// The WIC codec pair; without WIC the stand-in encodes as the fallback codec does.
    /// </summary>
    public static class WicImageCodec
    {
        public static PageRenderTarget ToBuffer(PageContext context) => FallbackImageCodec.ToBuffer(context);

        public static IImage ToImage(Stream stream) => FallbackImageCodec.ToImage(stream);
    }
}

namespace GrapeCity.ActiveReports.Rendering.Image
{
    /// <summary>
    /// Output formats of the image export; Png is the default.
    /// </summary>
    public enum ImageFormats
    {
        Png,
        Bmp,
        Gif,
        Jpeg,
        Tiff,
    }

    public enum TiffCompressionType
    {
        None,
        Lzw,
    }

    /// <summary>
    /// What a page bitmap is made of: pixel size, resolution, background and JPEG quality.
    /// </summary>
    public sealed class PageContext
    {
        public Color BackgroundColor { get; set; }

        public Size Size { get; set; }

        public short DpiX { get; set; }

        public short DpiY { get; set; }

        public int Quality { get; set; }
    }

    /// <summary>
    /// A page bitmap, the graphics that draw on it, and its encoding.
    /// </summary>
    public sealed class PageRenderTarget : IDisposable
    {
        private readonly Bitmap _bitmap;
        private readonly int _quality;

        public PageRenderTarget(Bitmap bitmap, int quality)
        {
            _bitmap = bitmap;
            _quality = quality;
            Graphics = Graphics.FromImage(bitmap);
        }

        public Graphics Graphics { get; }

        public void Save(Stream stream, ImageFormats format)
        {
            Save(stream, format, TiffCompressionType.Lzw);
        }

        internal void Save(Stream stream, ImageFormats format, TiffCompressionType compression)
        {
            switch (format)
            {
                case ImageFormats.Jpeg:
                    Save(stream, ImageFormat.Jpeg, new EncoderParameter(Encoder.Quality, (long)_quality));
                    break;
                case ImageFormats.Tiff:
                    Save(stream, ImageFormat.Tiff, new EncoderParameter(Encoder.Compression,
                        (long)(compression == TiffCompressionType.Lzw ? EncoderValue.CompressionLZW : EncoderValue.CompressionNone)));
                    break;
                case ImageFormats.Bmp:
                    _bitmap.Save(stream, ImageFormat.Bmp);
                    break;
                case ImageFormats.Gif:
                    _bitmap.Save(stream, ImageFormat.Gif);
                    break;
                default:
                    _bitmap.Save(stream, ImageFormat.Png);
                    break;
            }
        }

        private void Save(Stream stream, ImageFormat format, EncoderParameter parameter)
        {
            var encoder = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == format.Guid);
            using (var parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = parameter;
                _bitmap.Save(stream, encoder, parameters);
            }
        }

        public void Dispose()
        {
            _bitmap.Dispose();
        }
    }

    /// <summary>
    /// Page bitmaps and picture loading through System.Drawing.
    /// </summary>
    public static class FallbackImageCodec
    {
        public static PageRenderTarget ToBuffer(PageContext context)
        {
            var bitmap = new Bitmap(context.Size.Width, context.Size.Height, PixelFormat.Format32bppArgb);
            bitmap.SetResolution(context.DpiX, context.DpiY);
            var target = new PageRenderTarget(bitmap, context.Quality);
            target.Graphics.Clear(context.BackgroundColor);
            return target;
        }

        public static IImage ToImage(Stream stream)
        {
            return new GdiImage(System.Drawing.Image.FromStream(stream));
        }

        private sealed class GdiImage : IImage
        {
            private readonly System.Drawing.Image _image;

            public GdiImage(System.Drawing.Image image)
            {
                _image = image;
            }

            public void Draw(Graphics graphics, RectangleF bounds)
            {
                graphics.DrawImage(_image, bounds);
            }

            public void Dispose()
            {
                _image.Dispose();
            }
        }
    }

    /// <summary>
    /// Loads the pictures a document draws, once per cache id. A picture that cannot be loaded
    /// is handed to the converter service, whose result is loaded instead.
    /// </summary>
    public class ImageManager : IDisposable
    {
        private readonly IImageConverterService _converterService;
        private readonly Dictionary<string, IImage> _images = new Dictionary<string, IImage>();

        public ImageManager(IImageConverterService converterService)
        {
            _converterService = converterService;
        }

        public IImage GetImage(ImageInfo image, string cacheId)
        {
            if (!_images.TryGetValue(cacheId, out IImage loaded))
                _images[cacheId] = loaded = LoadGcImage(image, cacheId);
            return loaded;
        }

        protected virtual IImage LoadGcImage(ImageInfo image, string cacheId)
        {
            try
            {
                return FallbackImageCodec.ToImage(image.Stream);
            }
            catch (ArgumentException)
            {
                var converted = _converterService?.Convert(image);
                if (converted == null)
                    throw;
                return FallbackImageCodec.ToImage(converted.Stream);
            }
        }

        public void Dispose()
        {
            foreach (var image in _images.Values)
                image.Dispose();
            _images.Clear();
        }
    }

    /// <summary>
    /// Writes each page as a TIFF image to the stream the provider gives for its page number.
    /// Pages keep their colours: Dithering changes nothing in the stand-in.
    /// </summary>
    public class FallbackPageGenerator : IGenerator, IDisposable
    {
        private readonly Func<int, Stream> _outputProvider;
        private readonly IRenderersFactory _renderersFactory;
        private readonly IFontsFactory _fonts;
        private readonly ImageManager _images;
        private ITextMetricsProvider _metricsProvider;

        public FallbackPageGenerator(Func<int, Stream> outputProvider, IRenderersFactory factory, IFontsFactory fonts, IImageConverterService converterService = null)
        {
            _outputProvider = outputProvider;
            _renderersFactory = factory ?? Extensibility.Rendering.RenderersFactory.Instance;
            _fonts = fonts ?? FontsFactory.Instance;
            _images = new ImageManager(converterService);
        }

        public Color FillColor { get; set; } = Color.Transparent;

        public short DpiX { get; set; } = 96;

        public short DpiY { get; set; } = 96;

        public TiffCompressionType Compression { get; set; } = TiffCompressionType.Lzw;

        public bool Dithering { get; set; }

        public IDrawingCanvas NewPage(int pageNumber, SizeF sizeTwips)
        {
            var target = FallbackImageCodec.ToBuffer(new PageContext
            {
                BackgroundColor = FillColor,
                Size = new Size((int)(sizeTwips.Width * DpiX / 1440f), (int)(sizeTwips.Height * DpiY / 1440f)),
                DpiX = DpiX,
                DpiY = DpiY,
            });
            return new GraphicsCanvas(target.Graphics, _images, _fonts, true)
            {
                OnDispose = () =>
                {
                    using (var stream = _outputProvider(pageNumber))
                    using (target)
                    {
                        target.Graphics.Dispose();
                        target.Save(stream, ImageFormats.Tiff, Compression);
                    }
                },
            };
        }

        public void Init(IReport report)
        {
            _metricsProvider = new TextMetricsProvider(_fonts, true);
        }

        public void Dispose()
        {
            _images.Dispose();
        }

        public bool IsDelayedContentSupported => false;
        public bool ProfessionalEdition => false;
        public InteractivityType InteractivitySupport => InteractivityType.None;
        public ITextMetricsProvider MetricsProvider => _metricsProvider;
        public IRenderersFactory RenderersFactory => _renderersFactory;

        public void StartOutline(string key, string parentKey, int targetPage, RectangleF targetArea, string name) { }
        public void EndOutline(string key) { }
        public void AddBookmark(string key, int sourcePage, RectangleF sourceArea, int targetPage, RectangleF targetArea) { }
        public void BookmarkGoTo(string key, int sourcePage, RectangleF sourceArea) { }
        public void UrlGoTo(string link, int sourcePage, RectangleF sourceArea) { }
        public void DrillthroughGoTo(string reportName, IDictionary<string, object> parameters, int sourcePage, RectangleF sourceArea) { }
        public void FinishLinks() { }
        public void AddToggle(string key, int sourcePage, RectangleF sourceArea) { }
        public void AddSorting(string key, int sourcePage, RectangleF sourceArea) { }
    }

    /// <summary>
    /// The WIC page generator; without WIC the stand-in encodes as the fallback generator does.
    /// </summary>
    public sealed class WicPageGenerator : FallbackPageGenerator
    {
        public WicPageGenerator(Func<int, Stream> outputProvider, IRenderersFactory factory, IFontsFactory fonts, IImageConverterService converterService = null)
            : base(outputProvider, factory, fonts, converterService)
        {
        }
    }
}

/*
 * Renders report pages to encoded raster images, writing each page to its own output stream.
 * Create picks the fallback or WIC codec pair, which supplies the render-target factory and the
 * image loader, and the constructor wires the loader into a converting image manager. For each
 * page, NewPage sizes a render target from the page's twip size and the DPI fields. It returns a
 * canvas whose disposal encodes the page into the stream given for that page number. Init rebuilds
 * the image manager and creates the text metrics provider, so it runs before pages are rendered;
 * outline, link, toggle and sorting calls are accepted and ignored.
 */
using System;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Image.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging.Windows;
using IGenerator = GrapeCity.ActiveReports.Rendering.Export.IGenerator;

namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Internal
{
	internal class ImageGenerator : IGenerator, IDisposable
	{
		internal const string EncodedToken = "<license-key>";
		/// <summary>
		/// Twips divided by 1440 give inches; multiplying by DPI then gives pixels.
		/// </summary>
		protected const float TwipsPerInch = 1440f;

		/// <summary>
		/// NewPage reads these settings, so callers set them after Create and before rendering; the
		/// output format is used only when a page canvas is disposed.
		/// </summary>
		public ImageFormats outputFormat;
		public Color backgroundColor = Color.Transparent;
		public short dpiX = 96;
		public short dpiY = 96;
		public int jpegQuality;

		/// <summary>
		/// The fallback codec is used when WIC bitmaps are not supported on the platform; otherwise
		/// the WIC codec is used.
		/// </summary>
		public static ImageGenerator Create(Func<int, Stream> outputProvider, IRenderersFactory factory, IFontsFactory fonts, IImageConverterService converterService = null)
		{
			if (!GcWicBitmap.IsSupported)
				return new ImageGenerator(outputProvider, factory, FallbackImageCodec.ToBuffer, FallbackImageCodec.ToImage, fonts, converterService);
			return new ImageGenerator(outputProvider, factory, WicImageCodec.ToBuffer, WicImageCodec.ToImage, fonts, converterService);
		}

		private readonly Func<int, Stream> _outputProvider;
		private readonly Func<PageContext, PageRenderTarget> _canvasBufferProvider;
		private readonly Func<Stream, IImage> _loadImage;

		private readonly IRenderersFactory _renderersFactory;
		private readonly IFontsFactory _fonts;
		private readonly IImageConverterService _converterService;
		private ImageManager _imageManager;
		private ITextMetricsProvider _metricsProvider;

		private ImageGenerator(
			Func<int, Stream> outputProvider,
			IRenderersFactory factory,
			Func<PageContext, PageRenderTarget> canvasBufferProvider,
			Func<Stream, IImage> loadImage,
			IFontsFactory fonts,
			IImageConverterService converterService = null
		)
		{
			_outputProvider = outputProvider;
			_canvasBufferProvider = canvasBufferProvider;
			_loadImage = loadImage;
			// A null factory falls back to the shared default renderers factory.
			_renderersFactory = factory ?? RenderersFactory.Instance;
			_fonts = fonts;
			_converterService = converterService;
			_imageManager = new ConvertingImageManager(loadImage, converterService);
		}

		/// <summary>
		/// Releases the image manager and drops the metrics provider; the null-conditional call
		/// lets a second Dispose do nothing.
		/// </summary>
		void IDisposable.Dispose()
		{
			_metricsProvider = null;
			_imageManager?.Dispose();
			_imageManager = null;
		}

		protected ImageManager CurrentImageManager => _imageManager;
		protected IFontsFactory Fonts => _fonts;

		public IDrawingCanvas NewPage(int pageNumber, SizeF sizeTwips)
		{
			// A 12240 x 15840 twip page (8.5 x 11 in) at 96 DPI gives 816 x 1056 pixels; the int
			// casts truncate fractional pixels.
			var renderTarget = _canvasBufferProvider(new PageContext
			{
				BackgroundColor = backgroundColor,
				Size = new Size((int)(sizeTwips.Width * dpiX / TwipsPerInch), (int)(sizeTwips.Height * dpiY / TwipsPerInch)),
				DpiX = dpiX,
				DpiY = dpiY,
				Quality = jpegQuality,
			});
			// The canvas owns the encoding step: on disposal the graphics object is disposed
			// before Save, and the page stream and render target are disposed when the using block
			// ends.
			return new GraphicsCanvas(renderTarget.Graphics, CurrentImageManager, Fonts, true)
			{
				OnDispose = () =>
				{
					using (var stream = _outputProvider(pageNumber))
					using (renderTarget)
					{
						renderTarget.Graphics.Dispose();
						renderTarget.Save(stream, outputFormat);
					}
				},
			};
		}

		void IGenerator.Init(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport report)
		{
			// Init disposes the manager made in the constructor and replaces it.
			_imageManager?.Dispose();
			_imageManager = new ConvertingImageManager(_loadImage, _converterService);
			_metricsProvider = new TextMetricsProvider(_fonts, true);
		}

		/// <summary>
		/// No delayed content, professional features or interactivity are reported, in line with
		/// the empty outline and link members below.
		/// </summary>
		bool IGenerator.IsDelayedContentSupported => false;
		bool IGenerator.ProfessionalEdition => false;
		InteractivityType IGenerator.InteractivitySupport => InteractivityType.None;
		/// <summary>
		/// Null until Init has run, and again after Dispose.
		/// </summary>
		ITextMetricsProvider IGenerator.MetricsProvider => _metricsProvider; 
		IRenderersFactory IGenerator.RenderersFactory => _renderersFactory;

		void IGenerator.StartOutline(string key, string parentKey, int targetPage, RectangleF targetArea, string name) { }

		void IGenerator.EndOutline(string key) { }
		void IGenerator.AddBookmark(string key, int sourcePage, RectangleF sourceArea, int targetPage, RectangleF targetArea) { }

		void IGenerator.BookmarkGoTo(string key, int sourcePage, RectangleF sourceArea) { }

		void IGenerator.UrlGoTo(string link, int sourcePage, RectangleF sourceArea) { }

		void IGenerator.DrillthroughGoTo(string reportName, System.Collections.Generic.IDictionary<string, object> parameters, int sourcePage, RectangleF sourceArea) { }
		void IGenerator.FinishLinks() { }

		void IGenerator.AddToggle(string key, int sourcePage, RectangleF sourceArea) { }

		void IGenerator.AddSorting(string key, int sourcePage, RectangleF sourceArea) { }
	}
}

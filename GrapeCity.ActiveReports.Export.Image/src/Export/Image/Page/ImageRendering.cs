using System;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Export.Image.Page.Internal;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Imaging.Windows;

namespace GrapeCity.ActiveReports.Export.Image.Page
{
	/// <summary>
	/// ImageRendering provides method for converting an active report into a set of images.
	/// </summary>
	public sealed class ImageRendering
	{
		private readonly IFontsFactory _fonts;
		private readonly IRenderersFactory _factory;
		private readonly IImageConverterService _converterService;

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageRendering"/> class.
		/// </summary>
		/// <param name="fonts">Factory for fonts.</param>
		/// <param name="factory">Factory for basic renderers.</param>
		/// <param name="converterService">Service for converting broken images.</param>
		public ImageRendering(IFontsFactory fonts = null, IRenderersFactory factory = null, IImageConverterService converterService = null)
		{
			_fonts = fonts ?? FontsFactory.Instance;
			_factory = factory ?? RenderersFactory.Instance;
			_converterService = converterService;
		}

		/// <summary>
		/// Processes the generating image stream(s).
		/// </summary>
		/// <param name="report">ActiveReports Page Report to be rendered.</param>
		/// <param name="streamProvider">Stream provider.
		/// The delegate takes a page number and returns a stream for the image of that page.
		/// </param>
		/// <param name="settings">Rendering settings.</param>
		public void Render(IReport report, Func<int, Stream> streamProvider, ImageRenderingSettings settings)
		{
			if (report == null)
				throw new ArgumentNullException(nameof(report));
			if (streamProvider == null)
				throw new ArgumentNullException(nameof(streamProvider));

			// A null settings object means all defaults: 96 DPI, transparent background, LZW TIFF
			// compression and JPEG quality 90.
			var renderingSettings = settings ?? new ImageRenderingSettings();
			// Validation runs before any generator is created, so invalid settings throw before
			// the stream provider is ever called.
			new SettingsValidator().ValidateAndTrow(renderingSettings);
			var generator = CreateGenerator(streamProvider, renderingSettings);

			try
			{
				// Fixed-page reports are always rendered paginated, whatever
				// PageSettings.IsPaginated says.
				new DocumentRenderer(report, generator).Render(
					renderingSettings.Target,
					report.IsFixedPage() || renderingSettings.PageSettings.IsPaginated,
					renderingSettings.PageSettings,
					renderingSettings.Watermark,
					report.EvaluationPosition
				);
			}
			finally
			{
				(generator as IDisposable)?.Dispose();
			}
		}

		private IGenerator CreateGenerator(Func<int, Stream> streamProvider, ImageRenderingSettings settings)
		{
			var imageFormat = settings.OutputFormat;
			// The WIC generator is used for TIFF only when WIC is available on this system;
			// otherwise TIFF falls back to the other generator with the same settings.
			if (imageFormat == ImageFormats.Tiff && GcWicBitmap.IsSupported)
				return new WicPageGenerator(streamProvider, _factory, _fonts, _converterService)
				{
					FillColor = settings.BackgroundColor,
					DpiX = settings.DpiX,
					DpiY = settings.DpiY,
					Compression = settings.TiffCompression,
					Dithering = settings.TiffDithering,
				};
			if (imageFormat == ImageFormats.Tiff)
				return new FallbackPageGenerator(streamProvider, _factory, _fonts, _converterService)
				{
					FillColor = settings.BackgroundColor,
					DpiX = settings.DpiX,
					DpiY = settings.DpiY,
					Compression = settings.TiffCompression,
					Dithering = settings.TiffDithering,
				};
			// Other formats use the per-page generator; TIFF compression and dithering do not
			// apply here, and JPEG quality reaches only this path.
			var generator = ImageGenerator.Create(streamProvider, _factory, _fonts, _converterService);
			generator.backgroundColor = settings.BackgroundColor;
			generator.outputFormat = settings.OutputFormat;
			generator.dpiX = settings.DpiX;
			generator.dpiY = settings.DpiY;
			generator.jpegQuality = settings.JpegQuality;
			return generator;
		}

		private class SettingsValidator : ValidatorBase<ImageRenderingSettings>
		{
			public SettingsValidator()
			{
				// DPI must be positive because page pixel size is twips times DPI divided by 1440;
				// zero would yield an empty bitmap.
				RuleFor(i => i.DpiX).GreaterThan(0, "'DpiX' must be greater than 0");
				RuleFor(i => i.DpiY).GreaterThan(0, "'DpiY' must be greater than 0");
				RuleFor(i => i.PageSettings.StartPage).GreaterThanOrEqualTo(0, "'PageSettings.StartPage' must be greater than or equal to 0");
				// Quality is bounded to 0..100, the JPEG encoder range; it is checked even when
				// the output is not JPEG.
				RuleFor(i => i.JpegQuality).GreaterThanOrEqualTo(0, "'JpegQuality' must be greater than or equal to 0")
					.LessThanOrEqualTo(100, "'JpegQuality' must be less than or equal to 100");
			}
		}
	}

	/// <summary>
	/// ImageRenderingSettings class provides additional settings for image rendering.
	/// </summary>
	public sealed class ImageRenderingSettings
	{
		/// <summary>
		/// Gets or sets page control settings.
		/// </summary>
		public PageControllerSettings PageSettings { get; set; } = new PageControllerSettings();

		/// <summary>
		/// Gets or sets watermark settings.
		/// </summary>
		public WatermarkSettings Watermark { get; set; } = new WatermarkSettings();

		/// <summary>
		/// Gets or sets background color.
		/// </summary>
		public Color BackgroundColor { get; set; } = Color.Transparent;

		/// <summary>
		/// Gets or sets image format.
		/// </summary>
		public ImageFormats OutputFormat { get; set; }

		/// <summary>
		/// Gets or sets target device kind.
		/// </summary>
		public TargetDeviceKind Target { get; set; } = TargetDeviceKind.Tiff;

		/// <summary>
		/// Gets or sets DpiX.
		/// </summary>
		public short DpiX { get; set; } = 96;

		/// <summary>
		/// Gets or sets DpiY.
		/// </summary>
		public short DpiY { get; set; } = 96;

		/// <summary>
		/// Gets or sets TiffCompression.
		/// </summary>
		public TiffCompressionType TiffCompression { get; set; } = TiffCompressionType.Lzw;

		/// <summary>
		/// Gets or sets JpegQuality.
		/// </summary>
		public int JpegQuality { get; set; } = 90;

		/// <summary>
		/// Gets or sets a value indicating whether TiffDithering.
		/// </summary>
		public bool TiffDithering { get; set; } = false;
	}
}

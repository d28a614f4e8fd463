/*
 * Renders a single layout area into an in-memory image by running an ImageGenerator over it, so it
 * can serve as an image renderer. Both public methods pass through the private Render. They differ
 * only in whether the item must be visible; rotation is enabled for both. The generator writes
 * into one MemoryStream, which is rewound and returned with its MIME type in an ImageInfo.
 */
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Export.Image.Page;
using GrapeCity.Documents.Imaging.Windows;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using IGenerator = GrapeCity.ActiveReports.Rendering.Export.IGenerator;

namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Internal
{
	internal class PageImageRenderer: IImageRenderer
	{
		private readonly IFontsFactory _fontFactory;
		private readonly IRenderersFactory _factory;
		private readonly IImageConverterService _converterService;

		public PageImageRenderer(IFontsFactory fonts, IRenderersFactory factory, IImageConverterService converterService = null)
		{
			
			_fontFactory = fonts;
			_factory = factory;
			_converterService = converterService;
		}

		/// <summary>Returns rendered image.</summary>
		/// <param name="area">Layout area.</param>
		/// <param name="mimeType">Image type.</param>
		/// <param name="dpi">DPI.</param>
		/// <returns>Rendered item with image.</returns>
		public ImageInfo Render(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, string mimeType, SizeF dpi)
		{
			return Render(area, mimeType, dpi, true, true);
		}

		/// <summary>Returns rendered background image.</summary>
		/// <param name="area">Layout area.</param>
		/// <param name="mimeType">Image type.</param>
		/// <param name="dpi">DPI.</param>
		/// <returns>Rendered item with image.</returns>
		public ImageInfo RenderBackground(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, string mimeType, SizeF dpi)
		{
			// Passes false for visibilityRequired, so the area is drawn as a background even when
			// its item is not required to be visible.
			return Render(area, mimeType, dpi, false, true);
		}

		/// <summary>
		/// Both callers leave ignoreInvalidValues false.
		/// </summary>
		private ImageInfo Render(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, string mimeType, SizeF dpi, bool visibilityRequired = true, bool enableRotation = true, bool ignoreInvalidValues = false)
		{
			var stream = new MemoryStream();
			// Every page number maps to the same stream, wrapped so that the generator's per-page
			// disposal leaves it open to be returned.
			var generator = ImageGenerator.Create(_ => stream.MakeUndisposable(), _factory, _fontFactory, _converterService);
			// MIME types not listed in GetImageFormat are encoded as PNG.
			var imageFormat = GetImageFormat(mimeType);
			if (imageFormat == default(ImageFormats))
				mimeType = "image/png";
			generator.outputFormat = imageFormat;
			// The short casts truncate fractional DPI, so 96.7 becomes 96.
			generator.dpiX = (short)dpi.Width;
			generator.dpiY = (short)dpi.Height;
			using (generator)
				new ItemRenderer(area, generator).Render(TargetDeviceKind.Image, visibilityRequired, enableRotation, ignoreInvalidValues);
			// Rewinds so the consumer reads the encoded image from its first byte.
			stream.Seek(0, SeekOrigin.Begin);
			return new ImageInfo(stream, mimeType);
		}

		private static ImageFormats GetImageFormat(string mimeType)
		{
			// Matching ignores case through ToLower, so image/PNG and image/png both give Png; a
			// null mimeType throws here.
			switch (mimeType.ToLower())
			{
				case "image/png":
					return ImageFormats.Png;
				case "image/bmp":
					return ImageFormats.Bmp;
				case "image/gif":
					return ImageFormats.Gif;
				case "image/jpeg":
					return ImageFormats.Jpeg;
				case "image/tiff":
					return ImageFormats.Tiff;
				default:
					return ImageFormats.Png;
			}
		}
	}
}

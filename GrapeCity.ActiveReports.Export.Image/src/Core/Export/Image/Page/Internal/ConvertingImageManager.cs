/*
 * Loads images for page rendering: an optional converter service may first swap in a replacement
 * image, then the supplied loader delegate decodes the image's stream.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;

namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Internal
{
	internal sealed class ConvertingImageManager : ImageManager
	{
		private readonly Func<Stream, IImage> _loadImage;
		private readonly IImageConverterService _converterService;

		public ConvertingImageManager(Func<Stream, IImage> loadImage, IImageConverterService converterService = null)
			: base(converterService)
		{
			_loadImage = loadImage;
			_converterService = converterService;
		}

		protected override IImage LoadGcImage(ImageInfo image, string cacheId)
		{
			// With no converter service, or when Convert returns null, the original image's stream
			// is decoded unchanged; cacheId is not used here.
			var converted = _converterService?.Convert(image);
			if (converted!=null)
				image = converted;
			return _loadImage(image.Stream);
		}
	}
}

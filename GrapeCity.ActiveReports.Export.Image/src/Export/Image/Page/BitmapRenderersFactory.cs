using GrapeCity.ActiveReports.Core.Export.Image.Page.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Export.Image.Page
{
	/// <summary>
	/// Keeps renderers factory for bitmap export.
	/// </summary>
	public sealed class BitmapRenderersFactory: IRenderersFactory
	{
		private readonly IRenderersFactory _baseFactory;
		private readonly IImageRenderer _imageRenderer;

		/// <summary>
		/// Initializes a new instance of the <see cref="BitmapRenderersFactory"/> class.
		/// </summary>
		/// <param name="fonts">Factory for fonts.</param>
		/// <param name="graphicsFactory">Factory for basic renderers.</param>
		/// <param name="converterService">Service for converting broken images.</param>
		public BitmapRenderersFactory(IFontsFactory fonts = null, IRenderersFactory graphicsFactory = null, IImageConverterService converterService = null)
		{
			// A null factory or font source falls back to the shared instances, so the default
			// constructor renders with the built-in renderers.
			_baseFactory = graphicsFactory ?? RenderersFactory.Instance;
			fonts ??= FontsFactory.Instance;
			_imageRenderer = new PageImageRenderer(fonts, _baseFactory, converterService);
		}

		/// <summary>Gets renderer for specific type.</summary>
		/// <param name="reportItem">Report item.</param>
		/// <typeparam name="TRenderer">Renderer type.</typeparam>
		/// <returns>Renderer.</returns>
		public TRenderer GetRenderer<TRenderer>(IReportItem reportItem) where TRenderer : class, IRenderer
		{
			// The image renderer is substituted only when the base factory can draw the item with
			// graphics; otherwise the request falls through to the base factory unchanged.
			if (typeof(TRenderer) == typeof(IImageRenderer) && _baseFactory.GetRenderer<IGraphicsRenderer>(reportItem) != null)
				return (TRenderer) _imageRenderer;
			return _baseFactory.GetRenderer<TRenderer>(reportItem);
		}
	}
}

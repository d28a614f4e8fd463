/*
 * Tests the page-report image export and the single-area image renderer. Each ImageRendering test
 * builds a report, renders it through the Render helper, which gathers one MemoryStream per page
 * keyed by page number, then decodes each page and checks its format, its pixel size and chosen
 * pixel colours. The sizes follow from a Letter page of 8.5 by 11 inches and a one-inch red square
 * in the top-left corner, scaled by the DPI in use. The last two tests call a
 * BitmapRenderersFactory renderer directly on one LayoutArea.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.ActiveReports.Export.Image.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Image;
using Xunit;

namespace Telrino.Tests.ActiveReports
{
    public class ImageRenderingTests
    {
        /// <summary>A Letter page in twips (1440 per inch).</summary>
        private static readonly SizeF Letter = new SizeF(12240, 15840);

        /// <summary>
        /// Ignores the image it is given and returns Result, so a null Result lets a test check
        /// that the original picture is used.
        /// </summary>
        private sealed class Converter : IImageConverterService
        {
            public ImageInfo Result;

            public ImageInfo Convert(ImageInfo image) => Result;
        }

        /// <summary>
        /// An item type with no members, used to check that the factory gives no renderer for an
        /// item it does not know.
        /// </summary>
        private sealed class UnknownItem : IReportItem
        {
        }

        /// <summary>A two-page report with a red inch square in each page's corner.</summary>
        private static PageReport RedCornerReport(bool fixedPage = true)
        {
            var report = new PageReport(2, Letter, fixedPage);
            report.Items.Add(new LayoutArea(new TextBox { BackColor = Color.Red }, new RectangleF(0, 0, 1440, 1440)));
            return report;
        }

        private static Dictionary<int, MemoryStream> Render(IReport report, ImageRenderingSettings settings, IImageConverterService converter = null)
        {
            var pages = new Dictionary<int, MemoryStream>();
            // The assignment expression gives back the new stream, so every stream the renderer
            // asks for is both stored under its page number and handed to the renderer.
            new ImageRendering(converterService: converter).Render(report, page => pages[page] = new MemoryStream(), settings);
            return pages;
        }

        /// <summary>
        /// ToArray copies all the bytes whatever the stream's position, so decoding does not depend
        /// on where the renderer left the position.
        /// </summary>
        private static Bitmap Decode(Stream stream) => new Bitmap(new MemoryStream(((MemoryStream)stream).ToArray()));

        private static MemoryStream Png(Color color)
        {
            var stream = new MemoryStream();
            using (var bitmap = new Bitmap(2, 2))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(color);
                bitmap.Save(stream, ImageFormat.Png);
            }
            // Rewound so the reader starts at the PNG header rather than at the end of the data
            // just written.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// The bounds are loose so that lossy JPEG output, whose red is not exact, still passes;
        /// the pixel text becomes the failure message.
        /// </summary>
        private static void AssertRed(Color pixel) => Assert.True(pixel.R > 150 && pixel.G < 60 && pixel.B < 60, pixel.ToString());

        [Theory]
        [InlineData(ImageFormats.Png, "Png")]
        [InlineData(ImageFormats.Jpeg, "Jpeg")]
        [InlineData(ImageFormats.Tiff, "Tiff")]
        public void Render_WritesEveryPageScaledByTheChosenDpi(ImageFormats format, string rawFormat)
        {
            var settings = new ImageRenderingSettings { OutputFormat = format, DpiX = 192, DpiY = 144 };

            var pages = Render(RedCornerReport(), settings);

            Assert.Equal(new[] { 1, 2 }, pages.Keys);
            foreach (var page in pages.Values)
            {
                using (var bitmap = Decode(page))
                {
                    Assert.Equal(rawFormat, new ImageFormatConverter().ConvertToString(bitmap.RawFormat));
                    // 8.5 in × 192 dpi = 1632 wide and 11 in × 144 dpi = 1584 high; the square
                    // then covers 192 × 144 pixels, so (150, 100) lies inside it.
                    Assert.Equal(new Size(1632, 1584), bitmap.Size);
                    AssertRed(bitmap.GetPixel(150, 100));
                }
            }
        }

        /// <summary>
        /// Each row has one bad value: a DpiX of 0 with a normal quality, or a normal DpiX with a
        /// JPEG quality of 101.
        /// </summary>
        [Theory]
        [InlineData(0, 90)]
        [InlineData(96, 101)]
        public void Render_InvalidSettings_ThrowBeforeTheStreamProviderIsCalled(short dpiX, int jpegQuality)
        {
            var settings = new ImageRenderingSettings { DpiX = dpiX, JpegQuality = jpegQuality };
            bool called = false;

            Assert.Throws<ArgumentException>(() => new ImageRendering().Render(RedCornerReport(), page =>
            {
                called = true;
                return new MemoryStream();
            }, settings));
            Assert.False(called);
        }

        [Fact]
        public void Render_NullSettings_GivesTransparentPngPagesAt96Dpi()
        {
            var pages = Render(RedCornerReport(), null);

            Assert.Equal(2, pages.Count);
            using (var bitmap = Decode(pages[1]))
            {
                Assert.Equal(ImageFormat.Png.Guid, bitmap.RawFormat.Guid);
                // At 96 dpi: 8.5 × 96 = 816 and 11 × 96 = 1056; (50, 50) falls inside the 96-pixel
                // square and (500, 500) outside it, where nothing is drawn.
                Assert.Equal(new Size(816, 1056), bitmap.Size);
                AssertRed(bitmap.GetPixel(50, 50));
                Assert.Equal(0, bitmap.GetPixel(500, 500).A);
            }
        }

        [Fact]
        public void Render_UnpaginatedSettings_StackPagesUnlessTheReportIsFixedPage()
        {
            var settings = new ImageRenderingSettings { PageSettings = new PageControllerSettings { IsPaginated = false } };

            var fixedPages = Render(RedCornerReport(), settings);
            var flowPages = Render(RedCornerReport(fixedPage: false), settings);

            Assert.Equal(2, fixedPages.Count);
            Assert.Single(flowPages);
            using (var bitmap = Decode(flowPages[1]))
            {
                // Two 1056-pixel pages stacked give 2112; the second page's square starts at y =
                // 1056, so 1056 + 50 is inside it.
                Assert.Equal(new Size(816, 2112), bitmap.Size);
                AssertRed(bitmap.GetPixel(50, 1056 + 50));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Render_Pictures_LoadTheConverterResultOrElseTheOriginal(bool converted)
        {
            var report = new PageReport(1, Letter);
            report.Items.Add(new LayoutArea(new Picture("logo", new ImageInfo(Png(Color.Blue), "image/png")), new RectangleF(0, 0, 1440, 1440)));
            var converter = new Converter { Result = converted ? new ImageInfo(Png(Color.Lime), "image/png") : null };

            var pages = Render(report, null, converter);

            // At 96 dpi the one-inch picture covers pixels 0 to 95, so (48, 48) is in its middle.
            using (var bitmap = Decode(pages[1]))
                Assert.Equal(converted ? Color.Lime.ToArgb() : Color.Blue.ToArgb(), bitmap.GetPixel(48, 48).ToArgb());
        }

        [Theory]
        [InlineData("image/JPEG", "image/JPEG", "Jpeg")]
        [InlineData("image/x-unknown", "image/png", "Png")]
        public void ImageRenderer_RendersAnAreaInTheMimeTypesFormat(string mimeType, string resultType, string rawFormat)
        {
            var factory = new BitmapRenderersFactory();
            var textBox = new TextBox { Text = "x", BackColor = Color.Red };

            // The area is 1440 × 720 twips, one inch by half an inch, so at 96 dpi it gives 96 ×
            // 48; its 720-twip offset does not change the image size.
            var image = factory.GetRenderer<IImageRenderer>(textBox).Render(new LayoutArea(textBox, new RectangleF(720, 720, 1440, 720)), mimeType, new SizeF(96, 96));

            // A known type is expected back in the case it was given, and an unknown type is
            // expected to fall back to PNG.
            Assert.Equal(resultType, image.MimeType);
            using (var bitmap = new Bitmap(image.Stream))
            {
                Assert.Equal(rawFormat, new ImageFormatConverter().ConvertToString(bitmap.RawFormat));
                Assert.Equal(new Size(96, 48), bitmap.Size);
                AssertRed(bitmap.GetPixel(80, 40));
            }
            Assert.Null(factory.GetRenderer<IImageRenderer>(new UnknownItem()));
        }

        [Fact]
        public void ImageRenderer_RendersAnAreaAtTheRequestedDpi()
        {
            var textBox = new TextBox { BackColor = Color.Red };

            var image = new BitmapRenderersFactory().GetRenderer<IImageRenderer>(textBox).Render(new LayoutArea(textBox, new RectangleF(0, 0, 1440, 720)), "image/png", new SizeF(192, 144));

            using (var bitmap = new Bitmap(image.Stream))
                Assert.Equal(new Size(192, 72), bitmap.Size);
        }
    }
}

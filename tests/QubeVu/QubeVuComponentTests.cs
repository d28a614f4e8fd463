/*
 * Checks the station component against a stub station started per test: its measurement is
 * converted to display strings in centimetres and KG or LB, and its capture is returned as a JPEG
 * data URI. The stub's state is passed as key=value lines, and each test reads through its own
 * stub. The class is in the "QubeVu" collection, so it never runs beside the monitor or scale
 * tests that share the station's static settings and poll.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using QubeVuWebService;
using Telrino.Client.QubeVu;
using Xunit;

namespace Telrino.Tests.QubeVu
{
    [Collection("QubeVu")]
    public class QubeVuComponentTests
    {
        /// <summary>
        /// Starts a station stand-in in the given state and returns its address.
        /// </summary>
        internal static string Station(params string[] state)
        {
            // Each call starts its own stub on a free port, so tests do not share station state.
            return "127.0.0.1:" + StubHost.Start(Stubs.QubeVuStation.Program.Main, state);
        }

        [Fact]
        public void GetWeightAndDimensionsReadsTheStation()
        {
            string address = Station("status=IMAGING", "length=250", "width=120", "height=45", "dimUnit=mm",
                "weight=1234", "scaleFactor=-2", "weightUnit=kg");

            QubeVuMeasurement measurement = QubeVuComponent.GetWeightAndDimensions(address);

            // 250 mm becomes 25.0 cm, and the scale factor is not applied to the dimensions.
            Assert.Equal(new[] { "25.0", "12.0", "4.5", "cm" },
                new[] { measurement.Length, measurement.Width, measurement.Height, measurement.DimensionUoM });
            // The weight 1234 with scale factor −2 becomes 12.34 kg: major 12, minor 0.34, and the
            // unit is upper-cased.
            Assert.Equal(new[] { "12.34", "12", "0.34", "KG" },
                new[] { measurement.Weight, measurement.WeightMajor, measurement.WeightMinor, measurement.WeightUoM });
        }

        [Fact]
        public void GetImageReturnsTheCaptureAsJpegDataUri()
        {
            string address = Station("status=REMOVE", "captureId=7");

            string uri = QubeVuComponent.GetImage(address);

            Assert.StartsWith("data:image/jpeg;base64,", uri);
            // 23 is the length of the "data:image/jpeg;base64," prefix.
            using (Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String(uri.Substring(23)))))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                Assert.Equal(new Size(8, 6), image.Size);
            }
        }

        [Theory]
        [InlineData("dimUnit=m", "length=0.4", "weightUnit=g", "weight=15000", "40.0", "cm", "1.5", "1", "500", "KG")]
        [InlineData("dimUnit=in", "length=10", "weightUnit=LB", "weight=25", "10", "in", "2.5", "2", "0.5", "LB")]
        [InlineData("dimUnit=cm", "length=30", "weightUnit=st", "weight=25", "30", "cm", "0", "0", "0", "")]
        public void UnitsAndScaleFactorAreConverted(string dimUnit, string length, string weightUnit, string weight,
            string expectedLength, string expectedDimUnit, string expectedWeight, string major, string minor, string weightUoM)
        {
            string address = Station("status=REMOVE", dimUnit, length, weightUnit, weight, "scaleFactor=-1");

            QubeVuMeasurement measurement = QubeVuComponent.GetWeightAndDimensions(address);

            Assert.Equal(new[] { expectedLength, expectedDimUnit, expectedWeight, major, minor, weightUoM },
                new[] { measurement.Length, measurement.DimensionUoM, measurement.Weight, measurement.WeightMajor, measurement.WeightMinor, measurement.WeightUoM });
        }

        [Theory]
        [InlineData("weight=5", "0.05", "0", "0.05")]
        [InlineData("weight=0", "0", "0", "0")]
        public void WeightWithFewerDigitsThanItsDecimalPlacesIsRead(string weight, string expectedWeight, string major, string minor)
        {
            QubeVuMeasurement measurement = QubeVuComponent.GetWeightAndDimensions(Station("status=REMOVE", weight, "scaleFactor=-2"));

            Assert.Equal(new[] { expectedWeight, major, minor }, new[] { measurement.Weight, measurement.WeightMajor, measurement.WeightMinor });
        }

        [Fact]
        public void ScaledWeightIsReadOnACommaDecimalCulture()
        {
            string address = Station("status=REMOVE", "weight=1234", "scaleFactor=-2");
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                QubeVuMeasurement measurement = QubeVuComponent.GetWeightAndDimensions(address);

                // The weight is formatted with the current culture, which is why the test restores
                // the caller's culture in finally.
                Assert.Equal(new[] { "12,34", "12" }, new[] { measurement.Weight, measurement.WeightMajor });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StationOutsideImagingAndRemoveGivesNoMeasurementAndNoImage()
        {
            // A station in READY state gives null and no error; an image needs REMOVE, and IMAGING
            // is refused with an exception.
            Assert.Null(QubeVuComponent.GetWeightAndDimensions(Station("status=READY")));
            QubeVuException error = Assert.Throws<QubeVuException>(() => QubeVuComponent.GetImage(Station("status=IMAGING")));
            Assert.Equal("Device not ready for image capture.", error.Message);
        }

        [Fact]
        public void ScaleServiceKeepsZeroesAndReportsTheWeight()
        {
            string address = Station("status=REMOVE");
            ScaleService scale = new ScaleService { Url = "http://" + address + "/WebServices/ScaleService" };

            scale.SetCurrentWeight("40", "0", "true", "oz");
            ScaleData data = scale.GetCurrentWeight();
            QubeVuMeasurement measurement = QubeVuComponent.GetWeightAndDimensions(address);
            scale.ZeroScale();

            Assert.Equal(new object[] { 40f, 0, "oz", true }, new object[] { data.Weight, data.ScaleFactor, data.WeightUnit, data.IsStable });
            // 40 oz is converted to 2.5 LB, split as 2 lb and 8 oz.
            Assert.Equal(new[] { "2.5", "2", "8", "LB" },
                new[] { measurement.Weight, measurement.WeightMajor, measurement.WeightMinor, measurement.WeightUoM });
            Assert.Equal(0f, scale.GetCurrentWeight().Weight);
        }
    }
}

/*
 * Holds one scale reading as strings: a weight, that weight split into whole major units and
 * leftover minor units, and three dimensions, each with a unit code. The constructor and Reset set
 * every value to "0" and both unit codes to empty.
 */
using System;

namespace Telrino.Client.Scale
{
    class Measurement
    {
        public Measurement()
        {
            Reset();
        }
        public void Reset()
        {
            Weight = "0";
            WeightMajor = "0";
            WeightMinor = "0";
            WeightUoM = string.Empty;

            Height = "0";
            Width = "0";
            Length = "0";
            DimensionUoM = string.Empty;
        }
        /// <summary>
        /// Maps the unit name to a unit code and splits the weight. For example, 2.5 lbs gives
        /// major "2" and minor 40 % 16 = "8", and 1500 gs gives major "1" and minor "500".
        /// Unrecognised units leave every field unchanged, and Weight itself is never set here.
        /// </summary>
        public void SetMajorMinor(float decimalizedWeight, string units)
        {
            switch (units)
            {
                case "lbs":
                    WeightUoM = "LB";
                    WeightMajor = Math.Floor(decimalizedWeight).ToString();
                    WeightMinor = Math.Round((decimalizedWeight * 16) % 16, 5, MidpointRounding.AwayFromZero).ToString();
                    break;
                case "kgs":
                    WeightUoM = "KG";
                    WeightMajor = Math.Floor(decimalizedWeight).ToString();
                    WeightMinor = Math.Round((decimalizedWeight * 1000) % 1000, 5, MidpointRounding.AwayFromZero).ToString();
                    break;
                case "gs":
                    WeightUoM = "G";
                    WeightMajor = Math.Floor(decimalizedWeight / 1000).ToString();
                    WeightMinor = Math.Round((decimalizedWeight) % 1000, 5, MidpointRounding.AwayFromZero).ToString();
                    break;
            }
        }
        public string Weight { get; set; }
        public string WeightMajor { get; set; }
        public string WeightMinor { get; set; }
        public string WeightUoM { get; set; }

        public string Height { get; set; }
        public string Width { get; set; }
        public string Length { get; set; }
        public string DimensionUoM { get; set; }
    }
}

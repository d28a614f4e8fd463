namespace Telrino.Client.Printer
{
    /// <summary>
    /// Placement of an image on the stock: scale in percent plus left and top offsets.
    /// </summary>
    internal class ImageSettings
    {
        public ImageSettings()
        {
            // 100 means print at the image's own size; the offsets start at zero.
            ResizePercentage = 100;
        }
        /// <summary>
        /// Returns a new instance on every call, so changing one copy never changes another.
        /// </summary>
        public static ImageSettings Default
        {
            get { return new ImageSettings(); }
        }
        /// The percentage that an image should be resized to when printed.
        public int ResizePercentage { get; set; }
        /// The number of pixels from the left margin of the stock to be printed at.
        public int LeftMargin { get; set; }
        /// The number of pixels from the top margin of the stock to be printed at.
        public int TopMargin { get; set; }
  }
}

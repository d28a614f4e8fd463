/*
 * Polls a measuring device over its web service, reports status changes to listeners, and fetches
 * its latest image or measurement on demand. StartPoll launches a background loop that asks the
 * device for its status every 200 ms. The loop raises StatusChanged only when the status string
 * differs from the last one seen, and adds the first decoded barcode when a new capture reaches
 * REMOVE. GetImage and GetWeightAndDimensions each make one status request and convert its
 * captured data. All requests go through one shared static service client, guarded by a lock
 * because each call rewrites its Url and Timeout.
 */
using System;
using System.Threading.Tasks;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Net;
using System.IO;
using QubeVuWebService;

namespace Telrino.Client.QubeVu
{
    public  class QubeVuException : Exception
    {
        public QubeVuException(string message) : base(message)
        {

        }
    }

    public sealed class QubeVuComponent
    {
        /// <summary>
        /// One client serves all callers; GetStatus points it at the target address before each
        /// request.
        /// </summary>
        private static readonly QubeVuService QubeVuService = new QubeVuService();
        private static object SyncLock = new object();
        private static bool Polling = false;
        /// <summary>
        /// Numbers each started loop; a loop keeps running only while its own number is the latest.
        /// </summary>
        private static int PollCount = 0;
        /// <summary>
        /// Holds the last capture whose barcode was reported, so a capture that leaves and returns
        /// to REMOVE with the same id gets a plain event and no second barcode.
        /// </summary>
        private static string CaptureID = string.Empty;
        private static string Status = string.Empty;
        
        public delegate void StatusChangedEvent(MonitorStatus status);
        public static event StatusChangedEvent StatusChanged;

        private QubeVuComponent()
        {
            
        }

        /// <summary>
        /// Starts at most one background monitor loop; a loop left from before the last EndPoll
        /// ends at its next test. A repeat call clears the last seen status, so the next poll
        /// counts as a change and listeners get the current status again.
        /// </summary>
        public static void StartPoll()
        {
            lock (SyncLock)
            {
                if (!Polling)
                {
                    Polling = true;
                    var poll = ++PollCount;
                    Task.Factory.StartNew(() => MonitorQubeVu(poll));
                }
                else
                {
                    Status = string.Empty;
                }
            }
        }

        public static void EndPoll()
        {
            Polling = false;
        }

        private static void MonitorQubeVu(int poll)
        {
            while (Polling && poll == PollCount)
            {
                try
                {
                    // With the device disabled, EndPoll clears Polling and continue goes straight
                    // to the loop test, so NOT CONFIGURED is raised once and the loop exits
                    // without sleeping.
                    if (!Config.DeviceEnabled)
                    {
                        EndPoll();
                        Status = "NOT CONFIGURED";
                        RaiseChangedEvent();
                        continue;
                    }
                    else
                    {
                        var qvStatus = GetStatus();

                        // Only a change of status string raises an event; after IMAGING has been
                        // reported, further IMAGING reads raise nothing until a different status
                        // arrives.
                        if (qvStatus.Status != Status)
                        {
                            Status = qvStatus.Status;

                            // A REMOVE with a new capture id reports the first barcode of the
                            // first high-resolution image, and the continue skips both the plain
                            // event and the sleep. Without images or barcodes it falls through to
                            // a plain event.
                            if (qvStatus.Status == "REMOVE" && qvStatus.CaptureId != CaptureID)
                            {
                                CaptureID = qvStatus.CaptureId;
                                if (qvStatus.CapturedData.HighResImages != null && qvStatus.CapturedData.HighResImages.Length > 0)
                                {
                                    var barcodes = qvStatus.CapturedData.HighResImages[0].Barcodes;
                                    if (barcodes != null && barcodes.Length > 0)
                                    {
                                        RaiseChangedEvent(barcodes[0].DecodedData);
                                        continue;
                                    }
                                }
                            }

                            RaiseChangedEvent();
                        }
                    }
                }
                catch
                {
                    // Any failure of the request or of reading its data reports ERROR on every
                    // pass, every 200 ms. Because Status is then ERROR, the next good reading
                    // counts as a change.
                    Status = "ERROR";
                    RaiseChangedEvent();
                }

                System.Threading.Thread.Sleep(200);
            }

            // Only the latest loop clears Status; an older loop that ends after a restart leaves
            // it for the newer one.
            if (poll == PollCount)
            {
                Status = string.Empty;
            }
        }

        public static string GetImage(string ipAddress)
        {
            var qvStatus = GetStatus(ipAddress);
            // Requires a REMOVE status with at least one image; otherwise, including when
            // GetStatus returns null, it throws QubeVuException.
            if (qvStatus != null && qvStatus.Status == "REMOVE" && qvStatus.CapturedData.HighResImages != null && qvStatus.CapturedData.HighResImages.Length > 0)
            {
                // The image Url from the status is appended to the host, which is the given
                // address or, if that is empty, the configured one.
                var uri = new Uri($"http://{(!String.IsNullOrEmpty(ipAddress) ? ipAddress : Config.DeviceAddress)}" + qvStatus.CapturedData.HighResImages[0].Url);
                var webRequest = (HttpWebRequest)WebRequest.Create(uri);
                webRequest.KeepAlive = false;
                webRequest.Timeout = 30000; //30 seconds
                webRequest.Method = "GET";

                using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                using (var responseStream = webResponse.GetResponseStream())
                {
                    using (Image image = Image.FromStream(responseStream))
                    using (MemoryStream m = new MemoryStream())
                    {
                        // Whatever format the device served, the image is decoded, re-encoded as
                        // JPEG and returned as a data URI.
                        image.Save(m, System.Drawing.Imaging.ImageFormat.Jpeg);
                        return "data:image/jpeg;base64," + Convert.ToBase64String(m.ToArray());
                    }
                }
            }

            throw new QubeVuException("Device not ready for image capture.");
        }

        public static QubeVuMeasurement GetWeightAndDimensions(string ipAddress)
        {
            var qvStatus = GetStatus(ipAddress);

            // Returns null unless the status is IMAGING or REMOVE, including when no status could
            // be requested.
            if (qvStatus != null && (qvStatus.Status == "IMAGING" || qvStatus.Status == "REMOVE"))
            {
                var results = new QubeVuMeasurement();
                decimal multiplier = 1;
                // Dimensions are converted to centimetres, e.g. 250 mm times 0.1 gives 25.0 cm;
                // any other unit keeps multiplier 1 and its own unit string.
                results.DimensionUoM = qvStatus.CapturedData.Dimensions.DimUnit;
                //Units are "cm”, "m” or ”mm”
                switch (results.DimensionUoM)
                {
                    case "mm":
                        results.DimensionUoM = "cm";
                        multiplier = 0.1m;
                        break;
                    case "m":
                        results.DimensionUoM = "cm";
                        multiplier = 100;
                        break;
                    case "cm":
                        multiplier = 1;
                        break;
                }
                // The decimal results are formatted with the current culture.
                results.Height = ((decimal)qvStatus.CapturedData.Dimensions.Height * multiplier).ToString();
                results.Width = ((decimal)qvStatus.CapturedData.Dimensions.Width * multiplier).ToString();
                results.Length = ((decimal)qvStatus.CapturedData.Dimensions.Length * multiplier).ToString();

                if (qvStatus.CapturedData.ScaleData != null)
                {
                    var scaleData = qvStatus.CapturedData.ScaleData;
                    int weightMultiplier = 1;
                    string weightStr;
                    // Ounces are reported in pounds and grams in kilograms, with the divisor held
                    // in weightMultiplier. Any other unit returns at once, with the weight fields
                    // left at 0 and an empty weight unit.
                    switch (scaleData.WeightUnit.ToLower())
                    {
                        case "lb":
                            results.WeightUoM = "LB";
                            break;
                        case "oz":
                            results.WeightUoM = "LB";
                            weightMultiplier = 16;
                            break;
                        case "g":
                            weightMultiplier = 1000;
                            results.WeightUoM = "KG";
                            break;
                        case "kg":
                            results.WeightUoM = "KG";
                            break;
                        default:
                            return results;
                    }
                    float weight;
                    if (scaleData.ScaleFactor == 0)
                    {
                        weight = scaleData.Weight;
                    }
                    else
                    {
                        // Padding to 1 - ScaleFactor characters leaves at least one digit before
                        // the decimal point.
                        weightStr = scaleData.Weight.ToString(CultureInfo.InvariantCulture).PadLeft(1 - scaleData.ScaleFactor, '0');
                        // A non-zero ScaleFactor is a negative count of decimal places, e.g.
                        // weight 1234 with factor -2 splits into "12" and "34", giving 12.34, and
                        // weight 5, padded to "005", gives 0.05.
                        var major = weightStr.Substring(0, weightStr.Length + scaleData.ScaleFactor);
                        var minor = weightStr.Substring(weightStr.Length + scaleData.ScaleFactor);
                        weight = float.Parse($"{major}.{minor}", CultureInfo.InvariantCulture);
                    }

                    // A weight of zero or below leaves Weight, WeightMajor and WeightMinor at 0,
                    // while WeightUoM is still set.
                    if (weight > 0)
                    {
                        // WeightMajor is whole pounds or kilograms and WeightMinor the remainder
                        // in the scale's unit. For example, 20 oz gives 1, 4 and 1.25, and 1500 g
                        // gives 1, 500 and 1.5. For lb or kg the divisor is 1, so 12.34 gives
                        // major 12 and minor about 0.34.
                        results.WeightMajor = Math.Floor((weight / weightMultiplier)).ToString();
                        results.WeightMinor = Math.Round((weight % weightMultiplier), 5, MidpointRounding.AwayFromZero).ToString();
                        results.Weight = (weight / weightMultiplier).ToString();
                    }
                }
                return results;
            }

            return null;
        }

        private static QVStatus GetStatus(string ipAddress = null)
        {
            lock (SyncLock)
            {
                // An explicit address is used as given, without checking the enabled flag. Without
                // one, a missing address or a disabled device returns null instead of making a
                // request.
                if (string.IsNullOrEmpty(ipAddress))
                {
                    ipAddress = Config.DeviceAddress;
                    if (string.IsNullOrEmpty(ipAddress) || !Config.DeviceEnabled)
                    {
                        return null;
                    }
                }

                // These are set under the lock because the monitor loop and the on-demand calls
                // share this client; requests time out after one second.
                QubeVuService.Url = $"http://{ipAddress}/WebServices/QubeVuService";
                QubeVuService.Timeout = 1000; //1 seconds

                return QubeVuService.Status();
            }
        }

        private static void RaiseChangedEvent(string barCode = "")
        {
            // Each event carries the current shared Status, with an empty barcode unless one is
            // passed.
            if (StatusChanged != null)
                StatusChanged(new MonitorStatus()
                {
                    Status = Status,
                    BarCode = barCode
                });
        }
    }

    public class MonitorStatus
    {
        public MonitorStatus()
        {

        }
        public string Status { get; set; }
        public string BarCode { get; set; }
    }

    public class QubeVuMeasurement
    {
        /// <summary>
        /// Only this assembly creates measurements; properties start at 0 or empty, so missing data
        /// reads as zero.
        /// </summary>
        internal QubeVuMeasurement()
        {

        }
        public string Weight { get; internal set; } = "0";
        public string WeightMajor { get; internal set; } = "0";
        public string WeightMinor { get; internal set; } = "0";
        public string WeightUoM { get; internal set; } = string.Empty;
        public string Height { get; internal set; } = "0";
        public string Width{ get; internal set; } = "0";
        public string Length{ get; internal set; } = "0";
        public string DimensionUoM { get; internal set; } = string.Empty;
    }
}

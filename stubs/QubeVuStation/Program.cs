// STAND-IN: the dimensioning station, a device on the network with cameras and a scale. This
// plain stand-in answers the station's Status call and its scale service from a state that is
// set on its command line or in a small file, serves the capture's image and keeps the weight
// the scale service is given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Web;

namespace Stubs.QubeVuStation
{
    /// <summary>
    /// Usage: QubeVuStation.exe PORT [key=value ...]. Keys: status, captureId, length, width,
    /// height, dimUnit, barcode, weight, scaleFactor, weightUnit, isStable, and file=PATH: a file
    /// of key=value lines that is reread on every request and applied whenever its text changes.
    /// Listens on 127.0.0.1:PORT until the process ends.
    /// </summary>
    public static class Program
    {
        private const string Namespace = "http://postea.com/WebServices/QubeVu";

        public static void Main(string[] args)
        {
            Dictionary<string, string> state = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "status", "READY" }, { "captureId", "1" }, { "length", "0" }, { "width", "0" },
                { "height", "0" }, { "dimUnit", "cm" }, { "barcode", "" }, { "weight", "0" },
                { "scaleFactor", "0" }, { "weightUnit", "kg" }, { "isStable", "true" }
            };
            for (int i = 1; i < args.Length; i++)
            {
                Apply(state, args[i]);
            }
            string fileText = null;

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", int.Parse(args[0])));
            listener.Start();
            Console.WriteLine("Dimensioning station stand-in on port {0}", args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerResponse response = context.Response;
                try
                {
                    if (state.ContainsKey("file") && File.Exists(state["file"]))
                    {
                        string text = File.ReadAllText(state["file"]);
                        if (text != fileText)
                        {
                            fileText = text;
                            Apply(state, text.Split('\n'));
                        }
                    }
                    string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                    byte[] body = null;
                    response.ContentType = "text/xml; charset=utf-8";
                    switch (path.ToLowerInvariant())
                    {
                        case "/webservices/qubevuservice/status":
                            body = Xml("QVStatus", Element("Status", state["status"]) + Element("CaptureId", state["captureId"])
                                + "<CapturedData><HighResImages><QVImage>" + Element("Url", "/Images/" + state["captureId"] + ".png")
                                + (state["barcode"] == "" ? "" : "<Barcodes><QVBarcode>" + Element("DecodedData", state["barcode"]) + "</QVBarcode></Barcodes>")
                                + "</QVImage></HighResImages><Dimensions>" + Element("Length", state["length"]) + Element("Width", state["width"])
                                + Element("Height", state["height"]) + Element("DimUnit", state["dimUnit"]) + "</Dimensions>"
                                + "<ScaleData>" + ScaleData(state) + "</ScaleData></CapturedData>");
                            break;
                        case "/webservices/scaleservice/setcurrentweight":
                            string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                            foreach (string pair in form.Split('&'))
                            {
                                Apply(state, HttpUtility.UrlDecode(pair));
                            }
                            body = Xml("QVServiceResponse", "");
                            break;
                        case "/webservices/scaleservice/getcurrentweight":
                            body = Xml("ScaleData", ScaleData(state));
                            break;
                        case "/webservices/scaleservice/zeroscale":
                            state["weight"] = "0";
                            body = Xml("QVServiceResponse", "");
                            break;
                        default:
                            if (path.Equals("/Images/" + state["captureId"] + ".png", StringComparison.OrdinalIgnoreCase))
                            {
                                response.ContentType = "image/png";
                                body = Image();
                            }
                            break;
                    }
                    if (body == null)
                    {
                        response.StatusCode = 404;
                    }
                    else
                    {
                        response.OutputStream.Write(body, 0, body.Length);
                    }
                }
                catch (Exception e)
                {
                    response.StatusCode = 500;
                    Console.WriteLine(e);
                }
                response.Close();
            }
        }

        /// <summary>
        /// Sets the state from key=value lines; lines without '=' are skipped.
        /// </summary>
        private static void Apply(Dictionary<string, string> state, params string[] lines)
        {
            foreach (string line in lines)
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    state[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
        }

        private static string ScaleData(Dictionary<string, string> state)
        {
            return Element("Weight", state["weight"]) + Element("ScaleFactor", state["scaleFactor"])
                + Element("WeightUnit", state["weightUnit"]) + Element("IsStable", state["isStable"].ToLowerInvariant());
        }

        private static string Element(string name, string value)
        {
            return "<" + name + ">" + SecurityElement.Escape(value) + "</" + name + ">";
        }

        private static byte[] Xml(string root, string content)
        {
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><" + root + " xmlns=\"" + Namespace + "\">" + content + "</" + root + ">");
        }

        /// <summary>
        /// The capture's image: a small PNG of one colour.
        /// </summary>
        private static byte[] Image()
        {
            using (Bitmap bitmap = new Bitmap(8, 6))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.SteelBlue);
                }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}

using System.IO;
using Newtonsoft.Json;

namespace Telrino.Client.Base
{
    /// <summary>
    /// JSON for the settings pages, with property names as written.
    /// </summary>
    public static class Json
    {
        public static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T FromJson<T>(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }
    }
}

/*
 * A thin layer over Newtonsoft.Json's JsonConvert that deserializes by generic type or runtime
 * Type and serializes to a string or into a MemoryStream.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace HubCapp.API
{
    internal class JsonSerializer
    {
        public static T Deserialize<T>(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }
        public static string Serialize<T>(T t)
        {
            return JsonConvert.SerializeObject(t);
        }
        public static object Deserialize(Type type, string jsonString)
        {
            return JsonConvert.DeserializeObject(jsonString, type);
        }
        /// <summary>
        /// A null object writes nothing. Disposing the writer also closes the stream, so the caller
        /// can only get the bytes afterwards, for example with ToArray.
        /// </summary>
        public static void Serialize(object obj, MemoryStream stream)
        {
            if (obj != null)
            {
                var jsonData = JsonConvert.SerializeObject(obj);
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(jsonData);
                }
            }
        }
    }
}

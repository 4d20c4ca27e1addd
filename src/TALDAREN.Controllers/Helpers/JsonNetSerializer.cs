/*
 * Adapts a Json.NET serializer to RestSharp's serializer and deserializer interfaces, so REST
 * requests are written and responses read with Json.NET. The shared Instance is built on first use
 * and leaves out null properties when writing. Instances made through the constructor use whatever
 * settings the passed serializer carries.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.IO;

namespace TALDAREN.Controllers.Helpers
{
    public class JsonNetSerializer : RestSharp.Serializers.ISerializer, RestSharp.Deserializers.IDeserializer
    {
        private readonly Newtonsoft.Json.JsonSerializer serializer;

        private static JsonNetSerializer InitJsonNet()
        {
            return new JsonNetSerializer(new Newtonsoft.Json.JsonSerializer { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
        }
        private static readonly Lazy<JsonNetSerializer> lazy = new Lazy<JsonNetSerializer>(InitJsonNet);

        public static JsonNetSerializer Instance { get => lazy.Value; }

        public JsonNetSerializer(Newtonsoft.Json.JsonSerializer serializer)
        {
            this.serializer = serializer;
        }

        public string ContentType
        {
            get { return "application/json"; }
            // The setter ignores its value, so RestSharp cannot change the content type away from
            // application/json.
            set { }
        }

        public string DateFormat { get; set; }

        public string Namespace { get; set; }

        public string RootElement { get; set; }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    serializer.Serialize(jsonTextWriter, obj);

                    return stringWriter.ToString();
                }
            }
        }
        /// <summary>
        /// Only response.Content is read; a null body makes the StringReader constructor throw
        /// ArgumentNullException instead of returning default(T).
        /// </summary>
        public T Deserialize<T>(IRestResponse response)
        {
            var content = response.Content;

            using (var stringReader = new StringReader(content))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }
    }
}

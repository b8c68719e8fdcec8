// Stands in for Prime31's Json (the plugins' JSON encoder and decoder); System.Text.Json does the
// work. Objects decode to Dictionary<string,object>, arrays to List<object>.
using System.Text.Json;

namespace Prime31
{
    public static class Json
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
        };

        /// <summary>The decoded value, or null when the text is not JSON.</summary>
        public static object decode(string json)
        {
            return JsonValues.Read(json, false);
        }

        /// <summary>The object's public fields and properties as JSON; dictionaries and lists as
        /// JSON objects and arrays.</summary>
        public static string encode(object obj)
        {
            return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType(), options);
        }

        /// <summary>Fills a new T's public fields by name from a decoded value (or from JSON
        /// text).</summary>
        public static T decodeObject<T>(object jsonObject)
        {
            string json = jsonObject as string ?? encode(jsonObject);
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}

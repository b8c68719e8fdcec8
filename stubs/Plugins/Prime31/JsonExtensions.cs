// Stands in for Prime31's JsonExtensions: decoding helpers on strings, over the Json stand-in.
using System.Collections.Generic;

namespace Prime31
{
    public static class JsonExtensions
    {
        /// <summary>The decoded JSON array, or null when the text is not a JSON array.</summary>
        public static List<object> listFromJson(this string json)
        {
            return Json.decode(json) as List<object>;
        }

        /// <summary>The decoded JSON object, or null when the text is not a JSON object.</summary>
        public static Dictionary<string, object> dictionaryFromJson(this string json)
        {
            return Json.decode(json) as Dictionary<string, object>;
        }
    }
}

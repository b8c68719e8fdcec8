// Stands in for the GAN tracker's JsonParser (the vendored part is Networking/ApiClient.cs):
// decodes JSON text, objects to Hashtable and arrays to ArrayList.
namespace Networking
{
    public static class JsonParser
    {
        /// <summary>The decoded value, or null when the text is not JSON.</summary>
        public static object Decode(string json)
        {
            return JsonValues.Read(json, true);
        }
    }
}

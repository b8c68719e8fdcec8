// Stands in for Prime31's JsonFormatter: indents JSON text, with System.Text.Json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Prime31
{
    public static class JsonFormatter
    {
        /// <summary>The JSON text indented; text that is not JSON comes back unchanged.</summary>
        public static string prettyPrint(string input)
        {
            if (input == null) return null;
            try
            {
                JsonNode node = JsonNode.Parse(input);
                return node == null ? input : node.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
            }
            catch (JsonException)
            {
                return input;
            }
        }
    }
}

// Part of the JSON stand-ins (Prime31's Json and the GAN tracker's JsonParser): reads JSON text
// into plain values with System.Text.Json. Objects and arrays become Dictionary<string,object> and
// List<object>, or Hashtable and ArrayList for the tracker; whole numbers become long, others
// double.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

internal static class JsonValues
{
    /// <summary>The value of the JSON text, or null when the text is not JSON.</summary>
    public static object Read(string json, bool hashtables)
    {
        if (string.IsNullOrEmpty(json)) return null;
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
                return Value(document.RootElement, hashtables);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static object Value(JsonElement element, bool hashtables)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                IDictionary members = hashtables ? (IDictionary)new Hashtable() : new Dictionary<string, object>();
                foreach (JsonProperty p in element.EnumerateObject()) members[p.Name] = Value(p.Value, hashtables);
                return members;
            case JsonValueKind.Array:
                IList items = hashtables ? (IList)new ArrayList() : new List<object>();
                foreach (JsonElement e in element.EnumerateArray()) items.Add(Value(e, hashtables));
                return items;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                long whole;
                return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}

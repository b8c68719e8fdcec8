using System;
using System.Collections.Generic;

/// <summary>
/// HTTP headers of one request or reply. Names compare case-insensitively.
/// </summary>
public sealed class HeaderCollection
{
    readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public void Set(string name, string value)
    {
        values[name] = value;
    }

    /// <summary>
    /// Null when the header is absent.
    /// </summary>
    public string Get(string name)
    {
        string value;
        return values.TryGetValue(name, out value) ? value : null;
    }

    internal IEnumerable<KeyValuePair<string, string>> All()
    {
        return values;
    }
}

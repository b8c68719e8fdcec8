using System;
using System.Collections.Generic;

namespace Logging
{
    /// <summary>
    /// A parsed object of serialized text: its members by name, values as the reader made them
    /// (Node, JsonArray, string, Int64, Double, Boolean or null).
    /// </summary>
    [Serializable]
    public class Node : Dictionary<String, Object>
    {
    }
}

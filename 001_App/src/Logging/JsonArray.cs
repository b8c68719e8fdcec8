using System;
using System.Collections.Generic;

namespace Logging
{
    /// <summary>
    /// A parsed array of serialized text, its elements in reading order.
    /// </summary>
    public sealed class JsonArray : List<Object>
    {
    }
}

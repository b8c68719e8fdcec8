using System;
using System.Collections;
using System.IO;
using System.Text;
using Archive;
using Behaviors;

namespace App.Scenery
{
    /// <summary>
    /// 
    /// Initial code, get the header, serialize it as JSON to the stream.
    /// 
    /// </summary>
    public sealed class JsonSettingsWriter : IEntryWriter, IDisposable
    {
        readonly Serializer serializer;
        public JsonSettingsWriter() { serializer = new Serializer(null); }

        /// <summary>
        /// A null serialization yields an empty stream. UTF8.GetBytes adds no byte-order mark, and
        /// the stream starts at position 0.
        /// </summary>
        public Stream Serialize(IList items)
        {
            Stream _result = new MemoryStream(Encoding.UTF8.GetBytes(serializer.Serialize(items) ?? string.Empty));
            return _result;
        }

        public void Dispose() { }
    }
}

/*
 * Serializes a list of items to binary through one ProtoTypeModel that is reused across calls.
 */
using System;
using System.Collections;
using System.IO;
using Archive;

namespace App.Scenery
{
    /// <summary>
    /// 
    /// Initial code was moved to writers and extensions handlers
    /// 
    /// </summary>
    public sealed class BinarySettingsWriter : IEntryWriter, IDisposable
    {
        readonly ProtoTypeModel model;
        public BinarySettingsWriter() { model = new ProtoTypeModel(null, null); }

        public Stream Serialize(IList items)
        {
            // The stream comes back positioned at its end, so SettingsArchive.Write flushes it and
            // rewinds it to 0 before zipping.
            var memory = new MemoryStream();
            model.Serialize(memory, items);
            return memory;
        }

        public void Dispose() { }
    }
}

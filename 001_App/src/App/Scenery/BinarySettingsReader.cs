/*
 * Restores objects from binary archive entries by handing each entry's stream to a ProtoTypeModel
 * built for the target context and that entry's name.
 */
using System;
using System.Collections.Generic;
using Archive;
using Core;
using Sessions;

namespace App.Scenery
{
    /// <summary>
    /// 
    /// Initial code was moved to readers and extensions handlers
    /// 
    /// </summary>
    public sealed class BinarySettingsReader : IEntryReader, IDisposable
    {
        public MessageBase GetRootNode() { return null;}
        public void Dispose () {}
        public bool LoadSettings(ObjectContext context, IEnumerable<KeyValuePair<string, System.IO.Stream>> entries)
        {
            // The deserialized result is discarded, and true is returned even when there are no
            // entries.
            foreach (var i in entries)
                new ProtoTypeModel(context, i.Key).Deserialize(i.Value, null, typeof(IList<MessageBase>));

            return true;
        }
    }
}

/*
 * Loads JSON archive entries into a context by splitting each entry's text into sections,
 * converting each section to its model type and attaching it to the context. When the node's Depth
 * is positive, the model type comes from a registered extension. Otherwise it comes from the
 * object already in the context under the entry's name. Sections whose type cannot be found are
 * skipped.
 */
using System;
using System.Collections.Generic;
using App.Threading;
using Archive;
using Behaviors;
using Core;
using Handlers;
using Sessions;

namespace App.Scenery
{
    /// <summary>
    /// 
    /// Initial code, get the ZIP file, unpack each JSON string and deserializing them.
    /// 
    /// </summary>
    public sealed class JsonSettingsReader : IEntryReader, IDisposable
    {
        readonly Serializer serializer;
        public JsonSettingsReader() { serializer = new Serializer(null); }

        public MessageBase GetRootNode() { return null; }
        public void Dispose() {}
        public bool LoadSettings(ObjectContext context, IEnumerable<KeyValuePair<string, System.IO.Stream>> entries)
        {
            foreach (var i in entries)
            {
                // Disposing the reader also closes the entry stream that was passed in.
                using (var reader = new System.IO.StreamReader(i.Value))
                {
                    var json = reader.ReadToEnd();
                    var header = context;

                    var sections = serializer.ReadSections(json, null);

                    foreach (Section section in sections)
                    {
                        var raw = serializer.Deserialize(section.Name);

                        // This first conversion to QuantifiedNode only reads Depth, which decides
                        // where the concrete model type is looked up.
                        var node = serializer.ConvertObject(raw, typeof(QuantifiedNode), null) as QuantifiedNode;

                        if (null != node)
                        {
                            System.Type modelType;

                            if (0 < node.Depth)
                            {
                                var registered = header.Store.Section1().Find(node.Depth);

                                //Расширение не существует!!! Экстренное завершение, чтобы не разваливать дефолтную структуру header
                                if (null == registered)
                                    continue;

                                modelType = header.Store.Section1().Find(node.Depth).GetModelType();
                            }
                            else
                            {
                                // A Depth of zero or less is matched against a node in the
                                // context, using a NodeId made from the entry key.
                                var piece = header.Find(new NodeId(i.Key));

                                if (null == piece)
                                    continue;

                                modelType = piece.GetType();
                            }

                            var message = serializer.ConvertObject(raw, modelType, null) as MessageBase;

                            if (null != message)
                                message.Attach(header);
                        }
                    }
                }
            }

            // True is returned even when every section was skipped.
            return true;
        }
    }
}

/*
 * Writes each record's Index then Depth, in list order, through a BinaryWriter into a new
 * MemoryStream and returns that stream with its position left after the last write.
 */
using System;
using System.Collections;
using System.IO;
using Archive;
using Sessions;

namespace App.Scenery
{
    public sealed class BinaryExporter : ExporterBase, IDisposable
    {
        public Stream ExportRecords(IList records)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(memoryStream);
            
            foreach (object obj in records)
            {
                MessageBase message = obj as MessageBase;
                bw.Write(message.Index);
                bw.Write(message.Depth);
            }
            return memoryStream;
        }

        public void Dispose()
        {
        }
    }
}

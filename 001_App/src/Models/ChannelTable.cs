/*
 * Registry for Handlers.ValueRange entities; its overrides report ValueRange as the stored type
 * and List<ValueRange> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class ChannelTable : Handlers.EntityRegistry<Handlers.ValueRange>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.ValueRange);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.ValueRange>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 3u to the base registry.
        /// </summary>
        internal ChannelTable(Core.ReportOptions o) : 
                base(o, 3u)
        {
        }
    }
}

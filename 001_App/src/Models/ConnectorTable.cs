/*
 * Registry for Handlers.MappedEntry entities; its overrides report MappedEntry as the stored type
 * and List<MappedEntry> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class ConnectorTable : Handlers.EntityRegistry<Handlers.MappedEntry>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.MappedEntry);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.MappedEntry>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 8u to the base registry.
        /// </summary>
        internal ConnectorTable(Core.ReportOptions o) : 
                base(o, 8u)
        {
        }
    }
}

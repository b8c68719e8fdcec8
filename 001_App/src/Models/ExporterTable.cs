/*
 * Registry for Handlers.Block entities; its overrides report Block as the stored type and
 * List<Block> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class ExporterTable : Handlers.EntityRegistry<Handlers.Block>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.Block);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.Block>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 15u to the base registry.
        /// </summary>
        internal ExporterTable(Core.ReportOptions o) : 
                base(o, 15u)
        {
        }
    }
}

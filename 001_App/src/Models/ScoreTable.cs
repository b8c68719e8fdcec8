/*
 * Registry for Handlers.ChunkRef entities; its overrides report ChunkRef as the stored type and
 * List<ChunkRef> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class ScoreTable : Handlers.EntityRegistry<Handlers.ChunkRef>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.ChunkRef);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.ChunkRef>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 50u to the base registry.
        /// </summary>
        internal ScoreTable(Core.ReportOptions o) : 
                base(o, 50u)
        {
        }
    }
}

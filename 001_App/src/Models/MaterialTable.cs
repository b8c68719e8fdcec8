/*
 * Registry for Handlers.CostedNode entities; its overrides report CostedNode as the stored type
 * and List<CostedNode> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class MaterialTable : Handlers.EntityRegistry<Handlers.CostedNode>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.CostedNode);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.CostedNode>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 9u to the base registry.
        /// </summary>
        internal MaterialTable(Core.ReportOptions o) : 
                base(o, 9u)
        {
        }
    }
}

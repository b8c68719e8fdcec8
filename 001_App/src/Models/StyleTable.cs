/*
 * Registry for Handlers.RestrictedNode entities; its overrides report RestrictedNode as the stored
 * type and List<RestrictedNode> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class StyleTable : Handlers.EntityRegistry<Handlers.RestrictedNode>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.RestrictedNode);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.RestrictedNode>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 54u to the base registry.
        /// </summary>
        internal StyleTable(Core.ReportOptions o) : 
                base(o, 54u)
        {
        }
    }
}

/*
 * Registry for Anchor entities; its overrides report Anchor as the stored type and List<Anchor> as
 * the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Nodes;
namespace Models
{
    public class AnchorTable : Handlers.EntityRegistry<Anchor>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Anchor);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Anchor>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 20u to the base registry.
        /// </summary>
        internal AnchorTable(Core.ReportOptions o) : 
                base(o, 20u)
        {
        }
    }
}

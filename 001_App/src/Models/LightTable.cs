/*
 * Registry for Nodes.PathBuilder entities; its overrides report PathBuilder as the stored type and
 * List<PathBuilder> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Core;
using global::Nodes;
namespace Models
{
    public class LightTable : Handlers.EntityRegistry<Nodes.PathBuilder>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Nodes.PathBuilder);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Nodes.PathBuilder>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 17u to the base registry.
        /// </summary>
        internal LightTable(Core.ReportOptions o) : 
                base(o, 17u)
        {
        }
    }
}

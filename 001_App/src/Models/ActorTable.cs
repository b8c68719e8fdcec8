/*
 * Registry for Nodes.NodeBinding entities; its overrides report NodeBinding as the stored type and
 * List<NodeBinding> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Core;
using global::AnimationData;
namespace Models
{
    public class ActorTable : Handlers.EntityRegistry<Nodes.NodeBinding>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Nodes.NodeBinding);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Nodes.NodeBinding>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 55u to the base registry.
        /// </summary>
        internal ActorTable(Core.ReportOptions o) : 
                base(o, 55u)
        {
        }
    }
}

/*
 * Registry for Nodes.NodeGroup entities; its overrides report NodeGroup as the stored type and
 * List<NodeGroup> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::AnimationData;
namespace Models
{
    public class GroupTable : Handlers.EntityRegistry<Nodes.NodeGroup>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Nodes.NodeGroup);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Nodes.NodeGroup>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 5u to the base registry.
        /// </summary>
        internal GroupTable(Core.ReportOptions o) : 
                base(o, 5u)
        {
        }
    }
}

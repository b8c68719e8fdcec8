/*
 * Registry for Nodes.SceneNode entities; its overrides report SceneNode as the stored type and
 * List<SceneNode> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::AnimationData;
namespace Models
{
    public class NodeTable : Handlers.EntityRegistry<Nodes.SceneNode>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Nodes.SceneNode);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Nodes.SceneNode>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 53u to the base registry.
        /// </summary>
        internal NodeTable(Core.ReportOptions o) : 
                base(o, 53u)
        {
        }
    }
}

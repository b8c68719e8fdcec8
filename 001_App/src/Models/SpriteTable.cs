/*
 * Registry for Nodes.GroupRecord entities; its overrides report GroupRecord as the stored type and
 * List<GroupRecord> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::AnimationData;
namespace Models
{
    public class SpriteTable : Handlers.EntityRegistry<Nodes.GroupRecord>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Nodes.GroupRecord);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Nodes.GroupRecord>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 40u to the base registry.
        /// </summary>
        internal SpriteTable(Core.ReportOptions o) : 
                base(o, 40u)
        {
        }
    }
}

/*
 * Entity store for NodeGroup2. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return NodeGroup2 and List<NodeGroup2>.
 */
namespace Models
{
    using System;
    using System.Collections.Generic;
    using AnimationData;
    using Nodes;
    using Handlers;
    using Sessions;
    using Core;




    public class NlListDescriptor6 : EntityStoreBase<NodeGroup2>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(NodeGroup2);
        }

        public override Type GetKind()
        {
            return typeof(List<NodeGroup2>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 6u go
        /// to EntityStoreBase.
        /// </summary>
        internal NlListDescriptor6(ObjectContext context) : base(context, 6u)
        {
        }
    }
}

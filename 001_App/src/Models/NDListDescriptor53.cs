/*
 * Entity store for TimedNode. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return TimedNode and List<TimedNode>.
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




    public class NDListDescriptor53 : EntityStoreBase<TimedNode>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(TimedNode);
        }

        public override Type GetKind()
        {
            return typeof(List<TimedNode>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 53u go
        /// to EntityStoreBase.
        /// </summary>
        internal NDListDescriptor53(ObjectContext context) : base(context, 53u)
        {
        }
    }
}

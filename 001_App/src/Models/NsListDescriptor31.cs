/*
 * Entity store for TimedRecord2. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return TimedRecord2 and List<TimedRecord2>.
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




    public class NsListDescriptor31 : EntityStoreBase<TimedRecord2>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(TimedRecord2);
        }

        public override Type GetKind()
        {
            return typeof(List<TimedRecord2>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 31u go
        /// to EntityStoreBase.
        /// </summary>
        internal NsListDescriptor31(ObjectContext context) : base(context, 31u)
        {
        }
    }
}

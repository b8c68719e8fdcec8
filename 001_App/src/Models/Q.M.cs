/*
 * Entity store for TimedRecord. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return TimedRecord and List<TimedRecord>.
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




    public class NLListDescriptor39 : EntityStoreBase<TimedRecord>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(TimedRecord);
        }

        public override Type GetKind()
        {
            return typeof(List<TimedRecord>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 39u go
        /// to EntityStoreBase.
        /// </summary>
        internal NLListDescriptor39(ObjectContext context) : base(context, 39u)
        {
        }
    }
}

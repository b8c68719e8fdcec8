/*
 * Entity store for PrimaryItem. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return PrimaryItem and List<PrimaryItem>.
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




    public class NEListDescriptor5 : EntityStoreBase<PrimaryItem>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(PrimaryItem);
        }

        public override Type GetKind()
        {
            return typeof(List<PrimaryItem>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 5u go
        /// to EntityStoreBase.
        /// </summary>
        internal NEListDescriptor5(ObjectContext context) : base(context, 5u)
        {
        }
    }
}

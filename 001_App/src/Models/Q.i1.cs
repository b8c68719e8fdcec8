/*
 * Entity store for TertiaryItem. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return TertiaryItem and List<TertiaryItem>.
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




    public class NFListDescriptor12 : EntityStoreBase<TertiaryItem>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(TertiaryItem);
        }

        public override Type GetKind()
        {
            return typeof(List<TertiaryItem>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 12u go
        /// to EntityStoreBase.
        /// </summary>
        internal NFListDescriptor12(ObjectContext context) : base(context, 12u)
        {
        }
    }
}

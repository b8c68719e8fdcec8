/*
 * Entity store for SecondaryItem. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return SecondaryItem and List<SecondaryItem>.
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




    public class NeListDescriptor17 : EntityStoreBase<SecondaryItem>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(SecondaryItem);
        }

        public override Type GetKind()
        {
            return typeof(List<SecondaryItem>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 17u go
        /// to EntityStoreBase.
        /// </summary>
        internal NeListDescriptor17(ObjectContext context) : base(context, 17u)
        {
        }
    }
}

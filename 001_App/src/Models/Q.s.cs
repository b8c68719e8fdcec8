/*
 * Entity store for ReferenceHolder. GetLocation always reports LoadState.Unknown, while GetType
 * and GetKind return ReferenceHolder and List<ReferenceHolder>.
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




    public class NRListDescriptor56 : EntityStoreBase<ReferenceHolder>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Unknown;
        }

        public override Type GetType()
        {
            return typeof(ReferenceHolder);
        }

        public override Type GetKind()
        {
            return typeof(List<ReferenceHolder>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 56u go
        /// to EntityStoreBase.
        /// </summary>
        internal NRListDescriptor56(ObjectContext context) : base(context, 56u)
        {
        }
    }
}

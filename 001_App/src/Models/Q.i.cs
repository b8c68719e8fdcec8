/*
 * Entity store for EntityBase. GetLocation always reports LoadState.Pending, while GetType and
 * GetKind return EntityBase and List<EntityBase>.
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




    public class NqListDescriptor54 : EntityStoreBase<EntityBase>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Pending;
        }

        public override Type GetType()
        {
            return typeof(EntityBase);
        }

        public override Type GetKind()
        {
            return typeof(List<EntityBase>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 54u go
        /// to EntityStoreBase.
        /// </summary>
        internal NqListDescriptor54(ObjectContext context) : base(context, 54u)
        {
        }
    }
}

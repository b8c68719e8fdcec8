/*
 * Entity store for ExtendedEntity. GetLocation always reports LoadState.Unknown, while GetType and
 * GetKind return ExtendedEntity and List<ExtendedEntity>.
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




    public class RecordListDescriptor55 : EntityStoreBase<ExtendedEntity>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Unknown;
        }

        public override Type GetType()
        {
            return typeof(ExtendedEntity);
        }

        public override Type GetKind()
        {
            return typeof(List<ExtendedEntity>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 55u go
        /// to EntityStoreBase.
        /// </summary>
        internal RecordListDescriptor55(ObjectContext context) : base(context, 55u)
        {
        }
    }
}

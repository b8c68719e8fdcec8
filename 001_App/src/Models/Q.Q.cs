/*
 * Entity store for TaggedEntity. GetLocation always reports LoadState.Unknown, while GetType and
 * GetKind return TaggedEntity and List<TaggedEntity>.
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




    public class NSListDescriptor23 : EntityStoreBase<TaggedEntity>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Unknown;
        }

        public override Type GetType()
        {
            return typeof(TaggedEntity);
        }

        public override Type GetKind()
        {
            return typeof(List<TaggedEntity>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 23u go
        /// to EntityStoreBase.
        /// </summary>
        internal NSListDescriptor23(ObjectContext context) : base(context, 23u)
        {
        }
    }
}

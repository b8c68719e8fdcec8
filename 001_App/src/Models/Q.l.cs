/*
 * Entity store for Unit. GetLocation always reports LoadState.Unknown, while GetType and GetKind
 * return Unit and List<Unit>.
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




    public class NjListDescriptor14 : EntityStoreBase<Unit>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Unknown;
        }

        public override Type GetType()
        {
            return typeof(Unit);
        }

        public override Type GetKind()
        {
            return typeof(List<Unit>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 14u go
        /// to EntityStoreBase.
        /// </summary>
        internal NjListDescriptor14(ObjectContext context) : base(context, 14u)
        {
        }
    }
}

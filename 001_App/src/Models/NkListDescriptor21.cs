/*
 * Entity store for Placement. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return Placement and List<Placement>.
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




    public class NkListDescriptor21 : EntityStoreBase<Placement>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(Placement);
        }

        public override Type GetKind()
        {
            return typeof(List<Placement>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 21u go
        /// to EntityStoreBase.
        /// </summary>
        internal NkListDescriptor21(ObjectContext context) : base(context, 21u)
        {
        }
    }
}

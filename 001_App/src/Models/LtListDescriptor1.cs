/*
 * Entity store for QuantifiedNode. GetLocation always reports LoadState.Failed, while GetType and
 * GetKind return QuantifiedNode and List<QuantifiedNode>.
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




    public class LtListDescriptor1 : EntityStoreBase<Handlers.QuantifiedNode>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Failed;
        }

        public override Type GetType()
        {
            return typeof(Handlers.QuantifiedNode);
        }

        public override Type GetKind()
        {
            return typeof(List<Handlers.QuantifiedNode>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 1u go
        /// to EntityStoreBase.
        /// </summary>
        internal LtListDescriptor1(ObjectContext context) : base(context, 1u)
        {
        }
    }
}

/*
 * Entity store for ProducerEffect. GetLocation always reports LoadState.Unknown, while GetType and
 * GetKind return ProducerEffect and List<ProducerEffect>.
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




    public class NiListDescriptor51 : EntityStoreBase<ProducerEffect>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Unknown;
        }

        public override Type GetType()
        {
            return typeof(ProducerEffect);
        }

        public override Type GetKind()
        {
            return typeof(List<ProducerEffect>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 51u go
        /// to EntityStoreBase.
        /// </summary>
        internal NiListDescriptor51(ObjectContext context) : base(context, 51u)
        {
        }
    }
}

/*
 * Entity store for NamedRecord. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return NamedRecord and List<NamedRecord>.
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




    public class NTListDescriptor20 : EntityStoreBase<NamedRecord>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(NamedRecord);
        }

        public override Type GetKind()
        {
            return typeof(List<NamedRecord>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 20u go
        /// to EntityStoreBase.
        /// </summary>
        internal NTListDescriptor20(ObjectContext context) : base(context, 20u)
        {
        }
    }
}

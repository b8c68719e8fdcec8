/*
 * Entity store for MetricsRecord. GetLocation always reports LoadState.Stale, while GetType and
 * GetKind return MetricsRecord and List<MetricsRecord>.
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




    public class NrListDescriptor8 : EntityStoreBase<MetricsRecord>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(MetricsRecord);
        }

        public override Type GetKind()
        {
            return typeof(List<MetricsRecord>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 8u go
        /// to EntityStoreBase.
        /// </summary>
        internal NrListDescriptor8(ObjectContext context) : base(context, 8u)
        {
        }
    }
}

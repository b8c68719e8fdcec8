/*
 * Entity store for MapItem. GetLocation always reports LoadState.Stale, while GetType and GetKind
 * return MapItem and List<MapItem>.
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




    public class NJListDescriptor15 : EntityStoreBase<MapItem>, IEntityContainer, IResourceInfo
    {

        public override ObjectContext.LoadState GetLocation()
        {
            return ObjectContext.LoadState.Stale;
        }

        public override Type GetType()
        {
            return typeof(MapItem);
        }

        public override Type GetKind()
        {
            return typeof(List<MapItem>);
        }
        /// <summary>
        /// Only code in the same assembly can construct it; the context and the fixed value 15u go
        /// to EntityStoreBase.
        /// </summary>
        internal NJListDescriptor15(ObjectContext context) : base(context, 15u)
        {
        }
    }
}

/*
 * Registry for Handlers.MapRegion entities; its overrides report MapRegion as the stored type and
 * List<MapRegion> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Core;
using global::Handlers;
namespace Models
{
    public class CameraTable : Handlers.EntityRegistry<Handlers.MapRegion>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.MapRegion);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.MapRegion>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 21u to the base registry.
        /// </summary>
        internal CameraTable(Core.ReportOptions o) : 
                base(o, 21u)
        {
        }
    }
}

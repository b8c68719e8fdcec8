/*
 * Registry for Handlers.Structure entities; its overrides report Structure as the stored type and
 * List<Structure> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class FontTable : Handlers.EntityRegistry<Handlers.Structure>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.Structure);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.Structure>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 39u to the base registry.
        /// </summary>
        internal FontTable(Core.ReportOptions o) : 
                base(o, 39u)
        {
        }
    }
}

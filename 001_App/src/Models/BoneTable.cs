/*
 * Registry for Handlers.ReferenceSet entities; its overrides report ReferenceSet as the stored
 * type and List<ReferenceSet> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class BoneTable : Handlers.EntityRegistry<Handlers.ReferenceSet>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.ReferenceSet);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.ReferenceSet>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 6u to the base registry.
        /// </summary>
        internal BoneTable(Core.ReportOptions o) : 
                base(o, 6u)
        {
        }
    }
}

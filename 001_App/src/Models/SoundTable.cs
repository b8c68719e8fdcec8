/*
 * Registry for Handlers.Query entities; its overrides report Query as the stored type and
 * List<Query> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class SoundTable : Handlers.EntityRegistry<Handlers.Query>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.Query);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.Query>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 10u to the base registry.
        /// </summary>
        internal SoundTable(Core.ReportOptions o) : 
                base(o, 10u)
        {
        }
    }
}

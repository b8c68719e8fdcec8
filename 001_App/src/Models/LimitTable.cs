/*
 * Registry for Limit entities; its overrides report Limit as the stored type and List<Limit> as
 * the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Nodes;
namespace Models
{
    public class LimitTable : Handlers.EntityRegistry<Limit>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Limit);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Limit>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 56u to the base registry.
        /// </summary>
        internal LimitTable(Core.ReportOptions o) : 
                base(o, 56u)
        {
        }
    }
}

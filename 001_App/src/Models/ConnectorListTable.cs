/*
 * Registry for Nodes.Connector entities; its overrides report Connector as the stored type and
 * List<Connector> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Nodes;
namespace Models
{
    public class ConnectorListTable : Handlers.EntityRegistry<Nodes.Connector>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Nodes.Connector);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Nodes.Connector>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 12u to the base registry.
        /// </summary>
        internal ConnectorListTable(Core.ReportOptions o) : 
                base(o, 12u)
        {
        }
    }
}

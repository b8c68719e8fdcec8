/*
 * Registry for Sessions.RequirementNode entities; its overrides report RequirementNode as the
 * stored type and List<RequirementNode> as the collection kind.
 */
using System;
using System.Collections.Generic;
namespace Models
{
    public class ComponentTable : Handlers.EntityRegistry<Sessions.RequirementNode>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Sessions.RequirementNode);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Sessions.RequirementNode>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 1u to the base registry.
        /// </summary>
        internal ComponentTable(Core.ReportOptions o) : 
                base(o, 1u)
        {
        }
    }
}

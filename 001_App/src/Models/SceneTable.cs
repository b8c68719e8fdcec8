/*
 * Registry for LinkBinding entities; its overrides report LinkBinding as the stored type and
 * List<LinkBinding> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
using global::Models;
namespace Models
{
    public class SceneTable : Handlers.EntityRegistry<LinkBinding>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(LinkBinding);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<LinkBinding>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 51u to the base registry.
        /// </summary>
        internal SceneTable(Core.ReportOptions o) : 
                base(o, 51u)
        {
        }
    }
}

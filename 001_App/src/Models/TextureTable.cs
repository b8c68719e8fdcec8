/*
 * Registry for Handlers.LinkedNode entities; its overrides report LinkedNode as the stored type
 * and List<LinkedNode> as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Handlers;
namespace Models
{
    public class TextureTable : Handlers.EntityRegistry<Handlers.LinkedNode>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Handlers.LinkedNode);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Handlers.LinkedNode>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 7u to the base registry.
        /// </summary>
        internal TextureTable(Core.ReportOptions o) : 
                base(o, 7u)
        {
        }
    }
}

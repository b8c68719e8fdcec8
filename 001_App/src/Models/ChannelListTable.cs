/*
 * Registry for Channel entities; its overrides report Channel as the stored type and List<Channel>
 * as the collection kind.
 */
using System;
using System.Collections.Generic;
using global::Core;
using global::Nodes;
namespace Models
{
    public class ChannelListTable : Handlers.EntityRegistry<Channel>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Channel);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Channel>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 23u to the base registry.
        /// </summary>
        internal ChannelListTable(Core.ReportOptions o) : 
                base(o, 23u)
        {
        }
    }
}

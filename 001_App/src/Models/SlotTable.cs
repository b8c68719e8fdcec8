/*
 * Registry for Slot entities; its overrides report Slot as the stored type and List<Slot> as the
 * collection kind.
 */
using System;
using System.Collections.Generic;
namespace Models
{
    public class SlotTable : Handlers.EntityRegistry<Slot>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Slot);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Slot>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 13u to the base registry.
        /// </summary>
        internal SlotTable(Core.ReportOptions o) : 
                base(o, 13u)
        {
        }
    }
}

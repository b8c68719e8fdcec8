/*
 * Registry for Models.ScaleSetting entities; its overrides report ScaleSetting as the stored type
 * and List<ScaleSetting> as the collection kind.
 */
using System;
using System.Collections.Generic;
namespace Models
{
    public class ShapeTable : Handlers.EntityRegistry<Models.ScaleSetting>, Sessions.INamedCollection, Core.IResourceInfo
    {
        public override System.Type GetType()
        {
            return typeof(Models.ScaleSetting);
        }
        public override System.Type GetKind()
        {
            return typeof(System.Collections.Generic.List<Models.ScaleSetting>);
        }
        /// <summary>
        /// Internal; forwards the owning options and the fixed code 11u to the base registry.
        /// </summary>
        internal ShapeTable(Core.ReportOptions o) : 
                base(o, 11u)
        {
        }
    }
}

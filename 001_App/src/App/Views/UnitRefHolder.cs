/*
 * Data model carrying a single Nodes.MapItem in its unit field.
 */
namespace App.Views
{
    public sealed class UnitRefHolder : App.Actions.DataModel<UnitRefHolder>
    {
        public Nodes.MapItem unit;
    }
}

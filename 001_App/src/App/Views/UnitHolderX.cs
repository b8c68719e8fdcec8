/*
 * Data model carrying a single Nodes.MapItem in its unit field.
 */
namespace App.Views
{
    public sealed class UnitHolderX : App.Actions.DataModel<UnitHolderX>
    {
        public Nodes.MapItem unit;
    }
}

/*
 * Data model carrying a single Nodes.MapItem in its unit field.
 */
namespace App.Views
{
    public sealed class UnitHolderY : App.Actions.DataModel<UnitHolderY>
    {
        public Nodes.MapItem unit;
    }
}

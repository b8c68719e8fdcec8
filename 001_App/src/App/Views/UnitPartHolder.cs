/*
 * Data model pairing a map item with one Game2.ButtonAction part.
 */
namespace App.Views
{
    public sealed class UnitPartHolder : App.Actions.DataModel<UnitPartHolder>
    {
        public Nodes.MapItem unit;
        public Game2.ButtonAction part;
    }
}

/*
 * Data model pairing a map item with an array of ButtonAction route points.
 */
namespace App.Views
{
    public sealed class UnitRouteHolder : App.Actions.DataModel<UnitRouteHolder>
    {
        public Nodes.MapItem unit;
        public Game2.ButtonAction[] routePoints;
    }
}

/*
 * Data model pairing a map item with a secondary animation item.
 */
namespace App.Views
{
    public sealed class UnitEffectHolder : App.Actions.DataModel<UnitEffectHolder>
    {
        public Nodes.MapItem unit;
        public AnimationData.SecondaryItem effect;
    }
}

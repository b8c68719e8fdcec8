/*
 * Data model carrying a map item together with a name and a ushort index.
 */
namespace App.Views
{
    public sealed class UnitNamedHolder : App.Actions.DataModel<UnitNamedHolder>
    {
        public Nodes.MapItem unit;
        public string name;
        public ushort index;
    }
}

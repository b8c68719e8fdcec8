/*
 * Data model pairing a QuantifiedNode owner with Core.Context display information.
 */
namespace App.Views
{
    public sealed class OwnerDisplayHolder : App.Actions.DataModel<OwnerDisplayHolder>
    {
        public Handlers.QuantifiedNode owner;
        public global::Core.Context displayInfo;
    }
}

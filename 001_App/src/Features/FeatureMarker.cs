/*
 * Empty DataModel subtype; StringApplier attaches to its EventKey.
 */
namespace Features
{
    public sealed class FeatureMarker : global::App.Actions.DataModel<FeatureMarker>
    {
    }
}

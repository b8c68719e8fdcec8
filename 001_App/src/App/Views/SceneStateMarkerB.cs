/*
 * Data model with no fields; only its type distinguishes it.
 */
namespace App.Views
{
    public sealed class SceneStateMarkerB : App.Actions.DataModel<SceneStateMarkerB>
    {
    }
}

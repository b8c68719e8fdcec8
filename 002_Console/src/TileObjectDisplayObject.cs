/// <summary>
/// An object's body on the map; the tile objects' prefabs carry it beside their renderer.
/// </summary>
public sealed class TileObjectDisplayObject : LifeViewMonoBehaviour.TileObjectDisplayObjectBase
{
}

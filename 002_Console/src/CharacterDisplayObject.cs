/// <summary>
/// A character's body on the map, drawn from its animations' sprites; the walkers' prefab carries
/// it beside its renderer.
/// </summary>
public sealed class CharacterDisplayObject : LifeViewMonoBehaviour.CharacterDisplayObjectBase
{
}

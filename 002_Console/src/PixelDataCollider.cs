/// <summary>
/// An implementation of the MeshCollider Class using pixel data collisions.
/// </summary>
public sealed class PixelDataCollider : LifeViewMonoBehaviour.PixelDataColliderBase
{
}

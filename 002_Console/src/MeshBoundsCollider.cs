/// <summary>
/// An implementation of the MeshColliderBase Class using Bounds class collisions.
/// </summary>
public sealed class MeshBoundsCollider : LifeViewMonoBehaviour.MeshBoundsColliderBase
{
}

/// <summary>
/// An implementation of the MeshCollider Class using unity physics collisions.
/// </summary>
public sealed class UnityCollider : LifeViewMonoBehaviour.UnityColliderBase
{
}

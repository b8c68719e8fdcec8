/// <summary>
/// Sealed concrete type over the nested base class, adding no members.
/// </summary>
public sealed class AnimationFrameSequence :
    LifeViewMonoBehaviour.AnimationFrameSequenceBase
{
}

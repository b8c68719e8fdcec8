/// <summary>
/// A default 3DAction game character controller.
/// </summary>
public sealed class CharacterControllerDefault : LifeViewMonoBehaviour.CharacterControllerDefaultBase
{

}

/// <summary>
/// A dialogue whose content is only icon and particle containers; the plain windows' prefabs
/// carry it beside their widget window.
/// </summary>
public sealed class DialogueSimple : LifeViewMonoBehaviour.DialogueSimpleBase
{
}

/// <summary>
/// MonoBehaviour that condition's are attached to. This class allows for conditions to
/// be dynamically activated and deactivated by functions like SendMessage.
/// </summary>
public sealed class ConditionGrid : LifeViewMonoBehaviour.ConditionGridBase
{
}

/// <summary>
/// A group of toggles that reports which one is on; a prefab carries it above its toggles.
/// </summary>
public sealed class WidgetToggleGroup : LifeViewMonoBehaviour.WidgetToggleGroupBase
{
}

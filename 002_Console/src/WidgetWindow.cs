/// <summary>
/// The root widget window the GUI camera carries; the widget manager finds it there.
/// </summary>
public sealed class WidgetWindow : LifeViewMonoBehaviour.WidgetWindowBase
{
}

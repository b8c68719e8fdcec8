/// <summary>
/// A HUD button: a click sends its event and parameters to the HUD; the HUD's prefab carries it
/// beside the button's UIButton.
/// </summary>
public sealed class ButtonHudEvent : LifeViewMonoBehaviour.ButtonHudEventBase
{
}

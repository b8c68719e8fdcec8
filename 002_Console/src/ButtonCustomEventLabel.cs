/// <summary>
/// A dialogue button that sends its label's text with its event when clicked (the settings' code
/// submit sends the typed code); the prefabs carry it beside the button's UIButton.
/// </summary>
public sealed class ButtonCustomEventLabel : LifeViewMonoBehaviour.ButtonCustomEventLabelBase
{
}

/// <summary>
/// A dialogue button that sends its event to the dialogue when clicked; the dialogues' prefabs
/// carry it beside the button's UIButton.
/// </summary>
public sealed class ButtonCustomEvent : LifeViewMonoBehaviour.ButtonCustomEventBase
{
}

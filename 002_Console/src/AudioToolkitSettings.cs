/// This is the AudioToolkit implementation of the AudioToolkitSettingBase class.
public sealed class AudioToolkitSettings : LifeViewMonoBehaviour.AudioToolkitSettingBase
{
}

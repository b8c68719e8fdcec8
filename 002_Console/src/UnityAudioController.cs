/// <summary>
/// Sealed concrete type over AudioController, adding no members.
/// </summary>
public sealed class UnityAudioController : AudioController
{
}

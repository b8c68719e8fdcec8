/// <summary>
/// Hands the feedback poll's choice and text to the poll's data; the poll's prefab carries it
/// beside its dialogue.
/// </summary>
public sealed class BridgePollData : ApplicationViewMonoBehaviour.BridgePollDataBase
{
}

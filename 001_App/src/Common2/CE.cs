namespace Common2
{
	/// <summary>
	/// The item Algorithms.ItemSlot holds. No caller reads anything from it.
	/// </summary>
	public sealed class CE
	{
	}
}

/*
 * Adds nothing to Core.Context, so only its type distinguishes it.
 */
namespace Sessions
{
	public sealed class CompleteEvent : Core.Context
	{
		//// nil
	}
}

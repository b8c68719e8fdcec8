/*
 * Adds no members to Core.Context, so only its type distinguishes it.
 */
namespace Sessions
{
	public sealed class StartEvent : Core.Context
	{
		//// nil
	}
}

/*
 * Adds no members to Core.Context, so only its type marks it.
 */
namespace Sessions
{
	public sealed class PauseEvent : Core.Context
	{
		//// nil
	}
}

/*
 * Adds nothing to Core.Context; only its type marks it.
 */
namespace Sessions
{
	public sealed class SkipEvent : Core.Context
	{
		//// nil
	}
}

/*
 * Adds nothing to Core.Context; its type alone identifies it.
 */
namespace Sessions
{
	public sealed class StopEvent : Core.Context
	{
		//// nil
	}
}

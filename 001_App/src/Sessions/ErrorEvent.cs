/*
 * Adds no members to Core.Context; its type alone identifies it.
 */
namespace Sessions
{
	public sealed class ErrorEvent : Core.Context
	{
		//// nil
	}
}

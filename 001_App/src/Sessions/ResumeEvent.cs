/*
 * Adds nothing to Core.Context; only its type tells it apart.
 */
namespace Sessions
{
	public sealed class ResumeEvent : Core.Context
	{
		//// nil
	}
}

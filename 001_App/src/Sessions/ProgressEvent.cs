/*
 * A Context that carries a Multiplier, which defaults to 1.0.
 */
namespace Sessions
{
	public sealed class ProgressEvent : Core.Context
	{
		public float Multiplier = 1.0f;
	}
}

/*
 * Identifier type over IdBase; its string form must parse as a uint.
 */
namespace Sessions
{
	using Core;

	public sealed class NodeId : IdBase
	{
		public NodeId(uint o) : base(o)
		{
		}

		public NodeId(string o) : base(o)
		{
		}
	}
}

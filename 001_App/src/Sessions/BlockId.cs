/*
 * Identifier type over IdBase; its string form must parse as a uint.
 */
namespace Sessions
{
	using Core;

	public sealed class BlockId : IdBase
	{
		public BlockId(uint o) : base(o)
		{
		}

		public BlockId(string o) : base(o)
		{
		}
	}
}

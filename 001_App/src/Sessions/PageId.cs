/*
 * Identifier type over IdBase; its string form must parse as a uint.
 */
namespace Sessions
{
	using Core;

	public sealed class PageId : IdBase
	{
		public PageId(uint o) : base(o)
		{
		}

		public PageId(string o) : base(o)
		{
		}
	}
}

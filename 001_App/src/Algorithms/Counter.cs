using System.Threading;

namespace Algorithms
{
	/// <summary>
	/// Counts down the pending parts of a job, so the part that finishes last can tell.
	/// </summary>
	public sealed class Counter
	{
		private int count;

		public Counter(int count)
		{
			this.count = count;
		}

		/// <summary>
		/// Takes one off, atomically. True only for the call that brings the count to zero.
		/// </summary>
		public bool Decrement()
		{
			return 0 == Interlocked.Decrement(ref count);
		}
	}
}

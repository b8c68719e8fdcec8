namespace Algorithms
{
	/// <summary>
	/// Two values kept together.
	/// </summary>
	public sealed class Pair<TFirst, TSecond>
	{
		private readonly TFirst first;
		private readonly TSecond second;

		public Pair(TFirst first, TSecond second)
		{
			this.first = first;
			this.second = second;
		}

		public TSecond GetSecond()
		{
			return second;
		}
	}
}

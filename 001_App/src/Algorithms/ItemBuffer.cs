using System.Collections.Generic;

namespace Algorithms
{
	/// <summary>
	/// A growable list of items; all of its members are those of List.
	/// </summary>
	public class ItemBuffer<T> : List<T>
	{
		public ItemBuffer()
		{
		}

		public ItemBuffer(int capacity) : base(capacity)
		{
		}

		public ItemBuffer(IEnumerable<T> items) : base(items)
		{
		}
	}
}

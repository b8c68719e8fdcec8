using System.Collections;
using System.Collections.Generic;

namespace Algorithms
{
	/// <summary>
	/// A group of items that share one key.
	/// </summary>
	public sealed class NamedItem<TKey, TItem> : IEnumerable<TItem>
	{
		private readonly TKey key;
		private readonly IEnumerable<TItem> items;

		public NamedItem(TKey key, IEnumerable<TItem> items)
		{
			this.key = key;
			this.items = items;
		}

		/// <summary>
		/// The key the items share.
		/// </summary>
		public TKey A()
		{
			return key;
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

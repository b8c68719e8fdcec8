using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Algorithms
{
	/// <summary>
	/// A sorted view of a sequence. Nothing is sorted until it is enumerated, and each
	/// enumeration reads the source and sorts it again.
	/// </summary>
	public sealed class LazySequence<T> : IEnumerable<T>
	{
		private readonly IOrderedEnumerable<T> ordered;

		internal LazySequence(IOrderedEnumerable<T> ordered)
		{
			this.ordered = ordered;
		}

		/// <summary>
		/// Adds a further key that orders only the items equal on the keys so far.
		/// </summary>
		internal LazySequence<T> ThenBy<TKey>(Func<T, TKey> keySelector, bool descending)
		{
			return new LazySequence<T>(ordered.CreateOrderedEnumerable(keySelector, null, descending));
		}

		public IEnumerator<T> GetEnumerator()
		{
			return ordered.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace Algorithms
{
	/// <summary>
	/// An unordered heap of items. Prepare shuffles them, so a scan that keeps the first of
	/// several equal picks takes a random one.
	/// </summary>
	public class Bag<T> : IEnumerable<T>
	{
		private readonly List<T> items = new List<T>();
		private readonly Random random = new Random();

		public void Add(T item)
		{
			items.Add(item);
		}

		/// <summary>
		/// Puts the items in a new random order (Fisher-Yates).
		/// </summary>
		public void Prepare()
		{
			for (int i = items.Count - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				T swap = items[i];
				items[i] = items[j];
				items[j] = swap;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

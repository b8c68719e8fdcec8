/*
 * Presents several sequences as one, yielding every item of each source in the order the sources
 * were added.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Algorithms
{
	public class ConcatEnumerable<T> : IEnumerable<T>
	{
		private readonly List<IEnumerable<T>> _underlyingEnumerables;

		public ConcatEnumerable() : this(2) { }
		public ConcatEnumerable(params IEnumerable<T>[] collections) : this(2, collections) { }
		public ConcatEnumerable(int initialSize)
		{
			if (0 > initialSize) throw new ArgumentOutOfRangeException("size");
			_underlyingEnumerables = new List<IEnumerable<T>>(initialSize);
		}
		/// <summary>
		/// The capacity is raised to the number of sources when the requested size is smaller, so
		/// three sources with initialSize 2 reserve room for three.
		/// </summary>
		public ConcatEnumerable(int initialSize, params IEnumerable<T>[] collections) : this(initialSize < collections.Length ? collections.Length : initialSize)
		{
			AddSources(collections);
		}

		public void AddSources(params IEnumerable<T>[] collections)
		{
			if (collections == null) throw new ArgumentNullException("collections");
			_underlyingEnumerables.AddRange(collections);
		}

		#region IEnumerable<T> Members
		/// <summary>
		/// Enumeration is lazy. Sources are read only while enumerating, so sources added before
		/// enumeration starts are included, and each source is enumerated afresh on every pass.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			foreach (var underlyingEnumerable in _underlyingEnumerables)
			{
				foreach (var currentA in underlyingEnumerable)
				{
					yield return currentA;
				}
			}
		}
		#endregion
		#region IEnumerable Members
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion
	}
}

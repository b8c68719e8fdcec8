using System;
using System.Collections.Generic;

namespace Algorithms
{
	/// <summary>
	/// A read-only collection over several sources, read in the order given. The sources are kept
	/// by reference, so Count and Contains see their current items. Every change through it
	/// throws NotSupportedException.
	/// </summary>
	public class ConcatenatedCollection<T> : ConcatEnumerable<T>, ICollection<T>
	{
		public ConcatenatedCollection(params IEnumerable<T>[] collections) : base(collections)
		{
		}

		/// <summary>
		/// Walks every source, so it costs as much as one enumeration.
		/// </summary>
		public int Count
		{
			get
			{
				int count = 0;
				foreach (T item in this)
				{
					count++;
				}
				return count;
			}
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public bool Contains(T item)
		{
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			foreach (T current in this)
			{
				if (comparer.Equals(current, item))
				{
					return true;
				}
			}
			return false;
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			foreach (T item in this)
			{
				array[arrayIndex++] = item;
			}
		}

		void ICollection<T>.Add(T item)
		{
			throw new NotSupportedException();
		}

		void ICollection<T>.Clear()
		{
			throw new NotSupportedException();
		}

		bool ICollection<T>.Remove(T item)
		{
			throw new NotSupportedException();
		}
	}
}

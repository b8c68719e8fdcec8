using System.Collections.Generic;

namespace Algorithms
{
	/// <summary>
	/// A SynchronizedDictionary whose indexer never misses: reading an absent key stores a new
	/// value for it and returns that.
	/// </summary>
	public class SynchronizedAutoDictionary<TKey, TValue> : SynchronizedDictionary<TKey, TValue>, IDictionary<TKey, TValue>
		where TValue : new()
	{
		public SynchronizedAutoDictionary()
		{
		}

		public SynchronizedAutoDictionary(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// The new value goes in through TrySetValue, so when two threads miss the same key at once,
		/// both get the value stored first.
		/// </summary>
		public new TValue this[TKey key]
		{
			get
			{
				TValue value;
				if (TryGetValue(key, out value))
				{
					return value;
				}
				return TrySetValue(key, new TValue());
			}
			set
			{
				base[key] = value;
			}
		}
	}
}

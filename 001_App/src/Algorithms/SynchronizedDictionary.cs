/*
 * Wraps a Dictionary so that each locked read or write runs under one private lock object, giving
 * an IDictionary that several threads can share. Unlike Dictionary, Add ignores a key that is
 * already present. SetValue works as an upsert and TrySetValue as a get-or-add. Keys and Values
 * return copies, and enumeration holds the lock until it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Algorithms
{
	public class SynchronizedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> dictionary;
		/// <summary>
		/// The lock object is private, so outside code cannot take the same lock.
		/// </summary>
		private readonly object syncRoot = new object();

		public SynchronizedDictionary()
		{
			dictionary = new Dictionary<TKey, TValue>();
		}

		public SynchronizedDictionary(int capacity)
		{
			dictionary = new Dictionary<TKey, TValue>(capacity);
		}

		public SynchronizedDictionary(IEqualityComparer<TKey> comparer)
		{
			dictionary = new Dictionary<TKey, TValue>(comparer);
		}

		public SynchronizedDictionary(int capacity, IEqualityComparer<TKey> comparer)
		{
			dictionary = new Dictionary<TKey, TValue>(capacity, comparer);
		}

		public void SetValue(TKey key, TValue value)
		{
			lock (syncRoot)
			{
				if (dictionary.ContainsKey(key))
				{
					dictionary[key] = value;
				}
				else
				{
					dictionary.Add(key, value);
				}
			}
		}

		/// <summary>
		/// Works as a get-or-add: the first value stored for a key wins and is returned. Calling
		/// with (k, 1) and then (k, 2) returns 1 both times and leaves 1 stored.
		/// </summary>
		public TValue TrySetValue(TKey key, TValue value)
		{
			TValue responceValue;
			lock (syncRoot)
			{
				if (!dictionary.ContainsKey(key))
				{
					dictionary.Add(key, value);
				}
				responceValue = dictionary[key];
			}
			return responceValue;
		}

		public int Count { get { return dictionary.Count; } }

		public TValue this[TKey key]
		{
			// Throws KeyNotFoundException from the inner dictionary when the key is absent;
			// TryGetValue avoids that.
			get
			{
				TValue l_Value;
				lock (syncRoot)
				{
					l_Value = dictionary[key];
				}
				return l_Value;
			}
			set
			{
				lock (syncRoot)
				{
					dictionary[key] = value;
				}
			}
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			bool result;
			lock (syncRoot)
			{
				result = dictionary.TryGetValue(key, out value);
			}
			return result;
		}

		/// <summary>
		/// A duplicate key is ignored without error and the existing value is kept, where
		/// Dictionary.Add would throw.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			lock (syncRoot)
			{
				if (!dictionary.ContainsKey(key))
				{
					dictionary.Add(key, value);
				}
			}
		}

		public bool ContainsKey(TKey key)
		{
			bool result;
			lock (syncRoot)
			{
				result = dictionary.ContainsKey(key);
			}
			return result;
		}

		public void Clear()
		{
			lock (syncRoot)
			{
				dictionary.Clear();
			}
		}

		public bool Remove(TKey key)
		{
			bool result;
			lock (syncRoot)
			{
				result = dictionary.Remove(key);
			}
			return result;
		}

		public ICollection<TKey> Keys
		{
			get
			{
				ICollection<TKey> l_Keys;
				lock (syncRoot)
				{
					// The keys are copied under the lock, so callers get a snapshot that later
					// writes do not change and that they can iterate without the lock.
					l_Keys = new List<TKey>(dictionary.Keys);
				}
				return l_Keys;
			}
		}

		public ICollection<TValue> Values
		{
			get
			{
				ICollection<TValue> l_Values;
				lock (syncRoot)
				{
					l_Values = new List<TValue>(dictionary.Values);
				}
				return l_Values;
			}
		}

		/// <summary>
		/// The iterator takes the lock on the first MoveNext and releases it only when enumeration
		/// finishes or the enumerator is disposed. Other threads block on the locked members
		/// meanwhile, and adding or removing on the same thread during the loop makes the inner
		/// dictionary throw.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			lock (syncRoot)
			{
				foreach (var field in dictionary)
				{
					yield return field;
				}
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			lock (syncRoot)
			{
				foreach (var field in dictionary)
				{
					yield return field;
				}
			}
		}

		void System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
		{
			// Routed through Add, so a pair whose key already exists is ignored.
			Add(item.Key, item.Value);
		}

		/// <summary>
		/// Matches only when both the key and the value equal those of a stored entry.
		/// </summary>
		bool System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
		{
			bool result;
			lock (syncRoot)
			{
				result = ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item);
			}
			return result;
		}

		void System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			lock (syncRoot)
			{
				((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);
			}
		}

		bool System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Removes the entry only when its value also matches.
		/// </summary>
		bool System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
		{
			bool result;
			lock (syncRoot)
			{
				result = ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Remove(item);
			}
			return result;
		}
	}
}

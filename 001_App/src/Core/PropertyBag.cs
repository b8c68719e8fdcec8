/*
 * Stores objects under string keys, and its reads, writes, clears and key checks all take one lock
 * object so several threads can share it. A bag can start empty with a given capacity or be merged
 * from other bags, and MergeFrom copies in more bags later. In both cases a later bag overwrites a
 * key that is already present. Enumeration goes through LockedEnumerator, which is given the same
 * lock object.
 */
namespace Core
{
	using Algorithms;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	public sealed class PropertyBag :
		IEnumerable<KeyValuePair<string, object>>,
		IEnumerable
	{
		private readonly Dictionary<string, object> values;
		private readonly object syncRoot = new object();
		public PropertyBag(int capacity) => values = new Dictionary<string, object>(capacity);
		public PropertyBag(params PropertyBag[] otherPlaceholders)
		{
			int capacity = Enumerables.b<PropertyBag>(
				otherPlaceholders,
				__ => __.Count);
			values = new Dictionary<string, object>(capacity);
			
			foreach(PropertyBag otherPlaceholder in otherPlaceholders)
				foreach(KeyValuePair<string, object> kvp in otherPlaceholder)
					this[kvp.Key] = kvp.Value;
		}
		
		public void Put(
			string name,
			object value) => this[
			name] =
			value;
		public void SetValue(string name, object value) => Put(name, value);

		public PropertyBag MergeFrom(
			params PropertyBag[] otherPlaceholders)
		{
			foreach(PropertyBag otherPlaceholder in
				otherPlaceholders)
				foreach(var
					kvp in
					otherPlaceholder)
					this[
						kvp.Key] =
						kvp.Value;
			
			return this;
		}
		
		public object this[
			string key]
		{
			get
			{
				// TryGetValue leaves ret null for a missing key, so reading an absent name returns
				// null instead of throwing.
				object ret;
				lock(syncRoot)
					values.TryGetValue(
						key,
						out ret);
				
				return ret;
			}
			set
			{
				lock(syncRoot)
					if(values.ContainsKey(
						key))
						values[
							key] =
							value;
					else
						values.Add(
							key,
							value);
			}
		}
		
		public object Get(
			string key)
		{
			object ret;
			// The indexer takes the same lock again; a C# lock is re-entrant on one thread, so
			// this does not block.
			lock(syncRoot)
				ret =
					this[
						key];
			
			return ret;
		}
		public object GetValue(string key) => Get(key);
		
		public void Clear()
		{
			lock(syncRoot)
				values.Clear();
		}
		
		public bool ContainsKey(
			string key)
		{
			bool ret;
			lock(syncRoot)
				ret =
					values.ContainsKey(
						key);
			
			return ret;
		}
		
		/// <summary>
		/// Reads the dictionary count without taking the lock.
		/// </summary>
		public int Count => values.Count;
		public static readonly PropertyBag Empty =
			new PropertyBag(
				0);
		public IEnumerator<KeyValuePair<string, object>> Enumerate() => new LockedEnumerator<KeyValuePair<string, object>>(values, syncRoot);
		IEnumerator IEnumerable.GetEnumerator() => Enumerate();

		IEnumerator<KeyValuePair<string, object>>
			IEnumerable<
				KeyValuePair<
					string,
					object>>.
			GetEnumerator() => Enumerate();

		public void Drain()
		{
			using(IEnumerator<KeyValuePair<string, object>> enumerator = Enumerate())
				while(enumerator.MoveNext())
				{
					KeyValuePair<string, object> kvp =
						enumerator.Current;
				}
		}

		public static readonly char OpenBrace =
			'{';
		public static readonly char CloseBrace =
			'}';
		/// <summary>
		/// Each of the two texts is its brace doubled: "{{" and "}}".
		/// </summary>
		public static readonly string OpenBraceText =
			string.Concat(
				OpenBrace,
				OpenBrace.ToString());
		public static readonly string CloseBraceText =
			string.Concat(
				CloseBrace,
				CloseBrace.ToString());
		}
}

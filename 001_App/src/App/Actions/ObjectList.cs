/*
 * Keeps ListItem entries in a growable array: slots 0 to count-1 hold the entries, capacity at
 * least doubles when full, and a version counter rises on each change so a live enumerator can
 * detect edits. The public IndexOf appends and returns the new position, and LastIndexOf returns
 * the first match; Contains, Remove, BinarySearch helpers and the explicit IList members all route
 * through these virtual members. Three private subclasses wrap another ObjectList: one rejects
 * every change, one runs each call under a shared lock, and one rejects duplicates. The static
 * ReadOnly, Synchronized and Unique factories build the wrappers, which can be stacked.
 */
using System;
using System.Collections;
using App.Core;
using App.Threading;

namespace App.Actions
{
	/// <summary>
	/// The explicit IList members cast object arguments to ListItem and call the typed members, so
	/// a wrapper's overrides also apply to callers that use the non-generic interfaces.
	/// </summary>
	[Serializable]
	public class ObjectList : IStringList, IItemList, System.Collections.IList, ICollection, IEnumerable, ICloneable
	{
		/// <summary>
		/// Used as the starting size by the parameterless constructor, and as the size
		/// EnsureCapacity grows to from an empty array; SetCapacity(0) also uses it.
		/// </summary>
		private const int DefaultCapacity = 16;
		/// <summary>
		/// Slots past count are set back to default by Clear, RemoveAt and RemoveRange, so removed
		/// entries do not stay in the array.
		/// </summary>
		private ListItem[] items;
		private int count;
		/// <summary>
		/// Not serialized, so a deserialized list starts at version 0; this does not matter because
		/// enumerators compare against the value taken when they are created.
		/// </summary>
		[NonSerialized]
		private int version;
		
		/// <summary>
		/// Allocates no array, so items stays null and count stays 0; the wrapper subclasses use it
		/// and send reads to the list they wrap instead.
		/// </summary>
		private ObjectList(ObjectList.Marker marker)
		{
		}
		
		public ObjectList()
		{
			this.items = new ListItem[DefaultCapacity];
		}

		public ObjectList(int capacity)
		{
			if (capacity < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.a(), (object)capacity, Text2.Messages2.aaG());
			}
			this.items = new ListItem[capacity];
		}

		/// <summary>
		/// Capacity equals the source's count, so copying an empty source gives a zero-length
		/// array; the first append then grows it to DefaultCapacity.
		/// </summary>
		public ObjectList(ObjectList source)
		{
			if (source == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.A());
			}
			this.items = new ListItem[source.Count];
			// AddRange reads the source through GetItems, so a wrapper source hands over the array
			// of the list it wraps.
			this.AddRange(source);
		}

		public ObjectList(ListItem[] source)
		{
			if (source == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.B());
			}
			this.items = new ListItem[source.Length];
			this.AddRange(source);
		}

		/// <summary>
		/// Returns the backing array itself, not a copy. Callers must read only the first Count
		/// slots. The wrappers override it to return their inner list's array.
		/// </summary>
		protected virtual ListItem[] GetItems()
		{
			return this.items;
		}
		
		public virtual int GetCapacity()
		{
			return this.items.Length;
		}
		
		/// <summary>
		/// A capacity below count throws, so entries are never cut off. Zero is only reachable when
		/// count is 0, and it gives a fresh DefaultCapacity array instead of an empty one. Any
		/// other value copies the first count slots into a new array of exactly that size.
		/// </summary>
		public virtual void SetCapacity(int capacity)
		{
			if (capacity == this.items.Length)
			{
				return;
			}
			if (capacity < this.count)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.f(), capacity, Text2.Messages2.aag());
			}
			if (capacity == 0)
			{
				this.items = new ListItem[DefaultCapacity];
				return;
			}
			ListItem[] array = new ListItem[capacity];
			Array.Copy(this.items, array, this.count);
			this.items = array;
		}

		public virtual int Count
		{
			get
			{
				return this.count;
			}
		}

		public virtual bool IsFixedSize
		{
			get
			{
				return false;
			}
		}
		
		public virtual bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
		
		public virtual bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsUnique()
		{
			return false;
		}

		public virtual ListItem this[int index]
		{
			get
			{
				this.CheckIndex(index);
				return this.items[index];
			}
		}
		
		/// <summary>
		/// Replaces the slot in place and bumps version, so an open enumerator fails on its next
		/// MoveNext or Current.
		/// </summary>
		public virtual void SetString(int index, ListItem value)
		{
			this.CheckIndex(index);
			this.version++;
			this.items[index] = value;
		}
		
		object System.Collections.IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				this.SetString(index, (ListItem)value);
			}
		}
		
		public virtual object SyncRoot
		{
			get
			{
				return this;
			}
		}
		
		/// <summary>
		/// Despite its name, this appends: it grows the array when full, writes the value at slot
		/// count and returns that slot. For example, with count 3 it stores at index 3, returns 3
		/// and leaves count at 4.
		/// </summary>
		public virtual int IndexOf(ListItem value)
		{
			if (this.count == this.items.Length)
			{
				this.EnsureCapacity(this.count + 1);
			}
			this.version++;
			this.items[this.count] = value;
			return this.count++;
		}
		
		int System.Collections.IList.Add(object value)
		{
			return this.IndexOf((ListItem)value);
		}

		/// <summary>
		/// A list passed as its own source works, because the room is ensured before copying and
		/// only the first Count slots of the old contents are read.
		/// </summary>
		public virtual void AddRange(ObjectList source)
		{
			if (source == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.A());
			}
			if (source.Count == 0)
			{
				return;
			}
			if (this.count + source.Count > this.items.Length)
			{
				// EnsureCapacity is given the exact total, so one resize covers the whole batch.
				// For example, count 10 plus 30 new items on a 16-slot array asks for 40; doubling
				// gives 32, which is too small, so 40 is used.
				this.EnsureCapacity(this.count + source.Count);
			}
			this.version++;
			Array.Copy(source.GetItems(), 0, this.items, this.count, source.Count);
			this.count += source.Count;
		}

		public virtual void AddRange(ListItem[] source)
		{
			if (source == null)
			{
				throw new ArgumentNullException(Text2.Messages2.B());
			}
			if (source.Length == 0)
			{
				return;
			}
			if (this.count + source.Length > this.items.Length)
			{
				this.EnsureCapacity(this.count + source.Length);
			}
			this.version++;
			Array.Copy(source, 0, this.items, this.count, source.Length);
			this.count += source.Length;
		}

		/// <summary>
		/// Uses the default comparer over the live slots only, so the result has meaning only after
		/// Sort. When the value is absent, Array.BinarySearch returns the bitwise complement of the
		/// insertion point, a negative number.
		/// </summary>
		public virtual int BinarySearch(ListItem value)
		{
			return Array.BinarySearch<ListItem>(this.items, 0, this.count, value);
		}

		public virtual void Clear()
		{
			if (this.count == 0)
			{
				return;
			}
			this.version++;
			// Clears only the live slots; capacity is kept, so refilling does not reallocate.
			Array.Clear(this.items, 0, this.count);
			this.count = 0;
		}
		
		/// <summary>
		/// Allocates exactly count slots and copies the version too. Wrappers override this so that
		/// a clone keeps their behaviour.
		/// </summary>
		public virtual object Clone()
		{
			ObjectList result = new ObjectList(this.count);
			Array.Copy(this.items, 0, result.items, 0, this.count);
			result.count = this.count;
			result.version = this.version;
			return result;
		}
		
		public bool Contains(ListItem value)
		{
			return this.LastIndexOf(value) >= 0;
		}
		
		bool System.Collections.IList.Contains(object value)
		{
			return this.Contains((ListItem)value);
		}
		
		/// <summary>
		/// Same copy as Clone but typed. No wrapper replaces the plain list here: each override
		/// delegates down to this base method, so the result is always a plain, writable
		/// ObjectList.
		/// </summary>
		public virtual ObjectList Duplicate()
		{
			ObjectList list = new ObjectList(this.count);
			Array.Copy(this.items, 0, list.items, 0, this.count);
			list.count = this.count;
			list.version = this.version;
			return list;
		}

		public virtual void CopyTo(ListItem[] array)
		{
			this.ValidateCopyTarget(array, 0);
			Array.Copy(this.items, array, this.count);
		}

		public virtual void CopyTo(ListItem[] array, int index)
		{
			this.ValidateCopyTarget(array, index);
			Array.Copy(this.items, 0, array, index, this.count);
		}
		
		/// <summary>
		/// The checks run against the untyped array first, and the cast throws when the array
		/// cannot be used as a ListItem[].
		/// </summary>
		void System.Collections.ICollection.CopyTo(Array array, int index)
		{
			this.ValidateCopyTarget(array, index);
			this.CopyTo((ListItem[])(object)array, index);
		}
		
		public virtual IUnitEnumerator GetEnumerator()
		{
			return new ObjectList.Enumerator2(this);
		}
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return (System.Collections.IEnumerator)this.GetEnumerator();
		}

		/// <summary>
		/// Despite its name, this searches forward and returns the first matching index, or -1.
		/// Contains, Remove, Unique and the duplicate checks rely on that.
		/// </summary>
		public virtual int LastIndexOf(ListItem value)
		{
			return Array.IndexOf<ListItem>(this.items, value, 0, this.count);
		}
		
		int System.Collections.IList.IndexOf(object value)
		{
			return this.LastIndexOf((ListItem)value);
		}
		
		/// <summary>
		/// An index equal to count is allowed and appends; a smaller index shifts the tail one slot
		/// right first. For example, inserting at 1 into [a,b,c] moves b and c to slots 2 and 3.
		/// </summary>
		public virtual void Insert(int index, ListItem value)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
			}
			if (index > this.count)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aah());
			}
			if (this.count == this.items.Length)
			{
				this.EnsureCapacity(this.count + 1);
			}
			this.version++;
			if (index < this.count)
			{
				Array.Copy(this.items, index, this.items, index + 1, this.count - index);
			}
			this.items[index] = value;
			this.count++;
		}
		
		void System.Collections.IList.Insert(int index, object value)
		{
			this.Insert(index, (ListItem)value);
		}
		
		/// <summary>
		/// Returns a view over the given list, not a copy, so later changes made directly on that
		/// list show through the view.
		/// </summary>
		public static ObjectList ReadOnly(ObjectList list)
		{
			if (list == null)
			{
				throw new ArgumentNullException(Text2.Messages2.A());
			}
			return new ObjectList.ReadOnlyList(list);
		}
		
		/// <summary>
		/// Removes only the first occurrence; a missing value is ignored without error.
		/// </summary>
		public virtual void Remove(ListItem value)
		{
			int num = this.LastIndexOf(value);
			if (num >= 0)
			{
				this.RemoveAt(num);
			}
		}
		
		void System.Collections.IList.Remove(object value)
		{
			this.Remove((ListItem)value);
		}
		
		public virtual void RemoveAt(int index)
		{
			this.CheckIndex(index);
			this.version++;
			// Count is decremented before the comparison, so the shift covers exactly the entries
			// after index. For example, with count 5 and index 1, count becomes 4 and slots 2 to 4
			// move to slots 1 to 3.
			if (index < --this.count)
			{
				Array.Copy(this.items, index + 1, this.items, index, this.count - index);
			}
			// Clears the now-unused last slot so the old entry is not kept in the array.
			this.items[this.count] = default(ListItem);
		}
		
		/// <summary>
		/// For example, with count 10, index 2 and length 3, count becomes 7, the 5 entries from
		/// slot 5 move to slot 2, and slots 7 to 9 are cleared.
		/// </summary>
		public virtual void RemoveRange(int index, int length)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
			}
			if (length < 0)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.bM(), length, Text2.Messages2.aaG());
			}
			if (index + length > this.count)
			{
				throw new ArgumentException(Text2.Messages2.aaI());
			}
			if (length == 0)
			{
				return;
			}
			this.version++;
			this.count -= length;
			if (index < this.count)
			{
				Array.Copy(this.items, index + length, this.items, index, this.count - index);
			}
			Array.Clear(this.items, this.count, length);
		}
		
		public virtual void Reverse()
		{
			if (this.count <= 1)
			{
				return;
			}
			this.version++;
			Array.Reverse(this.items, 0, this.count);
		}
		
		public virtual void Reverse(int index, int length)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
			}
			if (length < 0)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.bM(), length, Text2.Messages2.aaG());
			}
			if (index + length > this.count)
			{
				throw new ArgumentException(Text2.Messages2.aaI());
			}
			// The range is validated first, so bad arguments throw even when there would be
			// nothing to reverse.
			if (length <= 1 || this.count <= 1)
			{
				return;
			}
			this.version++;
			Array.Reverse(this.items, index, length);
		}
		
		public virtual void Sort()
		{
			if (this.count <= 1)
			{
				return;
			}
			this.version++;
			// Uses the default comparison of ListItem over the live slots only.
			Array.Sort<ListItem>(this.items, 0, this.count);
		}
		
		public virtual void Sort(System.Collections.IComparer comparer)
		{
			if (this.count <= 1)
			{
				return;
			}
			this.version++;
			Array.Sort(this.items, 0, this.count, comparer);
		}
		
		public virtual void Sort(int index, int length, System.Collections.IComparer comparer)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
			}
			if (length < 0)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.bM(), length, Text2.Messages2.aaG());
			}
			if (index + length > this.count)
			{
				throw new ArgumentException(Text2.Messages2.aaI());
			}
			if (length <= 1 || this.count <= 1)
			{
				return;
			}
			this.version++;
			Array.Sort(this.items, index, length, comparer);
		}
		
		/// <summary>
		/// The wrapper locks on the given list's SyncRoot, so it shares a lock with any other
		/// wrapper built from the same list.
		/// </summary>
		public static ObjectList Synchronized(ObjectList list)
		{
			if (list == null)
			{
				throw new ArgumentNullException(Text2.Messages2.A());
			}
			return new ObjectList.SynchronizedList(list);
		}
		
		public virtual ListItem[] ToArray()
		{
			ListItem[] array = new ListItem[this.count];
			Array.Copy(this.items, array, this.count);
			return array;
		}
		
		/// <summary>
		/// On an empty list this goes through SetCapacity(0), so the result is DefaultCapacity
		/// slots, not zero.
		/// </summary>
		public virtual void TrimToSize()
		{
			this.SetCapacity(this.count);
		}
		
		/// <summary>
		/// Rejects a list that already has duplicates. For [a,b,a], at i = 2 the first index of a
		/// is 0, which is below 2, so it throws. Index 0 is never checked because it is always its
		/// own first occurrence. The wrapper shares the given list, so changes made directly on
		/// that list are not checked.
		/// </summary>
		public static ObjectList Unique(ObjectList list)
		{
			if (list == null)
			{
				throw new ArgumentNullException(Text2.Messages2.A());
			}
			for (int i = list.Count - 1; i > 0; i--)
			{
				if (list.LastIndexOf(list[i]) < i)
				{
					throw new ArgumentException(Text2.Messages2.A(), Text2.Messages2.aai());
				}
			}
			return new ObjectList.UniqueList(list);
		}
		
		/// <summary>
		/// Position -1, before the first MoveNext, and position Count, after the last, both fail
		/// here.
		/// </summary>
		private void CheckEnumeratorIndex(int index)
		{
			if (index < 0 || index >= this.count)
			{
				throw new InvalidOperationException(Text2.Messages2.aaJ());
			}
		}
		
		private void CheckVersion(int expectedVersion)
		{
			if (expectedVersion != this.version)
			{
				throw new InvalidOperationException(Text2.Messages2.aaj());
			}
		}
		
		/// <summary>
		/// For example, with array length 10, index 4 and count 7, only 6 slots remain, so it
		/// throws. An index equal to the array length is rejected even when count is 0.
		/// </summary>
		private void ValidateCopyTarget(Array array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException(Text2.Messages2.B());
			}
			if (array.Rank > 1)
			{
				throw new ArgumentException(Text2.Messages2.aaK(), Text2.Messages2.B());
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.b(), index, Text2.Messages2.aaG());
			}
			if (index >= array.Length)
			{
				throw new ArgumentException(Text2.Messages2.aak(), Text2.Messages2.b());
			}
			if (this.count > array.Length - index)
			{
				throw new ArgumentException(Text2.Messages2.aaL(), Text2.Messages2.B());
			}
		}
		
		/// <summary>
		/// Doubles the current size, or starts at DefaultCapacity when the array is empty, but
		/// never gives less than minimum. For example, 16 slots needing 17 grow to 32, and 0 slots
		/// needing 20 grow to 20.
		/// </summary>
		private void EnsureCapacity(int minimum)
		{
			int num = (this.items.Length == 0) ? DefaultCapacity : (this.items.Length * 2);
			if (num < minimum)
			{
				num = minimum;
			}
			this.SetCapacity(num);
		}
		
		private void CheckIndex(int index)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
			}
			if (index >= this.count)
			{
				throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aal());
			}
		}
		
		/// <summary>
		/// Takes the list's version when created. MoveNext, Reset and Current throw once the list
		/// has changed since then.
		/// </summary>
		[Serializable]
		private sealed class Enumerator2 : IUnitEnumerator, System.Collections.IEnumerator
		{
			private readonly ObjectList list;
			
			private readonly int version;
			
			private int position;

			internal Enumerator2(ObjectList list)
			{
				this.list = list;
				this.version = list.version;
				this.position = -1;
			}

			public ListItem Current
			{
				get
				{
					// The index is checked before the version, so reading Current before MoveNext
					// or after the end reports a position error even when the list has also
					// changed.
					this.list.CheckEnumeratorIndex(this.position);
					this.list.CheckVersion(this.version);
					return this.list[this.position];
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					return this.Current;
				}
			}

			/// <summary>
			/// The version is checked before advancing. When MoveNext returns false, position stays
			/// at Count, so Current then throws.
			/// </summary>
			public bool MoveNext()
			{
				this.list.CheckVersion(this.version);
				int num = this.position + 1;
				this.position = num;
				return num < this.list.Count;
			}

			public void Reset()
			{
				this.list.CheckVersion(this.version);
				this.position = -1;
			}
		}
		
		/// <summary>
		/// Each mutating member throws NotSupportedException; reads are forwarded to the wrapped
		/// list. The wrapper's own items and count are never set.
		/// </summary>
		[Serializable]
		private sealed class ReadOnlyList : ObjectList
		{
			private ObjectList list;

			internal ReadOnlyList(ObjectList list) : base(ObjectList.Marker.None)
			{
				this.list = list;
			}
			
			protected override ListItem[] GetItems()
			{
				return this.list.GetItems();
			}
			
			public override int GetCapacity()
			{
				return this.list.GetCapacity();
			}
			
			public override void SetCapacity(int capacity)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}

			public override int Count
			{
				get
				{
					return this.list.Count;
				}
			}

			public override bool IsFixedSize
			{
				get
				{
					return true;
				}
			}
			
			public override bool IsReadOnly
			{
				get
				{
					return true;
				}
			}
			
			public override bool IsSynchronized
			{
				get
				{
					return this.list.IsSynchronized;
				}
			}
			
			public override bool IsUnique()
			{
				return this.list.IsUnique();
			}
			
			public override ListItem this[int index]
			{
				get
				{
					return this.list[index];
				}
			}
			
			public override void SetString(int index, ListItem value)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}

			public override object SyncRoot
			{
				get
				{
					return this.list.SyncRoot;
				}
			}
			
			public override int IndexOf(ListItem value)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void AddRange(ObjectList source)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void AddRange(ListItem[] source)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override int BinarySearch(ListItem value)
			{
				return this.list.BinarySearch(value);
			}
			
			public override void Clear()
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			/// <summary>
			/// Wraps a clone of the inner list so the copy stays read-only, whereas Duplicate hands
			/// back a writable plain list.
			/// </summary>
			public override object Clone()
			{
				return new ObjectList.ReadOnlyList((ObjectList)this.list.Clone());
			}
			
			public override ObjectList Duplicate()
			{
				return this.list.Duplicate();
			}
			
			public override void CopyTo(ListItem[] array)
			{
				this.list.CopyTo(array);
			}
			
			public override void CopyTo(ListItem[] array, int index)
			{
				this.list.CopyTo(array, index);
			}
			
			/// <summary>
			/// Returns the inner list's enumerator, so direct changes to the wrapped list still
			/// invalidate it.
			/// </summary>
			public override IUnitEnumerator GetEnumerator()
			{
				return this.list.GetEnumerator();
			}
			
			public override int LastIndexOf(ListItem value)
			{
				return this.list.LastIndexOf(value);
			}
			
			public override void Insert(int index, ListItem value)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void Remove(ListItem value)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void RemoveAt(int index)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void RemoveRange(int index, int length)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void Reverse()
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void Reverse(int index, int length)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void Sort()
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void Sort(System.Collections.IComparer comparer)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override void Sort(int index, int length, System.Collections.IComparer comparer)
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
			
			public override ListItem[] ToArray()
			{
				return this.list.ToArray();
			}
			
			public override void TrimToSize()
			{
				throw new NotSupportedException(Text2.Messages2.aEa());
			}
		}
		
		/// <summary>
		/// Takes the lock on each forwarded call. IsFixedSize, IsReadOnly and IsUnique read the
		/// inner list without locking.
		/// </summary>
		[Serializable]
		private sealed class SynchronizedList : ObjectList
		{
			private ObjectList list;

			private object syncRoot;

			internal SynchronizedList(ObjectList list) : base(ObjectList.Marker.None)
			{
				// Taken from the wrapped list once, so wrapping a wrapper reuses the same lock
				// object instead of adding a new one.
				this.syncRoot = list.SyncRoot;
				this.list = list;
			}
			
			protected override ListItem[] GetItems()
			{
				ListItem[] array;
				lock (this.syncRoot)
				{
					array = this.list.GetItems();
				}
				return array;
			}
			
			public override int GetCapacity()
			{
				int num;
				lock (this.syncRoot)
				{
					num = this.list.GetCapacity();
				}
				return num;
			}
			
			public override void SetCapacity(int capacity)
			{
				lock (this.syncRoot)
				{
					this.list.SetCapacity(capacity);
				}
			}

			public override int Count
			{
				get
				{
					int count;
					lock (this.syncRoot)
					{
						count = this.list.Count;
					}
					return count;
				}
			}

			public override bool IsFixedSize
			{
				get
				{
					return this.list.IsFixedSize;
				}
			}
			
			public override bool IsReadOnly
			{
				get
				{
					return this.list.IsReadOnly;
				}
			}
			
			public override bool IsSynchronized
			{
				get
				{
					return true;
				}
			}
			
			public override bool IsUnique()
			{
				return this.list.IsUnique();
			}
			
			public override ListItem this[int index]
			{
				get
				{
					ListItem result;
					lock (this.syncRoot)
					{
						result = this.list[index];
					}
					return result;
				}
			}
			
			public override void SetString(int index, ListItem value)
			{
				lock (this.syncRoot)
				{
					this.list.SetString(index, value);
				}
			}

			public override object SyncRoot
			{
				get
				{
					return this.syncRoot;
				}
			}
			
			public override int IndexOf(ListItem value)
			{
				int result;
				lock (this.syncRoot)
				{
					result = this.list.IndexOf(value);
				}
				return result;
			}
			
			public override void AddRange(ObjectList source)
			{
				lock (this.syncRoot)
				{
					this.list.AddRange(source);
				}
			}
			
			public override void AddRange(ListItem[] source)
			{
				lock (this.syncRoot)
				{
					this.list.AddRange(source);
				}
			}
			
			public override int BinarySearch(ListItem value)
			{
				int result;
				lock (this.syncRoot)
				{
					result = this.list.BinarySearch(value);
				}
				return result;
			}
			
			public override void Clear()
			{
				lock (this.syncRoot)
				{
					this.list.Clear();
				}
			}
			
			/// <summary>
			/// The new wrapper locks on the clone's own SyncRoot, not on this wrapper's lock.
			/// </summary>
			public override object Clone()
			{
				object result;
				lock (this.syncRoot)
				{
					result = new ObjectList.SynchronizedList((ObjectList)this.list.Clone());
				}
				return result;
			}
			
			public override ObjectList Duplicate()
			{
				ObjectList result;
				lock (this.syncRoot)
				{
					result = this.list.Duplicate();
				}
				return result;
			}
			
			public override void CopyTo(ListItem[] array)
			{
				lock (this.syncRoot)
				{
					this.list.CopyTo(array);
				}
			}

			public override void CopyTo(ListItem[] array, int index)
			{
				lock (this.syncRoot)
				{
					this.list.CopyTo(array, index);
				}
			}
			
			/// <summary>
			/// The lock covers only creating the enumerator; the iteration that follows runs
			/// outside it.
			/// </summary>
			public override IUnitEnumerator GetEnumerator()
			{
				IUnitEnumerator enumerator;
				lock (this.syncRoot)
				{
					enumerator = this.list.GetEnumerator();
				}
				return enumerator;
			}
			
			public override int LastIndexOf(ListItem value)
			{
				int result;
				lock (this.syncRoot)
				{
					result = this.list.LastIndexOf(value);
				}
				return result;
			}
			
			public override void Insert(int index, ListItem value)
			{
				lock (this.syncRoot)
				{
					this.list.Insert(index, value);
				}
			}

			public override void Remove(ListItem value)
			{
				lock (this.syncRoot)
				{
					this.list.Remove(value);
				}
			}
			
			public override void RemoveAt(int index)
			{
				lock (this.syncRoot)
				{
					this.list.RemoveAt(index);
				}
			}
			
			public override void RemoveRange(int index, int length)
			{
				lock (this.syncRoot)
				{
					this.list.RemoveRange(index, length);
				}
			}
			
			public override void Reverse()
			{
				lock (this.syncRoot)
				{
					this.list.Reverse();
				}
			}
			
			public override void Reverse(int index, int length)
			{
				lock (this.syncRoot)
				{
					this.list.Reverse(index, length);
				}
			}
			
			public override void Sort()
			{
				lock (this.syncRoot)
				{
					this.list.Sort();
				}
			}
			
			public override void Sort(System.Collections.IComparer comparer)
			{
				lock (this.syncRoot)
				{
					this.list.Sort(comparer);
				}
			}
			
			public override void Sort(int index, int length, System.Collections.IComparer comparer)
			{
				lock (this.syncRoot)
				{
					this.list.Sort(index, length, comparer);
				}
			}
			
			public override ListItem[] ToArray()
			{
				ListItem[] result;
				lock (this.syncRoot)
				{
					result = this.list.ToArray();
				}
				return result;
			}
			
			public override void TrimToSize()
			{
				lock (this.syncRoot)
				{
					this.list.TrimToSize();
				}
			}
		}
		
		/// <summary>
		/// Checks every add, insert and replace against the current contents before forwarding it;
		/// removals, sorting and reversing pass straight through.
		/// </summary>
		[Serializable]
		private sealed class UniqueList : ObjectList
		{
			private ObjectList list;

			internal UniqueList(ObjectList list) : base(ObjectList.Marker.None)
			{
				this.list = list;
			}
			
			protected override ListItem[] GetItems()
			{
				return this.list.GetItems();
			}
			
			public override int GetCapacity()
			{
				return this.list.GetCapacity();
			}
			
			public override void SetCapacity(int capacity)
			{
				this.list.SetCapacity(capacity);
			}

			public override int Count
			{
				get
				{
					return this.list.Count;
				}
			}

			public override bool IsFixedSize
			{
				get
				{
					return this.list.IsFixedSize;
				}
			}
			
			public override bool IsReadOnly
			{
				get
				{
					return this.list.IsReadOnly;
				}
			}
			
			public override bool IsSynchronized
			{
				get
				{
					return this.list.IsSynchronized;
				}
			}
			
			public override bool IsUnique()
			{
				return true;
			}
			
			public override ListItem this[int index]
			{
				get
				{
					return this.list[index];
				}
			}
			
			/// <summary>
			/// Allows writing a value that is absent, or the value the slot already holds. For
			/// [a,b], SetString(0,a) passes, but SetString(1,a) throws because a is found at 0.
			/// </summary>
			public override void SetString(int index, ListItem value)
			{
				this.EnsureUniqueAt(index, value);
				this.list.SetString(index, value);
			}

			public override object SyncRoot
			{
				get
				{
					return this.list.SyncRoot;
				}
			}
			
			/// <summary>
			/// Checks first, so a duplicate throws before the inner append changes anything.
			/// </summary>
			public override int IndexOf(ListItem value)
			{
				this.EnsureNotContained(value);
				return this.list.IndexOf(value);
			}
			
			public override void AddRange(ObjectList source)
			{
				// Every item is checked before any is added, so a clash with existing contents or
				// with an earlier item of the batch leaves the list unchanged.
				int index = 0;
				foreach (ListItem current in source)
				{
					this.EnsureNotContained(current);
					// LastIndexOf returns the first occurrence in the batch. For [x,y,x], the
					// third item finds x at 0, which is below its position 2, so the batch is
					// refused.
					if (source.LastIndexOf(current) < index++)
					{
						throw new NotSupportedException(Text2.Messages2.aEB());
					}
				}
				this.list.AddRange(source);
			}
			
			public override void AddRange(ListItem[] source)
			{
				int index = 0;
				foreach (ListItem current in source)
				{
					this.EnsureNotContained(current);
					// Searches the whole array, not only the items visited so far, but the
					// first-occurrence comparison still catches any repeat.
					if (Array.IndexOf(source, current) < index++)
					{
						throw new NotSupportedException(Text2.Messages2.aEB());
					}
				}
				this.list.AddRange(source);
			}
			
			public override int BinarySearch(ListItem value)
			{
				return this.list.BinarySearch(value);
			}
			
			public override void Clear()
			{
				this.list.Clear();
			}
			
			public override object Clone()
			{
				return new ObjectList.UniqueList((ObjectList)this.list.Clone());
			}
			
			public override ObjectList Duplicate()
			{
				return this.list.Duplicate();
			}
			
			public override void CopyTo(ListItem[] array)
			{
				this.list.CopyTo(array);
			}
			
			public override void CopyTo(ListItem[] array, int index)
			{
				this.list.CopyTo(array, index);
			}
			
			public override IUnitEnumerator GetEnumerator()
			{
				return this.list.GetEnumerator();
			}
			
			public override int LastIndexOf(ListItem value)
			{
				return this.list.LastIndexOf(value);
			}
			
			/// <summary>
			/// Only the value is checked here; an out-of-range index is still rejected by the inner
			/// Insert.
			/// </summary>
			public override void Insert(int index, ListItem value)
			{
				this.EnsureNotContained(value);
				this.list.Insert(index, value);
			}
			
			public override void Remove(ListItem value)
			{
				this.list.Remove(value);
			}
			
			public override void RemoveAt(int index)
			{
				this.list.RemoveAt(index);
			}
			
			public override void RemoveRange(int index, int length)
			{
				this.list.RemoveRange(index, length);
			}
			
			public override void Reverse()
			{
				this.list.Reverse();
			}
			
			public override void Reverse(int index, int length)
			{
				this.list.Reverse(index, length);
			}
			
			public override void Sort()
			{
				this.list.Sort();
			}
			
			public override void Sort(System.Collections.IComparer comparer)
			{
				this.list.Sort(comparer);
			}
			
			public override void Sort(int index, int length, System.Collections.IComparer comparer)
			{
				this.list.Sort(index, length, comparer);
			}
			
			public override ListItem[] ToArray()
			{
				return this.list.ToArray();
			}
			
			public override void TrimToSize()
			{
				this.list.TrimToSize();
			}
			
			/// <summary>
			/// Calls this wrapper's LastIndexOf, which forwards to the inner list.
			/// </summary>
			private void EnsureNotContained(ListItem value)
			{
				if (this.LastIndexOf(value) >= 0)
				{
					throw new NotSupportedException(Text2.Messages2.aEB());
				}
			}
			
			private void EnsureUniqueAt(int index, ListItem value)
			{
				int num = this.LastIndexOf(value);
				if (num >= 0 && num != index)
				{
					throw new NotSupportedException(Text2.Messages2.aEB());
				}
			}
		}
		
		/// <summary>
		/// Serves only to select the private constructor that allocates no array.
		/// </summary>
		private enum Marker : int
		{
			None = 0,
		}
	}
}

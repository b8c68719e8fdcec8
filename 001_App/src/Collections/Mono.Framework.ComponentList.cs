/*
 * Holds Common2.AreaRect values in an array whose first count slots are live, grows it by
 * doubling, and bumps a version number on every change so that enumerators fail once the list
 * under them changes. Three private wrappers follow one pattern: the static ReadOnly, Synchronized
 * and Unique factories build them over another list, and each routes its members to that list
 * after adding a NotSupportedException, a Monitor lock around the call, or a duplicate check.
 * IndexOf appends, and LastIndexOf returns the first match; Contains, Remove and the IList members
 * are built on these two.
 */
using System;
using System.Collections;

namespace Collections
{
	/// <summary>
	/// ComponentList is a growable, array-backed list of area rectangles.
	/// </summary>
	[Serializable]
	public class ComponentList : App.Threading.IPairCollectionList, Commands.IPairCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable, System.ICloneable
	{
		/// <summary>
		/// Marker argument that selects the private constructor, which allocates no array; the
		/// wrappers use it because they route their members to the list they wrap.
		/// </summary>
		private enum CtorTag
		{
			Marker,
		}

		/// <summary>
		/// Start size for the no-argument constructor, the first size when growing from an empty
		/// array, and the size SetCapacity(0) allocates.
		/// </summary>
		private const int DefaultCapacity = 16;

		/// <summary>
		/// Slots 0 to count - 1 hold the elements; removing and clearing reset the slots past count
		/// to default so that the array keeps no stale values there.
		/// </summary>
		private Common2.AreaRect[] items;
		private int count;
		/// <summary>
		/// Incremented by every change; enumerators copy it and compare it on each step. It is not
		/// serialized, so a deserialized list starts at 0.
		/// </summary>
		[System.NonSerialized]
		private int version;

		// Constructors
		private ComponentList(CtorTag tag)
		{
		}

		public ComponentList()
		{
			items = new Common2.AreaRect[DefaultCapacity];
		}

		/// <summary>
		/// A capacity of 0 here gives a zero-length array, unlike SetCapacity(0); the first append
		/// then grows it to 16 through EnsureCapacity.
		/// </summary>
		public ComponentList(int capacity)
		{
			if (capacity < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.a(), (object)capacity, Text2.Messages2.aaG());
			}

			items = new Common2.AreaRect[capacity];
		}

		public ComponentList(ComponentList list)
		{
			if (list == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.A());
			}

			// The array is sized exactly to the source, so AddRange copies without growing.
			items = new Common2.AreaRect[list.Count];
			this.AddRange(list);
		}

		public ComponentList(Common2.AreaRect[] array)
		{
			if (array == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.B());
			}

			items = new Common2.AreaRect[array.Length];
			this.AddRange(array);
		}

		// Properties
		protected virtual Common2.AreaRect[] GetItemArray()
		{
			return items;
		}

		public virtual int GetCapacity()
		{
			return items.Length;
		}

		/// <summary>
		/// Reallocates and copies only the live elements. A capacity below count throws, and an
		/// unchanged capacity returns without allocating.
		/// </summary>
		public virtual void SetCapacity(int capacity)
		{
			if (capacity == items.Length)
			{
				return;
			}

			if (capacity < count)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.f(), (object)capacity, Text2.Messages2.aag());
			}

			// count must be 0 here because capacity < count was rejected above, so nothing is
			// copied, and the list gets a fresh 16-slot array instead of an empty one.
			if (capacity == 0)
			{
				items = new Common2.AreaRect[DefaultCapacity];
				return;
			}

			Common2.AreaRect[] newItems = new Common2.AreaRect[capacity];
			// Example: count 3 and capacity 40 give a 40-slot array whose first 3 slots are
			// copied.
			System.Array.Copy((System.Array)items, (System.Array)newItems, count);
			items = newItems;
		}

		public virtual int Count
		{
			get
			{
				return count;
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

		/// <summary>
		/// Getter only; writes go through SetPairAt, which the IList indexer setter also calls, so
		/// the version is bumped on either path.
		/// </summary>
		public virtual Common2.AreaRect this[int index]
		{
			get
			{
				this.CheckIndex(index);
				return items[index];
			}
		}

		public virtual void SetPairAt(int index, Common2.AreaRect value)
		{
			this.CheckIndex(index);
			// Bumped even when the same value is stored again, so any enumerator in progress
			// throws on its next step.
			version++;
			items[index] = value;
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				return this[index];
			}

			set
			{
				this.SetPairAt(index, (Common2.AreaRect)value);
			}
		}

		public virtual object SyncRoot
		{
			get
			{
				return this;
			}
		}

		// List methods
		public virtual int IndexOf(Common2.AreaRect value)
		{
			// Appends value and returns its position, growing first when the array is full.
			// Example: count 5 in 16 slots stores the value at slot 5, sets count to 6 and returns
			// 5.
			if (count == items.Length)
			{
				this.EnsureCapacity(count + 1);
			}

			version++;
			items[count] = value;
			int index;
			// index keeps the old count, which is the slot just written.
			count = (index = count) + 1;
			return index;
		}

		/// <summary>
		/// The cast throws for a value that is not a Common2.AreaRect.
		/// </summary>
		int System.Collections.IList.Add(object value)
		{
			return this.IndexOf((Common2.AreaRect)value);
		}

		public virtual void AddRange(ComponentList list)
		{
			if (list == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.A());
			}

			if (list.Count == 0)
			{
				return;
			}

			// Grows only when the combined count would not fit; EnsureCapacity at least doubles
			// the size, so repeated appends rarely reallocate.
			if (count + list.Count > items.Length)
			{
				this.EnsureCapacity(count + list.Count);
			}

			version++;
			// Reads the source's backing array through GetItemArray, so for a wrapper source the
			// copy comes from the array of the list it wraps.
			System.Array.Copy((System.Array)list.GetItemArray(), 0, (System.Array)items, count, list.Count);
			count += list.Count;
		}

		public virtual void AddRange(Common2.AreaRect[] array)
		{
			if (array == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.B());
			}

			if (array.Length == 0)
			{
				return;
			}

			if (count + array.Length > items.Length)
			{
				this.EnsureCapacity(count + array.Length);
			}

			version++;
			System.Array.Copy((System.Array)array, 0, (System.Array)items, count, array.Length);
			count += array.Length;
		}

		/// <summary>
		/// Searches only slots 0 to count - 1 with the default comparer. The result is meaningful
		/// only when that range is sorted, and a missing value gives a negative number, as
		/// Array.BinarySearch does.
		/// </summary>
		public virtual int BinarySearch(Common2.AreaRect value)
		{
			return System.Array.BinarySearch<Common2.AreaRect>(items, 0, count, value);
		}

		public virtual void Clear()
		{
			// An empty list returns early and leaves the version unchanged, so its enumerators
			// stay valid.
			if (count == 0)
			{
				return;
			}

			version++;
			// Clears only the live slots and keeps the capacity.
			System.Array.Clear((System.Array)items, 0, count);
			count = 0;
		}

		public virtual object Clone()
		{
			// The copy gets a capacity equal to count, which is a zero-length array when the list
			// is empty, plus the same version; its elements go into a separate array.
			ComponentList copy = new ComponentList(count);
			System.Array.Copy((System.Array)items, 0, (System.Array)copy.items, 0, count);
			copy.count = count;
			copy.version = version;
			return copy;
		}

		/// <summary>
		/// True when LastIndexOf finds any match.
		/// </summary>
		public bool Contains(Common2.AreaRect value)
		{
			return this.LastIndexOf(value) >= 0;
		}

		bool System.Collections.IList.Contains(object value)
		{
			return this.Contains((Common2.AreaRect)value);
		}

		public virtual void CopyTo(Common2.AreaRect[] array)
		{
			// Validation runs before copying, so a target that is too small throws without
			// anything being written. A zero-length target is rejected even for an empty list,
			// because arrayIndex must be below array.Length.
			this.CheckTargetArray((System.Array)array, 0);
			System.Array.Copy((System.Array)items, (System.Array)array, count);
		}

		public virtual void CopyTo(Common2.AreaRect[] array, int arrayIndex)
		{
			this.CheckTargetArray((System.Array)array, arrayIndex);
			System.Array.Copy((System.Array)items, 0, (System.Array)array, arrayIndex, count);
		}

		void System.Collections.ICollection.CopyTo(System.Array array, int arrayIndex)
		{
			// Checks the untyped array first; the cast to Common2.AreaRect[] then throws if the
			// array is not of that type.
			this.CheckTargetArray(array, arrayIndex);
			this.CopyTo((Common2.AreaRect[])array, arrayIndex);
		}

		public virtual Commands.IPairEnumerator GetEnumerator()
		{
			// The enumerator records the current version, so any later change through this list
			// makes its MoveNext, Reset and Current throw.
			return new ComponentListEnumerator(this);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The double cast works because the object returned is a ComponentListEnumerator,
			// which implements IEnumerator.
			return (System.Collections.IEnumerator)(object)GetEnumerator();
		}

		public virtual int LastIndexOf(Common2.AreaRect value)
		{
			// Scans slots 0 to count - 1 from the front with Array.IndexOf, so despite the name it
			// returns the first match, or -1 when there is none.
			return System.Array.IndexOf<Common2.AreaRect>(items, value, 0, count);
		}

		int System.Collections.IList.IndexOf(object value)
		{
			// The IList IndexOf maps to the search, not to the appending IndexOf above.
			return this.LastIndexOf((Common2.AreaRect)value);
		}

		public virtual void Insert(int index, Common2.AreaRect value)
		{
			// index may equal count, which appends; any index outside 0 to count throws before the
			// list changes.
			if (index < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.aaH(), (object)index, Text2.Messages2.aaG());
			}

			if (index > count)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.aaH(), (object)index, Text2.Messages2.aah());
			}

			if (count == items.Length)
			{
				this.EnsureCapacity(count + 1);
			}

			version++;

			// Shifts the tail right by one slot. Example: with count 4 and index 1, slots 1 to 3
			// move into 2 to 4, slot 1 is written, and count becomes 5.
			if (index < count)
			{
				System.Array.Copy((System.Array)items, index, (System.Array)items, index + 1, count - index);
			}

			items[index] = value;
			count++;
		}

		void System.Collections.IList.Insert(int index, object value)
		{
			this.Insert(index, (Common2.AreaRect)value);
		}

		/// <summary>
		/// The wrapper holds the same list object, so changes made through the original stay
		/// visible through it.
		/// </summary>
		public static ComponentList ReadOnly(ComponentList list)
		{
			if (list == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.A());
			}

			return new ReadOnlyComponentList(list);
		}

		public virtual void Remove(Common2.AreaRect value)
		{
			// Only the first match is removed; a missing value leaves both the list and its
			// version unchanged.
			int index = this.LastIndexOf(value);

			if (index >= 0)
			{
				RemoveAt(index);
			}
		}

		void System.Collections.IList.Remove(object value)
		{
			this.Remove((Common2.AreaRect)value);
		}

		public virtual void RemoveAt(int index)
		{
			this.CheckIndex(index);
			version++;

			// count is decremented inside the test. Example: with count 5 and index 2, count
			// becomes 4, slots 3 and 4 move down to 2 and 3, and slot 4 is then reset to default.
			if (index < (count = count - 1))
			{
				System.Array.Copy((System.Array)items, index + 1, (System.Array)items, index, count - index);
			}

			items[count] = default(Common2.AreaRect);
		}

		public virtual void RemoveRange(int index, int length)
		{
			if (index < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.aaH(), (object)index, Text2.Messages2.aaG());
			}

			if (length < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.bM(), (object)length, Text2.Messages2.aaG());
			}

			// The range must end at or before count. This runs before the length-0 return, so an
			// out-of-range empty range still throws.
			if (index + length > count)
			{
				throw new System.ArgumentException(Text2.Messages2.aaI());
			}

			if (length == 0)
			{
				return;
			}

			version++;
			// Example: with count 10, RemoveRange(2, 3) sets count to 7, moves slots 5 to 9 into 2
			// to 6, and clears slots 7 to 9.
			count -= length;

			if (index < count)
			{
				System.Array.Copy((System.Array)items, index + length, (System.Array)items, index, count - index);
			}

			System.Array.Clear((System.Array)items, count, length);
		}

		public virtual void Reverse()
		{
			// Zero or one element needs no reordering, so the version is not bumped and
			// enumerators stay valid.
			if (count <= 1)
			{
				return;
			}

			version++;
			System.Array.Reverse((System.Array)items, 0, count);
		}

		public virtual void Reverse(int index, int length)
		{
			if (index < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.aaH(), (object)index, Text2.Messages2.aaG());
			}

			if (length < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.bM(), (object)length, Text2.Messages2.aaG());
			}

			if (index + length > count)
			{
				throw new System.ArgumentException(Text2.Messages2.aaI());
			}

			// The argument checks run first; a range of 0 or 1 elements then returns without a
			// version bump.
			if (length <= 1 || count <= 1)
			{
				return;
			}

			version++;
			System.Array.Reverse((System.Array)items, index, length);
		}

		public virtual void Sort()
		{
			if (count <= 1)
			{
				return;
			}

			version++;
			// Sorts only the live slots with the default comparer for Common2.AreaRect; Array.Sort
			// throws InvalidOperationException when the type has no default ordering.
			System.Array.Sort<Common2.AreaRect>(items, 0, count);
		}

		public virtual void Sort(System.Collections.IComparer comparer)
		{
			if (count <= 1)
			{
				return;
			}

			version++;
			// comparer goes to Array.Sort unchanged; a null comparer makes that overload use each
			// element's own IComparable ordering.
			System.Array.Sort((System.Array)items, 0, count, comparer);
		}

		public virtual void Sort(int index, int length, System.Collections.IComparer comparer)
		{
			if (index < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.aaH(), (object)index, Text2.Messages2.aaG());
			}

			if (length < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.bM(), (object)length, Text2.Messages2.aaG());
			}

			if (index + length > count)
			{
				throw new System.ArgumentException(Text2.Messages2.aaI());
			}

			if (length <= 1 || count <= 1)
			{
				return;
			}

			version++;
			System.Array.Sort((System.Array)items, index, length, comparer);
		}

		public static ComponentList Synchronized(ComponentList list)
		{
			if (list == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.A());
			}

			// The wrapper locks on list.SyncRoot, which for a plain list is the list itself, so
			// code that locks SyncRoot shares the same lock.
			return new SynchronizedComponentList(list);
		}

		public virtual Common2.AreaRect[] ToArray()
		{
			// Exact-length copy that later changes to the list do not affect.
			Common2.AreaRect[] array = new Common2.AreaRect[count];
			System.Array.Copy((System.Array)items, (System.Array)array, count);
			return array;
		}

		public virtual void TrimToSize()
		{
			// On an empty list SetCapacity(0) leaves 16 slots, not 0.
			this.SetCapacity(count);
		}

		public static ComponentList Unique(ComponentList list)
		{
			if (list == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.A());
			}

			// Walks back to index 1. LastIndexOf returns the first match, so a first position
			// below index means an earlier duplicate. Example: [p, q, p] fails at index 2 because
			// p is first found at 0. Index 0 needs no check.
			for (int index = list.Count - 1; index > 0; index--)
			{
				if (list.LastIndexOf(list[index]) < index)
				{
					throw new System.ArgumentException(Text2.Messages2.A(), Text2.Messages2.aai());
				}
			}

			return new UniqueComponentList(list);
		}

		// Non-interface helper methods
		private void CheckCurrentIndex(int index)
		{
			// Covers Current before the first MoveNext, when index is -1, and after MoveNext has
			// returned false.
			if (index < 0 || index >= count)
			{
				throw new System.InvalidOperationException(Text2.Messages2.aaJ());
			}
		}

		private void CheckVersion(int expectedVersion)
		{
			// Fails once the list has changed since the enumerator was created.
			if (expectedVersion != version)
			{
				throw new System.InvalidOperationException(Text2.Messages2.aaj());
			}
		}

		private void CheckTargetArray(System.Array array, int arrayIndex)
		{
			// The checks run in order: null, rank above 1, negative offset, offset at or past the
			// end, then room. Example: a 10-slot target at offset 7 has room for 3, so count 4
			// throws.
			if ((object)array == null)
			{
				throw new System.ArgumentNullException(Text2.Messages2.B());
			}

			if (array.Rank > 1)
			{
				throw new System.ArgumentException(Text2.Messages2.aaK(), Text2.Messages2.B());
			}

			if (arrayIndex < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.b(), (object)arrayIndex, Text2.Messages2.aaG());
			}

			if (arrayIndex >= array.Length)
			{
				throw new System.ArgumentException(Text2.Messages2.aak(), Text2.Messages2.b());
			}

			if (count > array.Length - arrayIndex)
			{
				throw new System.ArgumentException(Text2.Messages2.aaL(), Text2.Messages2.B());
			}
		}

		// Private helper methods
		private void EnsureCapacity(int minimum)
		{
			// Doubles the current size, or starts at 16 when the array is empty, and uses minimum
			// when that is larger. Example: 16 slots with minimum 17 give 32; 16 slots with
			// minimum 40 give 40.
			int capacity = items.Length == 0 ? DefaultCapacity : items.Length * 2;

			if (capacity < minimum)
			{
				capacity = minimum;
			}

			this.SetCapacity(capacity);
		}

		private void CheckIndex(int index)
		{
			// Valid indices are 0 to count - 1, so an empty list rejects every index.
			if (index < 0)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.aaH(), (object)index, Text2.Messages2.aaG());
			}

			if (index >= count)
			{
				throw new System.ArgumentOutOfRangeException(Text2.Messages2.aaH(), (object)index, Text2.Messages2.aal());
			}
		}

		[Serializable]
		private sealed class ComponentListEnumerator : Commands.IPairEnumerator, System.Collections.IEnumerator
		{
			/// <summary>
			/// Holds the list and its version at creation; index starts at -1, before the first
			/// element.
			/// </summary>
			private readonly ComponentList list;
			private readonly int version;
			private int index;

			internal ComponentListEnumerator(ComponentList list)
			{
				this.list = list;
				version = list.version;
				index = -1;
			}

			public Common2.AreaRect Current
			{
				get
				{
					list.CheckCurrentIndex(index);
					list.CheckVersion(version);
					// The index check comes first, so reading past the end reports the index error
					// even if the list has also changed.
					return list[index];
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					return (object)Current;
				}
			}

			public bool MoveNext()
			{
				list.CheckVersion(version);
				// The version check runs before the step. index keeps rising past the end, and
				// every call after that returns false.
				return (index = index + 1) < list.Count;
			}

			public void Reset()
			{
				list.CheckVersion(version);
				index = -1;
			}
		}

		/// <summary>
		/// Read-only view: reads, searches, copies and enumeration forward to inner. Every member
		/// that would change the list throws NotSupportedException, including SetCapacity and
		/// TrimToSize.
		/// </summary>
		[Serializable]
		private sealed class ReadOnlyComponentList : ComponentList
		{
			private ComponentList inner;

			internal ReadOnlyComponentList(ComponentList list) : base(CtorTag.Marker)
			{
				inner = list;
			}

			protected override Common2.AreaRect[] GetItemArray()
			{
				return inner.GetItemArray();
			}

			public override int GetCapacity()
			{
				return inner.GetCapacity();
			}

			public override void SetCapacity(int capacity)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override int Count
			{
				get
				{
					return inner.Count;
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
					return inner.IsSynchronized;
				}
			}

			public override bool IsUnique()
			{
				return inner.IsUnique();
			}

			public override Common2.AreaRect this[int index]
			{
				get
				{
					return inner[index];
				}
			}

			public override void SetPairAt(int index, Common2.AreaRect value)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override object SyncRoot
			{
				get
				{
					return inner.SyncRoot;
				}
			}

			// List methods
			public override int IndexOf(Common2.AreaRect value)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void AddRange(ComponentList list)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void AddRange(Common2.AreaRect[] array)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override int BinarySearch(Common2.AreaRect value)
			{
				return inner.BinarySearch(value);
			}

			public override void Clear()
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override object Clone()
			{
				// The clone is a new read-only view over a copy of inner, so later changes to
				// inner do not show in it.
				return new ReadOnlyComponentList((ComponentList)inner.Clone());
			}

			public override void CopyTo(Common2.AreaRect[] array)
			{
				inner.CopyTo(array);
			}

			public override void CopyTo(Common2.AreaRect[] array, int arrayIndex)
			{
				inner.CopyTo(array, arrayIndex);
			}

			public override Commands.IPairEnumerator GetEnumerator()
			{
				// Returns inner's enumerator, so changes made through the original list make it
				// throw.
				return inner.GetEnumerator();
			}

			public override int LastIndexOf(Common2.AreaRect value)
			{
				return inner.LastIndexOf(value);
			}

			public override void Insert(int index, Common2.AreaRect value)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void Remove(Common2.AreaRect value)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void RemoveAt(int index)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void RemoveRange(int index, int length)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void Reverse()
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void Reverse(int index, int length)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void Sort()
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void Sort(System.Collections.IComparer comparer)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override void Sort(int index, int length, System.Collections.IComparer comparer)
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}

			public override Common2.AreaRect[] ToArray()
			{
				return inner.ToArray();
			}

			public override void TrimToSize()
			{
				throw new System.NotSupportedException(Text2.Messages2.aEa());
			}
		}

		/// <summary>
		/// Wraps each member in Monitor.Enter and Exit on syncRoot, with Exit in finally so an
		/// exception from inner still releases the lock. Only the call itself is guarded:
		/// GetEnumerator creates the enumerator under the lock, but MoveNext and Current run
		/// without it.
		/// </summary>
		[Serializable]
		private sealed class SynchronizedComponentList : ComponentList
		{
			private ComponentList inner;
			private object syncRoot;

			internal SynchronizedComponentList(ComponentList list) : base(CtorTag.Marker)
			{
				// Taken from list.SyncRoot, so wrapping a wrapper reuses the lock object of the
				// list beneath.
				syncRoot = list.SyncRoot;
				inner = list;
			}

			protected override Common2.AreaRect[] GetItemArray()
			{
				Common2.AreaRect[] result;
				object lockObject;
				// lockObject keeps the object that was entered, so Exit releases that same object.
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					result = inner.GetItemArray();
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}

				return result;
			}

			public override int GetCapacity()
			{
				int result;
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					result = inner.GetCapacity();
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}

				return result;
			}

			public override void SetCapacity(int capacity)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.SetCapacity(capacity);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override int Count
			{
				get
				{
					int result;
					object lockObject;
					System.Threading.Monitor.Enter(lockObject = syncRoot);

					try
					{
						result = inner.Count;
					}
					finally
					{
						System.Threading.Monitor.Exit(lockObject);
					}

					return result;
				}
			}

			public override bool IsFixedSize
			{
				get
				{
					// IsFixedSize and IsReadOnly are read without taking the lock.
					return inner.IsFixedSize;
				}
			}

			public override bool IsReadOnly
			{
				get
				{
					return inner.IsReadOnly;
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
				return inner.IsUnique();
			}

			public override Common2.AreaRect this[int index]
			{
				get
				{
					Common2.AreaRect result;
					object lockObject;
					System.Threading.Monitor.Enter(lockObject = syncRoot);

					try
					{
						result = inner[index];
					}
					finally
					{
						System.Threading.Monitor.Exit(lockObject);
					}

					return result;
				}
			}

			public override void SetPairAt(int index, Common2.AreaRect value)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.SetPairAt(index, value);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override object SyncRoot
			{
				get
				{
					return syncRoot;
				}
			}

			// List methods
			public override int IndexOf(Common2.AreaRect value)
			{
				int result;
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					result = inner.IndexOf(value);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}

				return result;
			}

			public override void AddRange(ComponentList list)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.AddRange(list);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void AddRange(Common2.AreaRect[] array)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.AddRange(array);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override int BinarySearch(Common2.AreaRect value)
			{
				int result;
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					result = inner.BinarySearch(value);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}

				return result;
			}

			public override void Clear()
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.Clear();
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override object Clone()
			{
				object result, lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					// The new wrapper is built on the clone, so it locks on the clone's SyncRoot
					// and not on this wrapper's.
					result = new SynchronizedComponentList((ComponentList)inner.Clone());
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}

				return result;
			}

			public override void CopyTo(Common2.AreaRect[] array)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.CopyTo(array);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void CopyTo(Common2.AreaRect[] array, int arrayIndex)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.CopyTo(array, arrayIndex);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override Commands.IPairEnumerator GetEnumerator()
			{
				Commands.IPairEnumerator result;
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					result = inner.GetEnumerator();
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}

				return result;
			}

			public override int LastIndexOf(Common2.AreaRect value)
			{
				int result;
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					result = inner.LastIndexOf(value);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}

				return result;
			}

			public override void Insert(int index, Common2.AreaRect value)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.Insert(index, value);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void Remove(Common2.AreaRect value)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.Remove(value);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void RemoveAt(int index)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.RemoveAt(index);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void RemoveRange(int index, int length)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.RemoveRange(index, length);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void Reverse()
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.Reverse();
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void Reverse(int index, int length)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.Reverse(index, length);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void Sort()
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.Sort();
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void Sort(System.Collections.IComparer comparer)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.Sort(comparer);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override void Sort(int index, int length, System.Collections.IComparer comparer)
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.Sort(index, length, comparer);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			public override Common2.AreaRect[] ToArray()
			{
				Common2.AreaRect[] result;
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					result = inner.ToArray();
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}

				return result;
			}

			public override void TrimToSize()
			{
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = syncRoot);

				try
				{
					inner.TrimToSize();
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Rejects any add, insert or replacement that would put a value into inner twice, using
		/// the same equality as LastIndexOf; removals, reordering and capacity changes pass to
		/// inner unchanged.
		/// </summary>
		[Serializable]
		private sealed class UniqueComponentList : ComponentList
		{
			private ComponentList inner;

			internal UniqueComponentList(ComponentList list) : base(CtorTag.Marker)
			{
				inner = list;
			}

			protected override Common2.AreaRect[] GetItemArray()
			{
				return inner.GetItemArray();
			}

			public override int GetCapacity()
			{
				return inner.GetCapacity();
			}

			public override void SetCapacity(int capacity)
			{
				inner.SetCapacity(capacity);
			}

			public override int Count
			{
				get
				{
					return inner.Count;
				}
			}

			public override bool IsFixedSize
			{
				get
				{
					return inner.IsFixedSize;
				}
			}

			public override bool IsReadOnly
			{
				get
				{
					return inner.IsReadOnly;
				}
			}

			public override bool IsSynchronized
			{
				get
				{
					return inner.IsSynchronized;
				}
			}

			public override bool IsUnique()
			{
				return true;
			}

			public override Common2.AreaRect this[int index]
			{
				get
				{
					return inner[index];
				}
			}

			public override void SetPairAt(int index, Common2.AreaRect value)
			{
				// Storing a value at the index where it already sits is allowed; a match anywhere
				// else throws before inner changes.
				this.CheckUniqueAt(index, value);
				inner.SetPairAt(index, value);
			}

			public override object SyncRoot
			{
				get
				{
					return inner.SyncRoot;
				}
			}

			// List methods
			public override int IndexOf(Common2.AreaRect value)
			{
				// The value is checked against inner before it is appended.
				this.CheckUnique(value);
				return inner.IndexOf(value);
			}

			public override void AddRange(ComponentList list)
			{
				// Every incoming value is checked, against inner and the values before it in the
				// batch, before anything is added, so a rejected batch leaves inner unchanged.
				int index = 0;
				foreach (Common2.AreaRect value in list)
				{
					this.CheckUnique(value);
					// LastIndexOf returns the first position, so a first position below the
					// current one means the batch repeats this value. Example: [x, y, x] fails at
					// the third item because x is first found at 0.
					if (list.LastIndexOf(value) < index++)
					{
						throw new System.NotSupportedException(Text2.Messages2.aEB());
					}
				}

				inner.AddRange(list);
			}

			public override void AddRange(Common2.AreaRect[] array)
			{
				int index = 0;
				// Same check over the whole batch as the list overload, with Array.IndexOf over
				// the full array to catch repeats within it.
				foreach (Common2.AreaRect value in array)
				{
					this.CheckUnique(value);
					if (System.Array.IndexOf(array, value) < index++)
					{
						throw new System.NotSupportedException(Text2.Messages2.aEB());
					}
				}

				inner.AddRange(array);
			}

			public override int BinarySearch(Common2.AreaRect value)
			{
				return inner.BinarySearch(value);
			}

			public override void Clear()
			{
				inner.Clear();
			}

			public override object Clone()
			{
				return new UniqueComponentList((ComponentList)inner.Clone());
			}

			public override void CopyTo(Common2.AreaRect[] array)
			{
				inner.CopyTo(array);
			}

			public override void CopyTo(Common2.AreaRect[] array, int arrayIndex)
			{
				inner.CopyTo(array, arrayIndex);
			}

			public override Commands.IPairEnumerator GetEnumerator()
			{
				return inner.GetEnumerator();
			}

			public override int LastIndexOf(Common2.AreaRect value)
			{
				return inner.LastIndexOf(value);
			}

			public override void Insert(int index, Common2.AreaRect value)
			{
				// Only an existing match is checked, since inserting creates a new slot.
				this.CheckUnique(value);
				inner.Insert(index, value);
			}

			public override void Remove(Common2.AreaRect value)
			{
				inner.Remove(value);
			}

			public override void RemoveAt(int index)
			{
				inner.RemoveAt(index);
			}

			public override void RemoveRange(int index, int length)
			{
				inner.RemoveRange(index, length);
			}

			public override void Reverse()
			{
				inner.Reverse();
			}

			public override void Reverse(int index, int length)
			{
				inner.Reverse(index, length);
			}

			public override void Sort()
			{
				inner.Sort();
			}

			public override void Sort(System.Collections.IComparer comparer)
			{
				inner.Sort(comparer);
			}

			public override void Sort(int index, int length, System.Collections.IComparer comparer)
			{
				inner.Sort(index, length, comparer);
			}

			public override Common2.AreaRect[] ToArray()
			{
				return inner.ToArray();
			}

			public override void TrimToSize()
			{
				inner.TrimToSize();
			}

			private void CheckUnique(Common2.AreaRect value)
			{
				// Searches inner through the overridden LastIndexOf.
				if (this.LastIndexOf(value) >= 0)
				{
					throw new System.NotSupportedException(Text2.Messages2.aEB());
				}
			}

			private void CheckUniqueAt(int index, Common2.AreaRect value)
			{
				int existing = this.LastIndexOf(value);

				if (existing >= 0 && existing != index)
				{
					throw new System.NotSupportedException(Text2.Messages2.aEB());
				}
			}
		}
	}
}

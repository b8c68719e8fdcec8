/*
 * Keeps int values in a growable array with a separate count of used slots, so the array is
 * usually longer than the list and only the first Count slots hold data. Methods that change
 * contents increment a version number, and enumerators compare it on each step so that changes
 * made during iteration raise InvalidOperationException. The static ReadOnly, Synchronized and
 * Unique factories return nested subclasses that allocate no array and forward to the wrapped
 * list: one throws on every write, one locks the wrapped list's SyncRoot around each call, and one
 * rejects values already present. The untyped IList and ICollection members unbox to int and call
 * the typed methods.
 */
namespace Collections
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization.Formatters;
    using System.Threading;

    /// <summary>
    /// The class works as both the plain list and the base of the three wrappers, which is why
    /// nearly every member is virtual: a wrapper overrides each one to forward to, guard or lock
    /// its inner list.
    /// </summary>
    [Serializable]
    public class IntArrayList : App.Threading.IIntList, Common2.IIntCollection, IList, ICollection, IEnumerable, ICloneable
    {
        /// <summary>
        /// Backing storage; slots from _count up to the array's length are unused and kept at zero
        /// by the removal methods. It stays null in wrappers built through the marker constructor.
        /// </summary>
        private int[] _items;
        /// <summary>
        /// Number of used slots at the front of _items; every bounds check and copy in this class
        /// uses it rather than _items.Length.
        /// </summary>
        private int _count;
        /// <summary>
        /// Change counter read by ListEnumerator; because it is not serialized, a deserialized list
        /// starts again at zero.
        /// </summary>
        [NonSerialized]
        private int _version;
        /// <summary>
        /// Capacity of a new list built with no arguments, and the first size that EnsureCapacity
        /// grows to from an empty array.
        /// </summary>
        private const int DefaultCapacity = 0x10;

        /// <summary>
        /// Gives AddRange(IntArrayList) direct access to a source list's storage; only the first
        /// Count entries are meaningful. The wrappers override it to return their inner list's
        /// array, so a wrapper can be used as a source.
        /// </summary>
        protected virtual int[] GetInternalArray()
        {
            return this._items;
        }

        /// <summary>
        /// Appends value at the end and returns the slot it was written to, growing the array first
        /// if it is full. For example, with Count 3 the value goes into slot 3, Count becomes 4 and
        /// 3 is returned. IList.Add routes here.
        /// </summary>
        public virtual int IndexOf(int value)
        {
            // Growth only happens when every slot is in use, so most appends just write into spare
            // capacity.
            if (this._count == this._items.Length)
            {
                this.EnsureCapacity(this._count + 1);
            }
            this._version++;
            this._items[this._count] = value;
            int index = this._count;
            this._count = index + 1;
            return index;
        }

        /// <summary>
        /// The result shares the given list rather than copying it, so later changes made through
        /// the original list show through the read-only view.
        /// </summary>
        public static IntArrayList ReadOnly(IntArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            return new ReadOnlyIntList(list);
        }

        /// <summary>
        /// Appends the source's first Count values in one block copy. A source of zero length
        /// returns without touching _version.
        /// </summary>
        public virtual void AddRange(IntArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            if (list.Count != 0)
            {
                // Grows at most once for the whole batch instead of once per value.
                if ((this._count + list.Count) > this._items.Length)
                {
                    this.EnsureCapacity(this._count + list.Count);
                }
                this._version++;
                // Reads straight from the source's backing array, which is why GetInternalArray
                // exists and is overridden by every wrapper.
                Array.Copy(list.GetInternalArray(), 0, this._items, this._count, list.Count);
                this._count += list.Count;
            }
        }

        /// <summary>
        /// Overwrites an existing slot; the index must already be in use, so this cannot extend the
        /// list. The indexer setter calls it.
        /// </summary>
        public virtual void SetInt(int index, int value)
        {
            this.CheckIndex(index);
            this._version++;
            this._items[index] = value;
        }

        /// <summary>
        /// Same as the list overload, but the source is a plain array and all of its elements are
        /// appended.
        /// </summary>
        public virtual void AddRange(int[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException(Text2.Messages2.B());
            }
            if (array.Length != 0)
            {
                if ((this._count + array.Length) > this._items.Length)
                {
                    this.EnsureCapacity(this._count + array.Length);
                }
                this._version++;
                Array.Copy(array, 0, this._items, this._count, array.Length);
                this._count += array.Length;
            }
        }

        /// <summary>
        /// Sorts only the used part of the array; with zero or one element nothing changes and the
        /// version is kept.
        /// </summary>
        public virtual void Sort(IComparer comparer)
        {
            if (this._count > 1)
            {
                this._version++;
                Array.Sort(this._items, 0, this._count, comparer);
            }
        }

        /// <summary>
        /// Copies all Count values into the target starting at arrayIndex, after CheckTargetArray
        /// confirms that they fit.
        /// </summary>
        public virtual void CopyTo(int[] array, int arrayIndex)
        {
            this.CheckTargetArray(array, arrayIndex);
            Array.Copy(this._items, 0, array, arrayIndex, this._count);
        }

        /// <summary>
        /// Sorts count elements starting at index; the range must lie inside the used part of the
        /// list.
        /// </summary>
        public virtual void Sort(int index, int count, IComparer comparer)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.bM(), count, Text2.Messages2.aaG());
            }
            // For example, with Count 5 a range of index 3 and count 3 would reach slot 6 and is
            // rejected.
            if ((index + count) > this._count)
            {
                throw new ArgumentException(Text2.Messages2.aaI());
            }
            // A range of zero or one element is already sorted, so the version is left alone and
            // enumerators stay valid.
            if ((count > 1) && (this._count > 1))
            {
                this._version++;
                Array.Sort(this._items, index, count, comparer);
            }
        }

        /// <summary>
        /// Copies all Count values to the start of the target, with the same fit checks as the
        /// offset overload.
        /// </summary>
        public virtual void CopyTo(int[] array)
        {
            this.CheckTargetArray(array, 0);
            Array.Copy(this._items, array, this._count);
        }

        /// <summary>
        /// Not virtual, but it calls the virtual LastIndexOf, so on a wrapper it searches the
        /// wrapped list.
        /// </summary>
        public bool Contains(int value)
        {
            return (this.LastIndexOf(value) >= 0);
        }

        /// <summary>
        /// An index equal to Count is allowed and appends; anything above Count or below zero
        /// throws.
        /// </summary>
        public virtual void Insert(int index, int value)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }
            if (index > this._count)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aah());
            }
            if (this._count == this._items.Length)
            {
                this.EnsureCapacity(this._count + 1);
            }
            this._version++;
            // Shifts the tail up one slot to open a gap. For example, inserting at 1 with Count 4
            // moves slots 1 to 3 into 2 to 4, then writes slot 1.
            if (index < this._count)
            {
                Array.Copy(this._items, index, this._items, index + 1, this._count - index);
            }
            this._items[index] = value;
            this._count++;
        }

        /// <summary>
        /// Length of the backing array, which is always at least Count.
        /// </summary>
        public virtual int GetCapacity()
        {
            return this._items.Length;
        }

        /// <summary>
        /// LastIndexOf searches from the front, so this removes the first matching value; if the
        /// value is absent nothing happens and the version is unchanged.
        /// </summary>
        public virtual void Remove(int value)
        {
            int index = this.LastIndexOf(value);
            if (index >= 0)
            {
                this.RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes one slot by pulling the tail down over it.
        /// </summary>
        public virtual void RemoveAt(int index)
        {
            this.CheckIndex(index);
            this._version++;
            // Count is decremented before the comparison, so after it _count is the index of the
            // last old element. For example, removing index 1 from Count 5 makes Count 4 and moves
            // three values from slots 2 to 4 into slots 1 to 3.
            if (index < --this._count)
            {
                Array.Copy(this._items, index + 1, this._items, index, this._count - index);
            }
            // Zeroes the slot just vacated at the old end, keeping unused slots at zero.
            this._items[this._count] = 0;
        }

        /// <summary>
        /// Reverses count elements starting at index, with the same range rules as the range Sort
        /// overload.
        /// </summary>
        public virtual void Reverse(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.bM(), count, Text2.Messages2.aaG());
            }
            if ((index + count) > this._count)
            {
                throw new ArgumentException(Text2.Messages2.aaI());
            }
            if ((count > 1) && (this._count > 1))
            {
                this._version++;
                Array.Reverse(this._items, index, count);
            }
        }

        /// <summary>
        /// Validates that the list holds no repeated value before wrapping it, since the wrapper
        /// only checks values as they arrive.
        /// </summary>
        public static IntArrayList Unique(IntArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            // Each element is compared with the first position of its value; a smaller position
            // means an earlier copy exists. For example, with [5, 7, 5] at i = 2 the search finds
            // 5 at 0, so this throws. Index 0 needs no check because any duplicate of it is caught
            // at the later index.
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list.LastIndexOf(list[i]) < i)
                {
                    throw new ArgumentException(Text2.Messages2.A(), Text2.Messages2.aai());
                }
            }
            return new UniqueIntList(list);
        }

        /// <summary>
        /// Returns a new plain list whose capacity equals Count, holding the same values and
        /// version number. The wrappers forward this to their inner list, so the copy is always
        /// writable and unwrapped.
        /// </summary>
        public virtual IntArrayList DuplicateList()
        {
            IntArrayList copy = new IntArrayList(this._count);
            Array.Copy(this._items, 0, copy._items, 0, this._count);
            copy._count = this._count;
            copy._version = this._version;
            return copy;
        }

        /// <summary>
        /// Despite the name, this searches forward through the used slots and returns the first
        /// match, or -1 when the value is absent. Contains, Remove, IList.IndexOf and the duplicate
        /// checks all depend on that first-match result.
        /// </summary>
        public virtual int LastIndexOf(int value)
        {
            return Array.IndexOf<int>(this._items, value, 0, this._count);
        }

        /// <summary>
        /// Removes count elements starting at index; the range must lie inside the used part of the
        /// list.
        /// </summary>
        public virtual void RemoveRange(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.bM(), count, Text2.Messages2.aaG());
            }
            if ((index + count) > this._count)
            {
                throw new ArgumentException(Text2.Messages2.aaI());
            }
            // Removing zero elements returns early and leaves the version unchanged.
            if (count != 0)
            {
                this._version++;
                // The new Count is set first; the tail that follows the removed range is then
                // moved down. For example, removing index 1 and count 2 from Count 5 leaves Count
                // 3 and moves slots 3 and 4 into slots 1 and 2.
                this._count -= count;
                if (index < this._count)
                {
                    Array.Copy(this._items, index + count, this._items, index, this._count - index);
                }
                // Zeroes the count slots that are no longer used, from the new Count upward.
                Array.Clear(this._items, this._count, count);
            }
        }

        public virtual bool GetIsFixedSize()
        {
            return false;
        }

        /// <summary>
        /// The wrapper locks on the given list's SyncRoot, which for a plain list is the list
        /// itself, so code that locks the original list directly shares the same lock.
        /// </summary>
        public static IntArrayList Synchronized(IntArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            return new SynchronizedIntList(list);
        }

        public virtual void Reverse()
        {
            if (this._count > 1)
            {
                this._version++;
                Array.Reverse(this._items, 0, this._count);
            }
        }

        /// <summary>
        /// Replaces the backing array with one of exactly capacity slots and copies the used values
        /// over. Requesting the current length does nothing, and a capacity below Count throws.
        /// SetCapacity does not change the version, because the values are unchanged.
        /// </summary>
        public virtual void SetCapacity(int capacity)
        {
            if (capacity != this._items.Length)
            {
                if (capacity < this._count)
                {
                    throw new ArgumentOutOfRangeException(Text2.Messages2.f(), capacity, Text2.Messages2.aag());
                }
                // Zero can only get here when Count is zero, and it allocates the default sixteen
                // slots rather than an empty array; TrimToSize on an empty list therefore leaves
                // sixteen slots.
                if (capacity == 0)
                {
                    this._items = new int[DefaultCapacity];
                }
                else
                {
                    int[] destinationArray = new int[capacity];
                    Array.Copy(this._items, destinationArray, this._count);
                    this._items = destinationArray;
                }
            }
        }

        /// <summary>
        /// Sorts the used part of the list in ascending order using the default int comparison.
        /// </summary>
        public virtual void Sort()
        {
            if (this._count > 1)
            {
                this._version++;
                Array.Sort<int>(this._items, 0, this._count);
            }
        }

        /// <summary>
        /// The used part must already be sorted ascending; Array.BinarySearch returns the index of
        /// a match or the bitwise complement of the insertion point when there is none.
        /// </summary>
        public virtual int BinarySearch(int value)
        {
            return Array.BinarySearch<int>(this._items, 0, this._count, value);
        }

        /// <summary>
        /// An already empty list is left as it is and keeps its version.
        /// </summary>
        public virtual void Clear()
        {
            if (this._count != 0)
            {
                this._version++;
                // Zeroes the used slots before Count is reset; the capacity is kept.
                Array.Clear(this._items, 0, this._count);
                this._count = 0;
            }
        }

        /// <summary>
        /// Builds the same kind of copy as DuplicateList, returned as object for ICloneable. The
        /// wrappers override it to wrap a clone of their inner list.
        /// </summary>
        public virtual object Clone()
        {
            IntArrayList copy = new IntArrayList(this._count);
            Array.Copy(this._items, 0, copy._items, 0, this._count);
            copy._count = this._count;
            copy._version = this._version;
            return copy;
        }

        /// <summary>
        /// Returns a new array of exactly Count elements; changes to it do not affect the list.
        /// </summary>
        public virtual int[] ToArray()
        {
            int[] destinationArray = new int[this._count];
            Array.Copy(this._items, destinationArray, this._count);
            return destinationArray;
        }

        /// <summary>
        /// Shrinks capacity to Count, except that an empty list ends up with sixteen slots as
        /// SetCapacity describes.
        /// </summary>
        public virtual void TrimToSize()
        {
            this.SetCapacity(this._count);
        }

        /// <summary>
        /// Used by ListEnumerator.Current: an index of -1 before the first MoveNext, or Count after
        /// the last, throws.
        /// </summary>
        private void CheckEnumeratorIndex(int index)
        {
            if ((index < 0) || (index >= this._count))
            {
                throw new InvalidOperationException(Text2.Messages2.aaJ());
            }
        }

        /// <summary>
        /// Doubles the current capacity, or starts at sixteen when the array is empty, and uses the
        /// requested minimum if that is still larger. For example, with 16 slots and 10 used,
        /// adding 40 values needs 50; doubling gives 32, so 50 is used.
        /// </summary>
        private void EnsureCapacity(int minimum)
        {
            int newCapacity = (this._items.Length == 0) ? DefaultCapacity : (this._items.Length * 2);
            if (newCapacity < minimum)
            {
                newCapacity = minimum;
            }
            this.SetCapacity(newCapacity);
        }

        /// <summary>
        /// Throws when the list has been changed since the enumerator captured its version.
        /// </summary>
        private void CheckVersion(int version)
        {
            if (version != this._version)
            {
                throw new InvalidOperationException(Text2.Messages2.aaj());
            }
        }

        /// <summary>
        /// Accepts only indexes of used slots, from 0 up to Count minus 1.
        /// </summary>
        private void CheckIndex(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }
            if (index >= this._count)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aal());
            }
        }

        /// <summary>
        /// Checks that the target is a non-null one-dimensional array with room for all Count
        /// values starting at arrayIndex.
        /// </summary>
        private void CheckTargetArray(Array array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(Text2.Messages2.B());
            }
            if (array.Rank > 1)
            {
                throw new ArgumentException(Text2.Messages2.aaK(), Text2.Messages2.B());
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.b(), arrayIndex, Text2.Messages2.aaG());
            }
            // An arrayIndex equal to the array's length is rejected even when the list is empty,
            // so copying into a zero-length array always throws.
            if (arrayIndex >= array.Length)
            {
                throw new ArgumentException(Text2.Messages2.aak(), Text2.Messages2.b());
            }
            // For example, a target of length 10 with arrayIndex 7 has room for 3, so a list of 4
            // values is rejected.
            if (this._count > (array.Length - arrayIndex))
            {
                throw new ArgumentException(Text2.Messages2.aaL(), Text2.Messages2.B());
            }
        }

        /// <summary>
        /// The enumerator records the current version, so any change made before it finishes makes
        /// its next MoveNext or Current throw.
        /// </summary>
        public virtual Common2.CN GetEnumerator()
        {
            return new ListEnumerator(this);
        }

        /// <summary>
        /// Used only by the wrappers: it allocates no array, because they keep no items of their
        /// own and forward every call to the list they wrap.
        /// </summary>
        private IntArrayList(ConstructorMarker marker)
        {
        }

        public IntArrayList()
        {
            this._items = new int[DefaultCapacity];
        }

        /// <summary>
        /// A capacity of zero is allowed and gives an empty array; the first append then grows it
        /// to sixteen slots.
        /// </summary>
        public IntArrayList(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.a(), capacity, Text2.Messages2.aaG());
            }
            this._items = new int[capacity];
        }

        /// <summary>
        /// Sizes the new array to the source's Count before copying, so an empty source gives a
        /// list of capacity zero.
        /// </summary>
        public IntArrayList(IntArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            // When this allocation fits exactly, the AddRange call that follows copies without
            // growing the array.
            this._items = new int[list.Count];
            this.AddRange(list);
        }

        /// <summary>
        /// The new list copies the array's values, so later changes to the array are not seen by
        /// the list.
        /// </summary>
        public IntArrayList(int[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException(Text2.Messages2.B());
            }
            this._items = new int[array.Length];
            this.AddRange(array);
        }

        /// <summary>
        /// Unboxes to int, so a null argument throws NullReferenceException and a boxed value of
        /// another type throws InvalidCastException; the value is then appended.
        /// </summary>
        int IList.Add(object value)
        {
            return this.IndexOf((int) value);
        }

        bool IList.Contains(object value)
        {
            return this.Contains((int) value);
        }

        /// <summary>
        /// Returns the first matching position, through the typed LastIndexOf search.
        /// </summary>
        int IList.IndexOf(object value)
        {
            return this.LastIndexOf((int) value);
        }

        void IList.Insert(int index, object value)
        {
            this.Insert(index, (int) value);
        }

        void IList.Remove(object value)
        {
            this.Remove((int) value);
        }

        /// <summary>
        /// After the shared checks, the cast to int[] throws InvalidCastException for any other
        /// kind of one-dimensional array.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            this.CheckTargetArray(array, index);
            this.CopyTo((int[]) array, index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator) this.GetEnumerator();
        }

        /// <summary>
        /// The getter checks the index against Count rather than the array's length, so spare
        /// capacity beyond Count cannot be read.
        /// </summary>
        public virtual int this[int index]
        {
            get
            {
                this.CheckIndex(index);
                return this._items[index];
            }
            // Routing through the virtual SetInt lets ReadOnlyIntList refuse writes and
            // UniqueIntList check values, even though they override only the getter.
            set
            {
                this.SetInt(index, value);
            }
        }

        /// <summary>
        /// The untyped indexer boxes on get and unboxes on set, with the same cast failures as
        /// IList.Add.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this.SetInt(index, (int) value);
            }
        }

        public virtual int Count
        {
            get
            {
                return this._count;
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

        /// <summary>
        /// A plain list locks on itself; the Synchronized wrapper uses this value as its lock.
        /// </summary>
        public virtual object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Steps through the list by index, starting before the first element; MoveNext and Current
        /// both compare the captured version with the list's version.
        /// </summary>
        [Serializable]
        private sealed class ListEnumerator : Common2.CN, IEnumerator
        {
            private readonly IntArrayList _list;
            /// <summary>
            /// Version of the list when the enumerator was created; it is not refreshed, so the
            /// enumerator cannot be used again after the list changes.
            /// </summary>
            private readonly int _version;
            private int _index;

            internal ListEnumerator(IntArrayList list)
            {
                this._list = list;
                this._version = list._version;
                this._index = -1;
            }

            /// <summary>
            /// The index check comes first, so reading Current before MoveNext or after the end
            /// throws even if the list is unchanged.
            /// </summary>
            public int Current
            {
                get
                {
                    this._list.CheckEnumeratorIndex(this._index);
                    this._list.CheckVersion(this._version);
                    return this._list[this._index];
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            /// <summary>
            /// Increments the index before comparing with Count, so after returning false it is
            /// left at Count and Current throws.
            /// </summary>
            public bool MoveNext()
            {
                this._list.CheckVersion(this._version);
                return (++this._index < this._list.Count);
            }

            /// <summary>
            /// Reset also requires an unchanged list, because the captured version is kept.
            /// </summary>
            public void Reset()
            {
                this._list.CheckVersion(this._version);
                this._index = -1;
            }
        }

        /// <summary>
        /// A read-only view over another list: every method that would change values, order or
        /// capacity throws NotSupportedException, and every read forwards to the wrapped list.
        /// </summary>
        [Serializable]
        private sealed class ReadOnlyIntList : IntArrayList
        {
            /// <summary>
            /// The wrapped list; since it is a reference and not a copy, its changes are visible
            /// through this view.
            /// </summary>
            private IntArrayList _list;

            internal ReadOnlyIntList(IntArrayList list) : base(IntArrayList.ConstructorMarker.Marker)
            {
                this._list = list;
            }

            /// <summary>
            /// Forwarding here lets a read-only view be the source of another list's AddRange.
            /// </summary>
            protected override int[] GetInternalArray()
            {
                return this._list.GetInternalArray();
            }

            /// <summary>
            /// IndexOf appends in this class, so it is refused along with the other writes.
            /// </summary>
            public override int IndexOf(int value)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void AddRange(IntArrayList list)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void SetInt(int index, int value)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void AddRange(int[] array)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Sort(IComparer comparer)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void CopyTo(int[] array, int arrayIndex)
            {
                this._list.CopyTo(array, arrayIndex);
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void CopyTo(int[] array)
            {
                this._list.CopyTo(array);
            }

            public override void Insert(int index, int value)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override int GetCapacity()
            {
                return this._list.GetCapacity();
            }

            public override void Remove(int value)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void RemoveAt(int index)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void RemoveRange(int index, int count)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override bool GetIsFixedSize()
            {
                return this._list.GetIsFixedSize();
            }

            public override void Reverse()
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void SetCapacity(int capacity)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Reverse(int index, int count)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Sort()
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override int BinarySearch(int value)
            {
                return this._list.BinarySearch(value);
            }

            public override void Clear()
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            /// <summary>
            /// Clones the wrapped list and wraps the clone, so the result is also read-only but no
            /// longer follows the original.
            /// </summary>
            public override object Clone()
            {
                return new IntArrayList.ReadOnlyIntList((IntArrayList) this._list.Clone());
            }

            public override int[] ToArray()
            {
                return this._list.ToArray();
            }

            public override void TrimToSize()
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            /// <summary>
            /// Unlike Clone, this returns the inner list's plain copy, which is writable.
            /// </summary>
            public override IntArrayList DuplicateList()
            {
                return this._list.DuplicateList();
            }

            public override int LastIndexOf(int value)
            {
                return this._list.LastIndexOf(value);
            }

            /// <summary>
            /// Only the getter is overridden; the inherited setter calls SetInt, which throws here.
            /// </summary>
            public override int this[int index]
            {
                get
                {
                    return this._list[index];
                }
            }

            /// <summary>
            /// Hands out the wrapped list's enumerator, so its version checks follow changes to the
            /// wrapped list.
            /// </summary>
            public override Common2.CN GetEnumerator()
            {
                return this._list.GetEnumerator();
            }

            public override int Count
            {
                get
                {
                    return this._list.Count;
                }
            }

            public override bool IsSynchronized
            {
                get
                {
                    return this._list.IsSynchronized;
                }
            }

            /// <summary>
            /// Reported as fixed-size because Insert, Remove and the other size-changing methods
            /// all throw.
            /// </summary>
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

            public override object SyncRoot
            {
                get
                {
                    return this._list.SyncRoot;
                }
            }
        }

        /// <summary>
        /// Wraps another list and takes the wrapped list's SyncRoot lock around each forwarded
        /// call, releasing it in a finally block even when the call throws.
        /// </summary>
        [Serializable]
        private sealed class SynchronizedIntList : IntArrayList
        {
            private IntArrayList _list;
            /// <summary>
            /// Lock object taken from the wrapped list when the wrapper is built; for a plain list
            /// it is that list, so the wrapper and direct locks on the list exclude each other.
            /// </summary>
            private object _root;

            internal SynchronizedIntList(IntArrayList list) : base(IntArrayList.ConstructorMarker.Marker)
            {
                this._root = list.SyncRoot;
                this._list = list;
            }

            /// <summary>
            /// Only fetching the array reference happens under the lock; an AddRange that reads the
            /// returned array does so afterward.
            /// </summary>
            protected override int[] GetInternalArray()
            {
                int[] items;
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    items = this._list.GetInternalArray();
                }
                finally
                {
                    Monitor.Exit(root);
                }
                return items;
            }

            public override int IndexOf(int value)
            {
                int index;
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    index = this._list.IndexOf(value);
                }
                finally
                {
                    Monitor.Exit(root);
                }
                return index;
            }

            public override void AddRange(IntArrayList list)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.AddRange(list);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void SetInt(int index, int value)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.SetInt(index, value);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void AddRange(int[] array)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.AddRange(array);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void Sort(IComparer comparer)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.Sort(comparer);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void CopyTo(int[] array, int arrayIndex)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.CopyTo(array, arrayIndex);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.Sort(index, count, comparer);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void CopyTo(int[] array)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.CopyTo(array);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void Insert(int index, int value)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.Insert(index, value);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override int GetCapacity()
            {
                int capacity;
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    capacity = this._list.GetCapacity();
                }
                finally
                {
                    Monitor.Exit(root);
                }
                return capacity;
            }

            public override void Remove(int value)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.Remove(value);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void RemoveAt(int index)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.RemoveAt(index);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void RemoveRange(int index, int count)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.RemoveRange(index, count);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            /// <summary>
            /// Forwarded without the lock; the plain list answers with a constant false.
            /// </summary>
            public override bool GetIsFixedSize()
            {
                return this._list.GetIsFixedSize();
            }

            public override void Reverse()
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.Reverse();
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void SetCapacity(int capacity)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.SetCapacity(capacity);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void Reverse(int index, int count)
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.Reverse(index, count);
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override void Sort()
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.Sort();
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override int BinarySearch(int value)
            {
                int index;
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    index = this._list.BinarySearch(value);
                }
                finally
                {
                    Monitor.Exit(root);
                }
                return index;
            }

            public override void Clear()
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.Clear();
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            /// <summary>
            /// The clone is a new list whose SyncRoot is itself, so the returned wrapper does not
            /// share this wrapper's lock.
            /// </summary>
            public override object Clone()
            {
                object clone;
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    clone = new IntArrayList.SynchronizedIntList((IntArrayList) this._list.Clone());
                }
                finally
                {
                    Monitor.Exit(root);
                }
                return clone;
            }

            public override int[] ToArray()
            {
                int[] items;
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    items = this._list.ToArray();
                }
                finally
                {
                    Monitor.Exit(root);
                }
                return items;
            }

            public override void TrimToSize()
            {
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    this._list.TrimToSize();
                }
                finally
                {
                    Monitor.Exit(root);
                }
            }

            public override IntArrayList DuplicateList()
            {
                IntArrayList copy;
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    copy = this._list.DuplicateList();
                }
                finally
                {
                    Monitor.Exit(root);
                }
                return copy;
            }

            public override int LastIndexOf(int value)
            {
                int index;
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    index = this._list.LastIndexOf(value);
                }
                finally
                {
                    Monitor.Exit(root);
                }
                return index;
            }

            public override int this[int index]
            {
                get
                {
                    int value;
                    object root;
                    Monitor.Enter(root = this._root);
                    try
                    {
                        value = this._list[index];
                    }
                    finally
                    {
                        Monitor.Exit(root);
                    }
                    return value;
                }
            }

            /// <summary>
            /// Only creating the enumerator is done under the lock; its later MoveNext and Current
            /// calls take no lock, so iteration by callers needs its own lock on SyncRoot to keep
            /// out writers.
            /// </summary>
            public override Common2.CN GetEnumerator()
            {
                Common2.CN enumerator;
                object root;
                Monitor.Enter(root = this._root);
                try
                {
                    enumerator = this._list.GetEnumerator();
                }
                finally
                {
                    Monitor.Exit(root);
                }
                return enumerator;
            }

            public override int Count
            {
                get
                {
                    int count;
                    object root;
                    Monitor.Enter(root = this._root);
                    try
                    {
                        count = this._list.Count;
                    }
                    finally
                    {
                        Monitor.Exit(root);
                    }
                    return count;
                }
            }

            /// <summary>
            /// Reports true whatever the wrapped list reports, since every member that locks uses
            /// _root.
            /// </summary>
            public override bool IsSynchronized
            {
                get
                {
                    return true;
                }
            }

            public override bool IsFixedSize
            {
                get
                {
                    return this._list.IsFixedSize;
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return this._list.IsReadOnly;
                }
            }

            /// <summary>
            /// Exposes the same lock object as the wrapped list, so wrapping an already wrapped
            /// list still locks on one object.
            /// </summary>
            public override object SyncRoot
            {
                get
                {
                    return this._root;
                }
            }
        }

        /// <summary>
        /// Wraps another list and refuses any append, insert or overwrite that would store a value
        /// already present; removals, sorting and reversing pass through because they cannot create
        /// a duplicate.
        /// </summary>
        [Serializable]
        private sealed class UniqueIntList : IntArrayList
        {
            private IntArrayList _list;

            /// <summary>
            /// Unique checks the list for existing duplicates before calling this; the constructor
            /// itself checks nothing.
            /// </summary>
            internal UniqueIntList(IntArrayList list) : base(IntArrayList.ConstructorMarker.Marker)
            {
                this._list = list;
            }

            /// <summary>
            /// Allows the value only if it is absent or already stored at the same index, so
            /// writing a value back to its own slot is permitted.
            /// </summary>
            private void EnsureUniqueAt(int index, int value)
            {
                int existing = this._list.LastIndexOf(value);
                if ((existing >= 0) && (existing != index))
                {
                    throw new NotSupportedException(Text2.Messages2.aEB());
                }
            }

            /// <summary>
            /// Rejects a value found anywhere in the wrapped list.
            /// </summary>
            private void EnsureNotContained(int value)
            {
                if (this._list.LastIndexOf(value) >= 0)
                {
                    throw new NotSupportedException(Text2.Messages2.aEB());
                }
            }

            protected override int[] GetInternalArray()
            {
                return this._list.GetInternalArray();
            }

            /// <summary>
            /// IndexOf appends here, so the value must be absent before it is added.
            /// </summary>
            public override int IndexOf(int value)
            {
                this.EnsureNotContained(value);
                return this._list.IndexOf(value);
            }

            /// <summary>
            /// Every incoming value is checked, against the list and the values before it in the
            /// batch, before anything is added, so a rejected value leaves the list unchanged.
            /// </summary>
            public override void AddRange(IntArrayList list)
            {
                int index = 0;
                foreach (int value in list)
                {
                    this.EnsureNotContained(value);
                    if (list.LastIndexOf(value) < index++)
                    {
                        throw new NotSupportedException(Text2.Messages2.aEB());
                    }
                }
                this._list.AddRange(list);
            }

            /// <summary>
            /// For example, with [4, 9] setting index 0 to 4 passes, while setting index 1 to 4
            /// finds 4 at 0 and throws.
            /// </summary>
            public override void SetInt(int index, int value)
            {
                this.EnsureUniqueAt(index, value);
                this._list.SetInt(index, value);
            }

            /// <summary>
            /// Like the list overload, every value is checked before any is added, so a rejected
            /// batch leaves the list unchanged.
            /// </summary>
            public override void AddRange(int[] array)
            {
                int index = 0;
                foreach (int value in array)
                {
                    this.EnsureNotContained(value);
                    // The first position of the value within the batch is compared with the
                    // current position. For example, with [3, 4, 3] at position 2 the first 3 is
                    // at 0, so the batch is rejected.
                    if (Array.IndexOf(array, value) < index++)
                    {
                        throw new NotSupportedException(Text2.Messages2.aEB());
                    }
                }
                this._list.AddRange(array);
            }

            /// <summary>
            /// Sorting and reversing only reorder values, so they forward without checks.
            /// </summary>
            public override void Sort(IComparer comparer)
            {
                this._list.Sort(comparer);
            }

            public override void CopyTo(int[] array, int arrayIndex)
            {
                this._list.CopyTo(array, arrayIndex);
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                this._list.Sort(index, count, comparer);
            }

            public override void CopyTo(int[] array)
            {
                this._list.CopyTo(array);
            }

            /// <summary>
            /// Only the value is checked here; the index rules are left to the wrapped list's
            /// Insert.
            /// </summary>
            public override void Insert(int index, int value)
            {
                this.EnsureNotContained(value);
                this._list.Insert(index, value);
            }

            public override int GetCapacity()
            {
                return this._list.GetCapacity();
            }

            /// <summary>
            /// Removals cannot create a duplicate, so they forward directly.
            /// </summary>
            public override void Remove(int value)
            {
                this._list.Remove(value);
            }

            public override void RemoveAt(int index)
            {
                this._list.RemoveAt(index);
            }

            public override void RemoveRange(int index, int count)
            {
                this._list.RemoveRange(index, count);
            }

            /// <summary>
            /// Returns true directly rather than asking the wrapped list.
            /// </summary>
            public override bool GetIsFixedSize()
            {
                return true;
            }

            public override void Reverse()
            {
                this._list.Reverse();
            }

            public override void SetCapacity(int capacity)
            {
                this._list.SetCapacity(capacity);
            }

            public override void Reverse(int index, int count)
            {
                this._list.Reverse(index, count);
            }

            public override void Sort()
            {
                this._list.Sort();
            }

            public override int BinarySearch(int value)
            {
                return this._list.BinarySearch(value);
            }

            public override void Clear()
            {
                this._list.Clear();
            }

            /// <summary>
            /// Wraps a clone of the inner list, so the copy keeps the no-duplicate rule but is
            /// separate from the original.
            /// </summary>
            public override object Clone()
            {
                return new IntArrayList.UniqueIntList((IntArrayList) this._list.Clone());
            }

            public override int[] ToArray()
            {
                return this._list.ToArray();
            }

            public override void TrimToSize()
            {
                this._list.TrimToSize();
            }

            /// <summary>
            /// Returns the inner list's plain copy, which does not enforce unique values.
            /// </summary>
            public override IntArrayList DuplicateList()
            {
                return this._list.DuplicateList();
            }

            public override int LastIndexOf(int value)
            {
                return this._list.LastIndexOf(value);
            }

            public override int this[int index]
            {
                get
                {
                    return this._list[index];
                }
            }

            public override Common2.CN GetEnumerator()
            {
                return this._list.GetEnumerator();
            }

            public override int Count
            {
                get
                {
                    return this._list.Count;
                }
            }

            public override bool IsSynchronized
            {
                get
                {
                    return this._list.IsSynchronized;
                }
            }

            public override bool IsFixedSize
            {
                get
                {
                    return this._list.IsFixedSize;
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return this._list.IsReadOnly;
                }
            }

            public override object SyncRoot
            {
                get
                {
                    return this._list.SyncRoot;
                }
            }
        }

        /// <summary>
        /// Private type whose only use is to pick the private constructor, so the wrappers can be
        /// built without allocating an array.
        /// </summary>
        private enum ConstructorMarker
        {
            Marker = 0
        }
    }
}

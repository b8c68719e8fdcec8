using System;
using System.Collections;
using App.Core;

namespace Collections
{
    /// <summary>
    /// Represents a strongly typed list of Single objects
    /// </summary>
    [Serializable]
    public class FloatList : App.Threading.ISingleList, ISingleCollection, IList, ICollection, IEnumerable, ICloneable
    {
        /// <summary>
        /// Capacity used by the parameterless constructor, by the first growth of a zero-length
        /// buffer, and by SetCapacity(0).
        /// </summary>
        private const int DefaultCapacity = 16;
        /// <summary>
        /// Provides an enumerator for iterating through this list.
        /// </summary>
        [Serializable]
        private sealed class FloatListEnumerator : ISingleEnumerator, System.Collections.IEnumerator
        {
            /// <summary>
            /// Reads go through the list's virtual indexer, so every Current is bounds-checked
            /// against the live Count.
            /// </summary>
            private readonly FloatList list;
            /// <summary>
            /// Snapshot of the list's change counter. Any later mismatch makes MoveNext, Reset and
            /// Current throw.
            /// </summary>
            private readonly int version;
            private int index;

            /// <summary>
            /// Instantiates a new instance of this enumerator.
            /// </summary>
            /// <param name="o">The List whose elements to iterate through.</param>
            internal FloatListEnumerator(FloatList o)
            {
                list = o;
                version = o.version;
                // Starts before the first element, so Current throws until the first MoveNext.
                index = -1;
            }
            public float Current
            {
                get
                {
                    // The position check runs before the version check. Reading Current before
                    // MoveNext or after the end throws the index error even if the list also
                    // changed.
                    list.VerifyEnumeratorIndex(index);
                    list.CheckVersion(version);
                    return list[index];
                }
            }
            object System.Collections.IEnumerator.Current { get { return Current; } }
            /// <summary>
            /// The index keeps rising past the end, so later calls keep returning false until
            /// Reset.
            /// </summary>
            public bool MoveNext() { list.CheckVersion(version); return ++index < list.Count; }
            /// <summary>
            /// A list that has changed cannot be reset; a fresh enumerator is needed.
            /// </summary>
            public void Reset() { list.CheckVersion(version); index = -1; }
        }
        /// <summary>
        /// Not serialized, so a deserialized list counts changes from 0. Every change that adds,
        /// removes, moves or overwrites an element bumps it, and enumerators compare it for exact
        /// equality.
        /// </summary>
        [NonSerialized]
        private int version;

        /// <summary>
        /// Creates a new List wrapping the given list.
        /// </summary>
        /// <param name="o">The initial list.</param>
        /// <returns>A wrapper object around the initial list.</returns>
        public static FloatList ReadOnly(FloatList o)
        {
            if (o == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            return new ReadOnlyFloatList(o);
        }

        /// <summary>
        /// Creates a new List which wraps an inner list and is synchronized.
        /// </summary>
        /// <param name="o">The list to synchronize.</param>
        /// <returns>A synchronized wrapper that is thread safe.</returns>
        public static FloatList Synchronized(FloatList o)
        {
            if (o == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            return new SynchronizedFloatList(o);
        }

        /// <summary>
        /// Creates a new List which wraps an objects, failing if the array contains duplicate entries.
        /// </summary>
        /// <param name="o">The list to wrap.</param>
        /// <returns>A list that cannot contain duplicates.</returns>
        public static FloatList FixedSize(FloatList o)
        {
            if (o == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            // Walks from the end down to index 1. LastIndexOf returns the first position of a
            // value, so a result below i means an earlier copy exists. For [1, 2, 1], i = 2 finds
            // 1 at index 0 and the call throws. Index 0 needs no check because nothing comes
            // before it.
            for (int i = o.Count - 1; i > 0; i--)
            {
                if (o.LastIndexOf(o[i]) < i)
                {
                    throw new ArgumentException(Text2.Messages2.A(), Text2.Messages2.aai());
                }
            }
            // The wrapper keeps o itself, so writes made directly through o are not checked for
            // duplicates.
            return new FixedSizeFloatList(o);
        }


        /// <summary>
        /// Verifies that the given index is valid and if not, throws an exception.
        /// </summary>
        /// <param name="index">The index to check.</param>
        /// <exception cref="InvalidOperationException">The index is invalid.</exception>
        private void VerifyEnumeratorIndex(int index)
        {
            // Compared against size, not capacity, so spare slots past Count are never reachable
            // through an enumerator.
            if (index < 0 || index >= size)
            {
                throw new InvalidOperationException(Text2.Messages2.aaJ());
            }
        }

        /// <summary>
        /// Verify that no collection modification has been performed.
        /// </summary>
        /// <param name="o">The old version.</param>
        /// <exception cref="InvalidOperationException">The collection was modified.</exception>
        private void CheckVersion(int o)
        {
            if (o != version)
            {
                throw new InvalidOperationException(Text2.Messages2.aaj());
            }
        }

        /// <summary>
        /// Verifies that the given array is valid and throws exceptions if not.
        /// </summary>
        /// <param name="array">The array to verify.</param>
        /// <param name="index">The starting index to verify.</param>
        /// <exception cref="ArgumentNullException">The array is null.</exception>
        /// <exception cref="ArgumentException">The array is multidimensional or the list contains more elements than the array can hold.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        private void VerifyArray(Array array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException(Text2.Messages2.B());
            }
            // Array.Copy needs matching ranks, so a multidimensional target is refused before the
            // index tests.
            if (array.Rank > 1)
            {
                throw new ArgumentException(Text2.Messages2.aaK(), Text2.Messages2.B());
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.b(), index, Text2.Messages2.aaG());
            }
            // The index must lie inside the array, so a zero-length array is rejected even when
            // the list is empty.
            if (index >= array.Length)
            {
                throw new ArgumentException(Text2.Messages2.aak(), Text2.Messages2.b());
            }
            // Written as a subtraction, which cannot overflow because index is already inside the
            // array. An array of length 10 with index 7 takes at most 3 elements.
            if (size > array.Length - index)
            {
                throw new ArgumentException(Text2.Messages2.aaL(), Text2.Messages2.B());
            }
        }

        /// <summary>
        /// Grows the capacity of the list to at least the given amount, doubling the current capacity where that suffices.
        /// </summary>
        /// <param name="capacity">The minimum capacity.</param>
        /// <exception cref="OutOfMemoryException">The amount of memory requested could not be allocated.</exception>
        private void EnsureCapacity(int capacity)
        {
            // An empty buffer grows to 16 slots; otherwise the length doubles. If that is still
            // short, the requested size wins. Length 16 needing 17 becomes 32; length 4 needing 20
            // in AddRange becomes 20.
            int cap = items.Length == 0 ? DefaultCapacity : items.Length * 2;
            if (cap < capacity)
            {
                cap = capacity;
            }
            SetCapacity(cap);
        }

        /// <summary>
        /// Verifies that the given index is valid and if not, throws an exception.
        /// </summary>
        /// <param name="index">The index to check.</param>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        private void VerifyIndex(int index)
        {
            // Compared against size rather than capacity, so slots past Count stay unreachable.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }
            if (index >= size)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aal());
            }
        }

        /// <summary>
        /// Selects the constructor used by the wrapper lists, which allocates no storage.
        /// </summary>
        private enum WrapKind
        {
            Unset = 0,
        }

        /// <summary>
        /// A readonly access only list class.
        /// </summary>
        [Serializable]
        private sealed class ReadOnlyFloatList : FloatList
        {
            /// <summary>
            /// Reads forward to the inner list, so this view shows later changes made through the
            /// inner list. Every write throws NotSupportedException.
            /// </summary>
            private readonly FloatList innerList;

            /// <summary>
            /// Constructs a new readonly list.
            /// </summary>
            /// <param name="o">The inner list to wrap.</param>
            internal ReadOnlyFloatList(FloatList o)
                : base(WrapKind.Unset)
            {
                innerList = o;
            }
            protected override float[] GetBuffer() { return innerList.GetBuffer(); }
            public override int GetCapacity() { return innerList.GetCapacity(); }
            public override void SetCapacity(int capacity) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override int Count { get { return innerList.Count; } }
            public override bool IsFixedSize { get { return true; } }
            public override bool IsReadOnly { get { return true; } }
            public override bool IsSynchronized { get { return innerList.IsSynchronized; } }
            public override bool AllowsNulls()
            {
                return innerList.AllowsNulls();
            }
            public override float this[int index]
            {
                get { return innerList[index]; }
            }
            public override void SetSingle(int index, float value) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override object SyncRoot { get { return innerList.SyncRoot; } }
            /// <summary>
            /// IndexOf appends in this class, so the read-only view refuses it like the other
            /// writes.
            /// </summary>
            public override int IndexOf(float value) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void AddRange(FloatList col) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void AddRange(float[] col) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override int BinarySearch(float value) { return innerList.BinarySearch(value); }
            public override void Clear() { throw new NotSupportedException(Text2.Messages2.aEa()); }
            /// <summary>
            /// Clone keeps the read-only wrapping around a copy, while Duplicate returns a plain
            /// writable list.
            /// </summary>
            public override object Clone() { return new ReadOnlyFloatList((FloatList)innerList.Clone()); }
            public override FloatList Duplicate() { return innerList.Duplicate(); }
            public override void CopyTo(float[] arrayy) { innerList.CopyTo(arrayy); }
            public override void CopyTo(float[] arrayy, int index) { innerList.CopyTo(arrayy, index); }
            /// <summary>
            /// The enumerator comes from the inner list, so its change checks follow writes made to
            /// the inner list.
            /// </summary>
            public override ISingleEnumerator GetEnumerator() { return innerList.GetEnumerator(); }
            public override int LastIndexOf(float value) { return innerList.LastIndexOf(value); }
            public override void Insert(int index, float value) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void Remove(float value) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void RemoveAt(int index) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void RemoveRange(int index, int count) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void Reverse() { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void Reverse(int index, int count) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void Sort() { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void Sort(System.Collections.IComparer comparer) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override void Sort(int index, int count, System.Collections.IComparer comparer) { throw new NotSupportedException(Text2.Messages2.aEa()); }
            public override float[] ToArray() { return innerList.ToArray(); }
            public override void TrimToSize() { throw new NotSupportedException(Text2.Messages2.aEa()); }
        }

        /// <summary>
        /// A synchronized list class.
        /// </summary>
        [Serializable]
        private sealed class SynchronizedFloatList : FloatList
        {
            /// <summary>
            /// Taken from the inner list's SyncRoot rather than the inner list itself, so every
            /// view built over the same base list locks the same object.
            /// </summary>
            private readonly object syncRoot;
            private readonly FloatList innerList;

            /// <summary>
            /// Constructs a new synchronized list.
            /// </summary>
            /// <param name="o">The inner list to wrap.</param>
            internal SynchronizedFloatList(FloatList o)
                : base(WrapKind.Unset)
            {
                syncRoot = o.SyncRoot;
                innerList = o;
            }
            protected override float[] GetBuffer()
            {
                float[] buffer;
                lock (syncRoot)
                {
                    buffer = innerList.GetBuffer();
                }
                return buffer;
            }
            public override int GetCapacity()
            {
                int capacity;
                lock (syncRoot)
                {
                    capacity = innerList.GetCapacity();
                }
                return capacity;
            }
            public override void SetCapacity(int capacity)
            {
                lock (syncRoot)
                {
                    innerList.SetCapacity(capacity);
                }
            }
            public override int Count
            {
                get
                {
                    int count;
                    lock (syncRoot)
                    {
                        count = innerList.Count;
                    }
                    return count;
                }
            }
            public override bool IsFixedSize { get { return innerList.IsFixedSize; } }
            public override bool IsReadOnly { get { return innerList.IsReadOnly; } }
            public override bool IsSynchronized { get { return true; } }
            public override bool AllowsNulls()
            {
                return innerList.AllowsNulls();
            }
            public override float this[int index]
            {
                get
                {
                    float val;
                    lock (syncRoot)
                    {
                        val = innerList[index];
                    }
                    return val;
                }
            }
            public override void SetSingle(int index, float value)
            {
                lock (syncRoot)
                {
                    innerList.SetSingle(index, value);
                }
            }
            public override object SyncRoot { get { return syncRoot; } }
            public override int IndexOf(float value)
            {
                int index;
                lock (syncRoot)
                {
                    index = innerList.IndexOf(value);
                }
                return index;
            }
            public override void AddRange(FloatList col)
            {
                lock (syncRoot)
                {
                    innerList.AddRange(col);
                }
            }
            public override void AddRange(float[] col)
            {
                lock (syncRoot)
                {
                    innerList.AddRange(col);
                }
            }
            public override int BinarySearch(float value)
            {
                int index;
                lock (syncRoot)
                {
                    index = innerList.BinarySearch(value);
                }
                return index;
            }
            public override void Clear()
            {
                lock (syncRoot)
                {
                    innerList.Clear();
                }
            }
            public override object Clone()
            {
                object o;
                lock (syncRoot)
                {
                    // The clone is wrapped again, and its lock comes from the new inner list
                    // rather than being shared with this one.
                    o = new SynchronizedFloatList((FloatList)innerList.Clone());
                }
                return o;
            }
            public override FloatList Duplicate()
            {
                FloatList list;
                lock (syncRoot)
                {
                    list = innerList.Duplicate();
                }
                return list;
            }
            public override void CopyTo(float[] arrayy)
            {
                lock (syncRoot)
                {
                    innerList.CopyTo(arrayy);
                }
            }
            public override void CopyTo(float[] arrayy, int index)
            {
                lock (syncRoot)
                {
                    innerList.CopyTo(arrayy, index);
                }
            }
            public override ISingleEnumerator GetEnumerator()
            {
                ISingleEnumerator e;
                lock (syncRoot)
                {
                    // Only creating the enumerator is locked; MoveNext and Current run unlocked.
                    // Callers that iterate while others may write need to hold SyncRoot for the
                    // whole loop.
                    e = innerList.GetEnumerator();
                }
                return e;
            }
            public override int LastIndexOf(float value)
            {
                int index;
                lock (syncRoot)
                {
                    index = innerList.LastIndexOf(value);
                }
                return index;
            }
            public override void Insert(int index, float value)
            {
                lock (syncRoot)
                {
                    innerList.Insert(index, value);
                }
            }
            public override void Remove(float value)
            {
                lock (syncRoot)
                {
                    innerList.Remove(value);
                }
            }
            public override void RemoveAt(int index)
            {
                lock (syncRoot)
                {
                    innerList.RemoveAt(index);
                }
            }
            public override void RemoveRange(int index, int count)
            {
                lock (syncRoot)
                {
                    innerList.RemoveRange(index, count);
                }
            }
            public override void Reverse()
            {
                lock (syncRoot)
                {
                    innerList.Reverse();
                }
            }
            public override void Reverse(int index, int count)
            {
                lock (syncRoot)
                {
                    innerList.Reverse(index, count);
                }
            }
            public override void Sort()
            {
                lock (syncRoot)
                {
                    innerList.Sort();
                }
            }
            public override void Sort(System.Collections.IComparer comparer)
            {
                lock (syncRoot)
                {
                    innerList.Sort(comparer);
                }
            }
            public override void Sort(int index, int count, System.Collections.IComparer comparer)
            {
                lock (syncRoot)
                {
                    innerList.Sort(index, count, comparer);
                }
            }
            public override float[] ToArray()
            {
                float[] arrayy;
                lock (syncRoot)
                {
                    arrayy = innerList.ToArray();
                }
                return arrayy;
            }
            public override void TrimToSize()
            {
                lock (syncRoot)
                {
                    innerList.TrimToSize();
                }
            }
        }

        /// <summary>
        /// A list class that rejects duplicate values.
        /// </summary>
        [Serializable]
        private sealed class FixedSizeFloatList : FloatList
        {
            private readonly FloatList innerList;

            /// <summary>
            /// Constructs a new list that rejects duplicate values.
            /// </summary>
            /// <param name="o">The inner list to wrap.</param>
            internal FixedSizeFloatList(FloatList o)
                : base(WrapKind.Unset)
            {
                // Writes that add or overwrite reject any value already present. Removals, sorts
                // and reversals pass straight through since they cannot create a duplicate.
                innerList = o;
            }
            protected override float[] GetBuffer() { return innerList.GetBuffer(); }
            public override int GetCapacity() { return innerList.GetCapacity(); }
            public override void SetCapacity(int capacity) { innerList.SetCapacity(capacity); }
            public override int Count { get { return innerList.Count; } }
            public override bool IsFixedSize { get { return innerList.IsFixedSize; } }
            public override bool IsReadOnly { get { return innerList.IsReadOnly; } }
            public override bool IsSynchronized { get { return innerList.IsSynchronized; } }
            public override bool AllowsNulls()
            {
                return true;
            }
            public override float this[int index]
            {
                get { return innerList[index]; }
            }
            public override void SetSingle(int index, float value)
            {
                // The index-aware check lets a slot be rewritten with the value it already holds.
                // For [3, 5], SetSingle(1, 5) passes but SetSingle(0, 5) throws.
                VerifyValue(index, value);
                innerList.SetSingle(index, value);
            }
            public override object SyncRoot { get { return innerList.SyncRoot; } }
            public override int IndexOf(float value)
            {
                // IndexOf appends here too, so a value already present is refused before the inner
                // list grows.
                VerifyValue(value);
                return innerList.IndexOf(value);
            }
            public override void AddRange(FloatList col)
            {
                // Every value is checked, against the list and the values before it in the batch,
                // before anything is added, so a rejected value leaves the list unchanged.
                int i = 0;
                foreach (float o in col)
                {
                    VerifyValue(o);
                    if (col.LastIndexOf(o) < i++)
                    {
                        throw new NotSupportedException(Text2.Messages2.aEB());
                    }
                }
                innerList.AddRange(col);
            }
            public override void AddRange(float[] col)
            {
                int i = 0;
                foreach (float o in col)
                {
                    VerifyValue(o);
                    if (Array.IndexOf(col, o) < i++)
                    {
                        throw new NotSupportedException(Text2.Messages2.aEB());
                    }
                }
                innerList.AddRange(col);
            }
            public override int BinarySearch(float value)
            {
                return innerList.BinarySearch(value);
            }
            public override void Clear()
            {
                innerList.Clear();
            }
            public override object Clone()
            {
                // Clone wraps the copy again so it keeps rejecting duplicates. Duplicate returns
                // the bare copy without the check.
                return new FixedSizeFloatList((FloatList)innerList.Clone());
            }
            public override FloatList Duplicate()
            {
                return innerList.Duplicate();
            }
            public override void CopyTo(float[] arrayy)
            {
                innerList.CopyTo(arrayy);
            }
            public override void CopyTo(float[] arrayy, int index)
            {
                innerList.CopyTo(arrayy, index);
            }
            public override ISingleEnumerator GetEnumerator()
            {
                return innerList.GetEnumerator();
            }
            public override int LastIndexOf(float value)
            {
                return innerList.LastIndexOf(value);
            }
            public override void Insert(int index, float value)
            {
                VerifyValue(value);
                innerList.Insert(index, value);
            }
            public override void Remove(float value)
            {
                innerList.Remove(value);
            }
            public override void RemoveAt(int index)
            {
                innerList.RemoveAt(index);
            }
            public override void RemoveRange(int index, int count)
            {
                innerList.RemoveRange(index, count);
            }
            public override void Reverse()
            {
                innerList.Reverse();
            }
            public override void Reverse(int index, int count)
            {
                innerList.Reverse(index, count);
            }
            public override void Sort()
            {
                innerList.Sort();
            }
            public override void Sort(System.Collections.IComparer comparer)
            {
                innerList.Sort(comparer);
            }
            public override void Sort(int index, int count, System.Collections.IComparer comparer)
            {
                innerList.Sort(index, count, comparer);
            }
            public override float[] ToArray()
            {
                return innerList.ToArray();
            }
            public override void TrimToSize()
            {
                innerList.TrimToSize();
            }

            /// <summary>
            /// Verifies the given value is not an already existing value in this list.
            /// </summary>
            /// <param name="value">The value to verify.</param>
            private void VerifyValue(float value)
            {
                // LastIndexOf is this wrapper's override, which searches the inner list.
                if (LastIndexOf(value) >= 0)
                {
                    throw new NotSupportedException(Text2.Messages2.aEB());
                }
            }

            /// <summary>
            /// Verifies the given value at the given index is not an already existing value in this list.
            /// </summary>
            /// <param name="index">The index to insert the element into.</param>
            /// <param name="value">The value to verify.</param>
            private void VerifyValue(int index, float value)
            {
                // i is the first position of the value; only a copy at a different index counts as
                // a duplicate.
                int i = LastIndexOf(value);
                if (i >= 0 && i != index)
                {
                    throw new NotSupportedException(Text2.Messages2.aEB());
                }
            }
        }

        private float[] items;
        private int size;

        /// <summary>
        /// Wrappers use this constructor, which leaves items null and size 0. Every member a
        /// wrapper exposes that would read items therefore has to be overridden to forward to the
        /// inner list.
        /// </summary>
        private FloatList(WrapKind constructorType)
        {
        }

        /// <summary>
        /// Initializes the internal list with capacity 16.
        /// </summary>
        public FloatList()
        {
            items = new float[DefaultCapacity];
        }

        /// <summary>
        /// Initializes the internal list with the given capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity.</param>
        /// <exception cref="ArgumentOutOfRangeException">The capacity is less than 0.</exception>
        public FloatList(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.a(), capacity, Text2.Messages2.aaG());
            }
            // A capacity of 0 is allowed and gives a zero-length buffer; the first add then grows
            // it to 16.
            items = new float[capacity];
        }

        /// <summary>
        /// Initializes and copies another list into this new list.
        /// </summary>
        /// <param name="col">The collection to copy.</param>
        /// <exception cref="ArgumentNullException">The collection is null.</exception>
        public FloatList(FloatList col)
        {
            if (col == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            // Sized exactly to the source, so AddRange never has to grow the buffer. An empty
            // source leaves a zero-length buffer.
            items = new float[col.Count];
            AddRange(col);
        }

        /// <summary>
        /// Initializes and copies an array into a List.
        /// </summary>
        /// <param name="col">The array to copy.</param>
        /// <exception cref="ArgumentNullException">The array is null.</exception>
        public FloatList(float[] col)
        {
            if (col == null)
            {
                throw new ArgumentNullException(Text2.Messages2.B());
            }
            items = new float[col.Length];
            AddRange(col);
        }

        /// <summary>
        /// Returns the live array, including slots past Count. Wrappers forward this so AddRange
        /// can copy straight from the base list's storage.
        /// </summary>
        protected virtual float[] GetBuffer()
        {
            return items;
        }

        /// <summary>
        /// Gets the inner capacity.
        /// </summary>
        public virtual int GetCapacity()
        {
            return items.Length;
        }

        /// <summary>
        /// Sets the inner capacity; a capacity of 0 restores the default capacity.
        /// </summary>
        /// <param name="capacity">The new capacity.</param>
        /// <exception cref="ArgumentOutOfRangeException">The capacity is smaller than the number of elements.</exception>
        public virtual void SetCapacity(int capacity)
        {
            // The equality test runs first, so a zero-length buffer asked for capacity 0 stays
            // zero-length instead of getting 16 slots.
            if (capacity == items.Length)
            {
                return;
            }
            if (capacity < size)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.f(), capacity, Text2.Messages2.aag());
            }
            // Reached only when size is 0 and the buffer is not already empty. A TrimToSize on an
            // empty list therefore leaves 16 slots, not 0.
            if (capacity == 0)
            {
                items = new float[DefaultCapacity];
                return;
            }
            float[] newItems = new float[capacity];
            // Only the first size slots are copied; slots past Count hold nothing that needs
            // keeping.
            Array.Copy(items, newItems, size);
            items = newItems;
        }

        /// <summary>
        /// Gets the number of elements in this list.
        /// </summary>
        public virtual int Count
        {
            get
            {
                return size;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the list has a fixed size.
        /// </summary>
        public virtual bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the list is readonly.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the list is synchronized with regards to accessing the elements of the list.
        /// </summary>
        public virtual bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a flag that is false for a plain list and true for a list that rejects duplicate values.
        /// </summary>
        public virtual bool AllowsNulls()
        {
            return false;
        }

        /// <summary>
        /// Gets an item for this index.
        /// </summary>
        /// <param name="index">The index of the item to access.</param>
        /// <returns>The element at the given index.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        public virtual float this[int index]
        {
            get
            {
                VerifyIndex(index);
                return items[index];
            }
        }

        /// <summary>
        /// Sets an item for this index.
        /// </summary>
        /// <param name="index">The index of the item to set.</param>
        /// <param name="value">The new value.</param>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        public virtual void SetSingle(int index, float value)
        {
            VerifyIndex(index);
            // The version is bumped only after the index check, so a rejected index leaves live
            // enumerators valid.
            version++;
            items[index] = value;
        }

        public virtual object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Adds an element to the end of the list, doubling the internal capacity if there is not enough room for the element.
        /// </summary>
        /// <param name="value">The element of to add.</param>
        /// <returns>The index of the added element.</returns>
        /// <exception cref="NotSupportedException">This list is readonly.</exception>
        public virtual int IndexOf(float value)
        {
            // Appends and returns the new element's index. The version is bumped only after any
            // growth, so a failed allocation leaves it unchanged.
            if (size == items.Length) EnsureCapacity(size + 1);
            version++;
            items[size] = value;
            // Post-increment returns the old size, which is the slot just written.
            return size++;
        }

        /// <summary>
        /// Adds the elements of the given list to the end of this list.
        /// </summary>
        /// <param name="col">The list to insert into the end of this list.</param>
        /// <exception cref="ArgumentNullException">The collection is null.</exception>
        public virtual void AddRange(FloatList col)
        {
            if (col == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            if (col.Count == 0)
            {
                return;
            }
            // For a wrapper argument, Count and GetBuffer both come from its inner list.
            if (size + col.Count > items.Length) EnsureCapacity(size + col.Count);
            version++;
            // GetBuffer is read after any growth. Adding a list to itself therefore copies from
            // the new buffer, which already holds the first size elements.
            Array.Copy(col.GetBuffer(), 0, items, size, col.Count);
            size += col.Count;
        }

        /// <summary>
        /// Adds the elements of the given array to the end of this list.
        /// </summary>
        /// <param name="col">The array to insert into the end of this list.</param>
        /// <exception cref="ArgumentNullException">The collection is null.</exception>
        public virtual void AddRange(float[] col)
        {
            if (col == null)
            {
                throw new ArgumentNullException(Text2.Messages2.B());
            }
            if (col.Length == 0)
            {
                return;
            }
            if (size + col.Length > items.Length) EnsureCapacity(size + col.Length);
            version++;
            Array.Copy(col, 0, items, size, col.Length);
            size += col.Length;
        }

        /// <summary>
        /// Searchs the list using binary search for the given value.
        /// </summary>
        /// <param name="value">The value to search for.</param>
        /// <returns>The index of the searched value if found, otherwise the bitwise complement of the index of the next larger element.</returns>
        public virtual int BinarySearch(float value)
        {
            // Only the used range is searched, and it must be sorted in the default float order
            // for the result to mean anything. A miss returns the complement of the insertion
            // point: searching 4 in [1, 3, 5] gives ~2, which is -3.
            return Array.BinarySearch(items, 0, size, value);
        }

        /// <summary>
        /// Clears all values in this list.
        /// </summary>
        public virtual void Clear()
        {
            // Clearing an empty list does not bump the version, so live enumerators on it stay
            // valid.
            if (size == 0)
            {
                return;
            }
            version++;
            // Zeroes the used slots and keeps the capacity.
            Array.Clear(items, 0, size);
            size = 0;
        }

        /// <summary>
        /// Clones all values into a new list.
        /// </summary>
        /// <returns>A cloned copy of this list.</returns>
        public virtual object Clone()
        {
            // The copy's buffer is exactly size long, and zero-length for an empty list, so its
            // first add triggers growth.
            FloatList lis = new FloatList(size);
            Array.Copy(items, 0, lis.items, 0, size);
            lis.size = size;
            lis.version = version;
            return lis;
        }

        /// <summary>
        /// Verifies if the given value is part of this list.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True if the value is in this list.</returns>
        public bool Contains(float value)
        {
            // Relies on LastIndexOf, which wrappers override, so it works on every view.
            return LastIndexOf(value) >= 0;
        }

        /// <summary>
        /// Copies all values into a new list.
        /// </summary>
        /// <returns>A new list with the same values.</returns>
        public virtual FloatList Duplicate()
        {
            FloatList t = new FloatList(size);
            Array.Copy(items, 0, t.items, 0, size);
            t.size = size;
            t.version = version;
            return t;
        }

        /// <summary>
        /// Copies the all of the elements of this list into an array from index 0.
        /// </summary>
        /// <param name="arrayy">The array to copy the elements into.</param>
        /// <exception cref="ArgumentNullException">The array is null.</exception>
        /// <exception cref="ArgumentException">The array is multidimensional or the list contains more elements than the array can hold.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        public virtual void CopyTo(float[] arrayy)
        {
            VerifyArray(arrayy, 0);
            // Only the first size elements are copied; target slots after them are left untouched.
            Array.Copy(items, arrayy, size);
        }

        /// <summary>
        /// Copies the all of the elements of this list into an array from a given index.
        /// </summary>
        /// <param name="arrayy">The array to copy the elements into.</param>
        /// <param name="index">The starting index in the array to copy the elements into.</param>
        /// <exception cref="ArgumentNullException">The array is null.</exception>
        /// <exception cref="ArgumentException">The array is multidimensional or the list contains more elements than the array can hold.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        public virtual void CopyTo(float[] arrayy, int index)
        {
            VerifyArray(arrayy, index);
            Array.Copy(items, 0, arrayy, index, size);
        }

        /// <summary>
        /// Gets an enumerator for iterating over the values in the list.
        /// </summary>
        /// <returns>A new enumerator to iterate over the values in the list.</returns>
        public virtual ISingleEnumerator GetEnumerator()
        {
            // Each call returns an independent enumerator bound to the version at this moment.
            return new FloatListEnumerator(this);
        }

        /// <summary>
        /// Returns the index of the first occurance of this value in the list searching from the left.
        /// </summary>
        /// <param name="value">The value to search for.</param>
        /// <returns>The index of the first occurence of the this value, or -1 if no occurence was found.</returns>
        public virtual int LastIndexOf(float value)
        {
            // Searches only the used range from index 0 and returns the first match, or -1.
            return Array.IndexOf(items, value, 0, size);
        }

        /// <summary>
        /// Inserts the element into the list at the given index.
        /// </summary>
        /// <param name="index">The index to insert the element into.</param>
        /// <param name="value">The element of to insert.</param>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        /// <exception cref="NotSupportedException">The list is readonly.</exception>
        public virtual void Insert(int index, float value)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }
            // index equal to size is allowed and appends at the end.
            if (index > size)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aah());
            }
            if (size == items.Length) EnsureCapacity(size + 1);
            version++;
            if (index < size)
            {
                // Shifts the tail up one slot; Array.Copy handles the overlapping source and
                // target. With size 4, inserting at 1 moves items[1..3] to items[2..4].
                Array.Copy(items, index, items, index + 1, size - index);
            }
            items[index] = value;
            size++;
        }

        /// <summary>
        /// Removes the first occurence of the element from the list.
        /// </summary>
        /// <param name="value">The element to remove.</param>
        /// <exception cref="NotSupportedException">The list is readonly.</exception>
        public virtual void Remove(float value)
        {
            // Only the first matching element is removed; a missing value is ignored without
            // error.
            int i = LastIndexOf(value);
            if (i >= 0)
            {
                RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes the element at the given index.
        /// </summary>
        /// <param name="index">The index of the element to remove.</param>
        /// <exception cref="NotSupportedException">The list is readonly.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        public virtual void RemoveAt(int index)
        {
            VerifyIndex(index);
            version++;
            // size is decremented before the comparison, so removing the last element skips the
            // copy. With size 5, RemoveAt(1) makes size 4 and moves 3 elements from index 2 down
            // to 1; RemoveAt(4) moves none.
            if (index < --size)
            {
                Array.Copy(items, index + 1, items, index, size - index);
            }
            // Zeroes the vacated slot at the old end.
            items[size] = 0;
        }

        /// <summary>
        /// Removes a range of elements.
        /// </summary>
        /// <param name="index">The starting index.</param>
        /// <param name="count">The amount of elements to remove.</param>
        /// <exception cref="ArgumentOutOfRangeException">The index or count is negative.</exception>
        /// <exception cref="NotSupportedException">The list is readonly.</exception>
        /// <exception cref="ArgumentException">The index or count is invalid.</exception>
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
            // index and count are already non-negative here; their sum may not pass size.
            if (index + count > size)
            {
                throw new ArgumentException(Text2.Messages2.aaI());
            }
            if (count == 0)
            {
                return;
            }
            version++;
            // With size 6, RemoveRange(1, 2) sets size to 4, moves items[3..5] to items[1..3],
            // then zeroes items[4..5].
            size -= count;
            if (index < size)
            {
                Array.Copy(items, index + count, items, index, size - index);
            }
            Array.Clear(items, size, count);
        }

        /// <summary>
        /// Reverses the entire list, incrementing the modified counter.
        /// </summary>
        /// <exception cref="NotSupportedException">The list is readonly.</exception>
        public virtual void Reverse()
        {
            // Lists of 0 or 1 element are left alone without bumping the version, so enumerators
            // survive a no-op reverse or sort.
            if (size <= 1)
            {
                return;
            }
            version++;
            Array.Reverse(items, 0, size);
        }

        /// <summary>
        /// Reverses the given section of the list, incrementing the modified counter.
        /// </summary>
        /// <param name="index">The starting index.</param>
        /// <param name="count">The amount of elements to include in the reversal.</param>
        /// <exception cref="NotSupportedException">The list is readonly.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        /// <exception cref="ArgumentException">The index or count is invalid.</exception>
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
            if (index + count > size)
            {
                throw new ArgumentException(Text2.Messages2.aaI());
            }
            // A count of 0 or 1 is a no-op, but the range checks above still run first, so a bad
            // range throws even then.
            if (count <= 1 || size <= 1)
            {
                return;
            }
            version++;
            Array.Reverse(items, index, count);
        }

        /// <summary>
        /// Sorts this list using the default comparer.
        /// </summary>
        /// <exception cref="NotSupportedException">The list is readonly.</exception>
        public virtual void Sort()
        {
            if (size <= 1)
            {
                return;
            }
            version++;
            Array.Sort(items, 0, size);
        }

        /// <summary>
        /// Sorts this list using a custom comparer.
        /// </summary>
        /// <param name="comparer">The comparer to sort with.</param>
        /// <exception cref="NotSupportedException">The list is readonly.</exception>
        public virtual void Sort(System.Collections.IComparer comparer)
        {
            if (size <= 1)
            {
                return;
            }
            version++;
            // A null comparer makes Array.Sort fall back to the default ordering.
            Array.Sort(items, 0, size, comparer);
        }

        /// <summary>
        /// Sorts a range of elements using the given comparer.
        /// </summary>
        /// <param name="index">The starting index of the range.</param>
        /// <param name="count">The count of the elements to include in the range sorting.</param>
        /// <param name="comparer">The comparer to use.</param>
        /// <exception cref="NotSupportedException">The list is readonly.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The index is invalid.</exception>
        /// <exception cref="ArgumentException">The index or count is invalid.</exception>
        public virtual void Sort(int index, int count, System.Collections.IComparer comparer)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.bM(), count, Text2.Messages2.aaG());
            }
            if (index + count > size)
            {
                throw new ArgumentException(Text2.Messages2.aaI());
            }
            if (count <= 1 || size <= 1)
            {
                return;
            }
            version++;
            Array.Sort(items, index, count, comparer);
        }

        /// <summary>
        /// Copies all of the elements of this list into a new array.
        /// </summary>
        /// <returns>A new array with the given elements.</returns>
        public virtual float[] ToArray()
        {
            float[] arr = new float[size];
            Array.Copy(items, arr, size);
            return arr;
        }

        /// <summary>
        /// Trim the inner list to the current size, setting the inner buffer to the amount of elements in the list.
        /// </summary>
        public virtual void TrimToSize()
        {
            // With size 0 this takes the SetCapacity(0) path, which allocates 16 slots unless the
            // buffer is already zero-length.
            SetCapacity(size);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The enumerator class implements IEnumerator, so this cast holds for the base list
            // and for wrappers, which return the inner list's enumerator.
            return (IEnumerator)GetEnumerator();
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                // The object must be a boxed float. A boxed double or int throws
                // InvalidCastException, and null throws NullReferenceException. The same holds for
                // the IList members below.
                SetSingle(index, (float)value);
            }
        }

        int IList.Add(object value)
        {
            // IndexOf here appends and returns the new index, which is what IList.Add expects.
            return IndexOf((float)value);
        }
        bool IList.Contains(object value)
        {
            return Contains((float)value);
        }
        int IList.IndexOf(object value)
        {
            // LastIndexOf returns the first match from the left, which is what IList.IndexOf
            // expects.
            return LastIndexOf((float)value);
        }
        void IList.Insert(int index, object value)
        {
            Insert(index, (float)value);
        }
        void IList.Remove(object value)
        {
            Remove((float)value);
        }
        void ICollection.CopyTo(Array arrayy, int index)
        {
            // Checked against the Array before the cast, so a null or multidimensional array gets
            // an argument exception. A one-dimensional array of another element type still fails
            // the cast.
            VerifyArray(arrayy, index);
            CopyTo((float[])arrayy, index);
        }
    }
}

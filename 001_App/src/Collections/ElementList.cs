/*
 * Stores Common2.Complex items in a growable array whose first m_count slots are in use, and
 * exposes list operations through its own members and through the non-generic IList and
 * ICollection interfaces. Growth goes through EnsureCapacity, which picks a new size and passes it
 * to SetCapacity, the only base method that replaces the array after construction. Each method
 * that changes the stored items increments m_modCount, and the nested ListEnumerator compares a
 * saved copy of it on every step, so a change made during enumeration throws. ReadOnly,
 * Synchronized and FixedSize return nested subclasses that keep no array of their own and forward
 * calls to the wrapped list, refusing changes, locking on its SyncRoot, or refusing values it
 * already holds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;



namespace Collections
{
    // A list whose items are stored in a Common2.Complex[] array. It can be wrapped
    // in a read-only, a synchronized or a fixed-size view.
    [Serializable]
    [DefaultMember("Item")]
    public class ElementList : App.Threading.IPairList, Common2.IListOf, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable, System.ICloneable
    {
        /// <summary>
        /// Capacity used by the parameterless constructor, by SetCapacity(0) and by EnsureCapacity
        /// when the current array is empty.
        /// </summary>
        private const int s_DefaultCapacity = 16;

        /// <summary>
        /// Backing store; slots at or past m_count hold default values because Clear, RemoveAt and
        /// RemoveRange reset the slots they vacate. It stays null in the wrapper subclasses, which
        /// is why they override every member that would read it.
        /// </summary>
        private Common2.Complex[] m_array;
        /// <summary>
        /// Number of items in use, always between 0 and m_array.Length for a list that owns its
        /// array.
        /// </summary>
        private int m_count;
        /// <summary>
        /// Change counter read by ListEnumerator; it is not serialized, so a deserialized list
        /// starts again at zero.
        /// </summary>
        [NonSerialized]
        private int m_modCount;


        #region Constructors & Initializers

        /// <summary>
        /// The flag only selects this overload; m_array is left null because the wrapper reads
        /// everything through the list it holds.
        /// </summary>
        private ElementList(InitFlag flag)
        {
            // Used by the wrapper classes, which keep no array of their own.
        }

        // Creates an empty list with the default capacity
        public ElementList()
        {
            // Allocates 16 slots up front, so the first 16 additions need no reallocation.
            m_array = new Common2.Complex[s_DefaultCapacity];
        }

        /// <summary>
        /// A capacity of zero is allowed and gives an empty array; the first addition then grows it
        /// to 16 through EnsureCapacity.
        /// </summary>
        public ElementList(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.a(), capacity, Text2.Messages2.aaG());
            }

            m_array = new Common2.Complex[capacity];
        }


        // Creates a list and copies the elements of the specified list
        public ElementList(ElementList value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }

            // Sized to exactly the source count, so the AddRange that follows never needs to grow
            // the array; for an empty source it returns at once and leaves a zero-length array.
            m_array = new Common2.Complex[value.Count];
            AddRange(value);
        }


        // Creates a list and copies the elements of the specified array
        public ElementList(Common2.Complex[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(Text2.Messages2.B());
            }

            // Same sizing as the list overload: the copy fits exactly, and a zero-length source
            // leaves a zero-length array.
            m_array = new Common2.Complex[value.Length];
            AddRange(value);
        }

        #endregion

        #region IList implementation

        // Protected so that the wrapper classes can reach the array
        // of the list they wrap
        protected virtual Common2.Complex[] GetItems()
        {
            // AddRange(ElementList) reads the source through this method, so a wrapper passed as
            // the source supplies the array of the list it wraps instead of its own null field.
            return m_array;
        }


        public virtual int GetCapacity()
        {
            return m_array.Length;
        }

        /// <summary>
        /// Replaces the backing array, keeping the first m_count items; it does not touch
        /// m_modCount, so enumerators stay valid across a resize.
        /// </summary>
        public virtual void SetCapacity(int value)
        {
            // Asking for the current length is a no-op, which also keeps TrimToSize cheap when the
            // array is already exact.
            if (value == m_array.Length)
            {
                return;
            }

            // Shrinking below the item count would drop items, so it is rejected.
            if (value < m_count)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.f(), value, Text2.Messages2.aag());
            }

            // Reached only when the list is empty (a non-empty list failed the check above), and
            // allocates 16 slots rather than a zero-length array, so trimming an empty list leaves
            // it at capacity 16.
            if (value == 0)
            {
                m_array = new Common2.Complex[s_DefaultCapacity];
                return;
            }

            Common2.Complex[] newArray = new Common2.Complex[value];
            // Copies only the used slots; the rest of the new array starts at default values.
            Array.Copy(m_array, newArray, m_count);
            m_array = newArray;
        }

        public virtual int Count
        {
            get
            {
                return m_count;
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
        /// Overridden by FixedSizeList to return true; the other wrappers report what the wrapped
        /// list reports.
        /// </summary>
        public virtual bool IsView()
        {
            return false;
        }

        public virtual Common2.Complex get_Item(int index)
        {
            // Bounds are checked against m_count, not the array length, so unused slots can never
            // be read.
            CheckIndex(index);
            return m_array[index];
        }

        public virtual void SetPair(int index, Common2.Complex value)
        {
            CheckIndex(index);
            // Replacing an item counts as a change, so an open enumerator throws on its next step.
            m_modCount++;
            m_array[index] = value;
        }

        /// <summary>
        /// The interface indexer is read-only here and goes through the virtual getter, so wrappers
        /// apply their own behavior.
        /// </summary>
        Common2.Complex App.Threading.IPairList.this[int index] { get { return get_Item(index); } }
        object IList.this[int index]
        {
            get
            {
                return get_Item(index);
            }
            set
            {
                // The cast throws InvalidCastException for a value of another type before SetPair
                // runs.
                SetPair(index, (Common2.Complex)value);
            }
        }


        public virtual object SyncRoot
        {
            get
            {
                // A plain list locks on itself; SynchronizedList reads this when it is built, so
                // wrappers stacked on the same list share one lock object.
                return this;
            }
        }

        /// <summary>
        /// Appends value at the end and returns the index it was stored at, which is the count
        /// before the call. Example: with 3 items it writes slot 3 and returns 3, leaving a count
        /// of 4.
        /// </summary>
        public virtual int IndexOf(Common2.Complex value)
        {
            // Growth happens only when the array is exactly full; EnsureCapacity then at least
            // doubles it, so repeated appends cost amortized constant time.
            if (m_count == m_array.Length)
            {
                EnsureCapacity(m_count + 1);
            }

            m_modCount++;
            m_array[m_count] = value;
            // Post-increment returns the old count, which is the new item's index.
            return m_count++;
        }


        int IList.Add(object value)
        {
            // Backs IList.Add, so Add returns the index produced by the method above.
            return IndexOf((Common2.Complex)value);
        }

        public virtual void AddRange(ElementList value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }
            if (value.Count < 1)
            {
                return;
            }

            // Example: 10 items in a 16-slot array plus 40 incoming needs 50; doubling gives 32,
            // which is too small, so EnsureCapacity uses 50.
            if (m_count + value.Count > m_array.Length)
            {
                EnsureCapacity(m_count + value.Count);
            }

            m_modCount++;
            // The source is read through GetItems so wrappers work as sources; since the source
            // array is read after any growth, adding a list to itself copies from its reallocated
            // array into the free space behind its items.
            Array.Copy(value.GetItems(), 0, m_array, m_count, value.Count);
            // Count is raised only after the copy succeeds, so the new items become visible
            // together.
            m_count += value.Count;
        }


        public virtual void AddRange(Common2.Complex[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(Text2.Messages2.B());
            }
            if (value.Length < 1)
            {
                return;
            }

            if (m_count + value.Length > m_array.Length)
            {
                EnsureCapacity(m_count + value.Length);
            }

            m_modCount++;
            Array.Copy(value, 0, m_array, m_count, value.Length);
            m_count += value.Length;
        }


        public virtual int BinarySearch(Common2.Complex value)
        {
            // Searches only the used slots with the default comparer; the result is meaningful
            // only when those slots are sorted in that order, and a miss returns the bitwise
            // complement of the insertion point as Array.BinarySearch does.
            return Array.BinarySearch(m_array, 0, m_count, value);
        }


        public virtual void Clear()
        {
            // An empty list returns without incrementing m_modCount, so clearing it does not
            // invalidate enumerators.
            if (m_count < 1)
            {
                return;
            }

            m_modCount++;
            // Only the used slots need resetting because slots past m_count are already default.
            Array.Clear(m_array, 0, m_count);
            m_count = 0;
        }


        public virtual object Clone()
        {
            // The copy's capacity equals the item count, not this list's capacity; for an empty
            // list that is a zero-length array, which grows to 16 on the first addition.
            ElementList result = new ElementList(m_count);
            Array.Copy(m_array, 0, result.m_array, 0, m_count);
            result.m_count = m_count;
            // The change counter is carried over to the copy.
            result.m_modCount = m_modCount;
            return result;
        }


        public bool Contains(Common2.Complex value)
        {
            // True when the value occurs anywhere among the used slots.
            return LastIndexOf(value) >= 0;
        }

        bool IList.Contains(object value)
        {
            return Contains((Common2.Complex)value);
        }
        public virtual void CopyTo(Common2.Complex[] array)
        {
            CheckTargetArray(array, 0);
            // CheckTargetArray has already confirmed that m_count items fit from index 0.
            Array.Copy(m_array, array, m_count);
        }


        public virtual void CopyTo(Common2.Complex[] array, int arrayIndex)
        {
            CheckTargetArray(array, arrayIndex);
            Array.Copy(m_array, 0, array, arrayIndex, m_count);
        }


        void ICollection.CopyTo(Array array, int arrayIndex)
        {
            // Bounds are validated before the cast, so an array with the wrong element type passes
            // the checks and then fails with InvalidCastException.
            CheckTargetArray(array, arrayIndex);
            CopyTo((Common2.Complex[])array, arrayIndex);
        }

        public virtual Common2.IEnumeratorOf GetEnumerator()
        {
            // The enumerator records this list's m_modCount at creation, so later changes to this
            // list make its MoveNext, Reset and Current throw.
            return new ListEnumerator(this);
        }


        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The cast relies on ListEnumerator implementing IEnumerator as well as
            // Common2.IEnumeratorOf.
            return (System.Collections.IEnumerator)GetEnumerator();
        }


        public virtual int LastIndexOf(Common2.Complex value)
        {
            // Array.IndexOf scans forward over the used slots, so this returns the lowest index
            // holding the value, or -1 when no used slot holds it.
            return Array.IndexOf(m_array, value, 0, m_count);
        }


        int IList.IndexOf(object value)
        {
            // IList.IndexOf routes here, so the IList view also gets the lowest matching index.
            return LastIndexOf((Common2.Complex)value);
        }


        public virtual void Insert(int index, Common2.Complex value)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }

            // An index equal to the count is accepted and appends the value at the end.
            if (index > m_count)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aah());
            }

            if (m_count == m_array.Length)
            {
                EnsureCapacity(m_count + 1);
            }

            m_modCount++;

            if (index < m_count)
            {
                // Shifts the tail one slot right to open a gap. Example: 4 items, insert at 1
                // moves the 3 items at 1..3 to 2..4.
                Array.Copy(m_array, index, m_array, index + 1, m_count - index);
            }

            m_array[index] = value;
            m_count++;
        }


        void IList.Insert(int index, object value)
        {
            Insert(index, (Common2.Complex)value);
        }

        public static ElementList ReadOnly(ElementList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }

            // The view holds a reference to the list, so later changes made through the list show
            // through it.
            return new ReadOnlyList(list);
        }


        public virtual void Remove(Common2.Complex value)
        {
            // Finds the lowest matching index, so only the first occurrence is removed; a missing
            // value is ignored without error.
            int index = LastIndexOf(value);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }


        void IList.Remove(object value)
        {
            Remove((Common2.Complex)value);
        }


        public virtual void RemoveAt(int index)
        {
            CheckIndex(index);
            m_modCount++;

            // The count is reduced before the comparison, so the test checks whether any items sit
            // after the removed one. Example: 5 items, remove at 2 gives a count of 4 and moves
            // the 2 items at 3..4 down to 2..3.
            if (index < --m_count)
            {
                Array.Copy(m_array, index + 1, m_array, index, m_count - index);
            }

            // The old last slot is now past m_count and is reset to keep the rule that unused
            // slots hold default values.
            m_array[m_count] = default(Common2.Complex);
        }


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
            // Checked before the zero-count shortcut, so an out-of-range index with count 0 still
            // throws once it passes the earlier checks.
            if (index + count > m_count)
            {
                throw new ArgumentException(Text2.Messages2.aaI());
            }
            if (count == 0)
            {
                return;
            }

            m_modCount++;
            // Example: 10 items, removing 4 at index 3 sets the count to 6, moves the 3 items at
            // 7..9 down to 3..5, then resets slots 6..9.
            m_count -= count;

            if (index < m_count)
            {
                Array.Copy(m_array, index + count, m_array, index, m_count - index);
            }

            // Resets the count vacated slots that now lie past the new m_count.
            Array.Clear(m_array, m_count, count);
        }


        public virtual void Reverse()
        {
            if (m_count < 2)
            {
                return;
            }

            m_modCount++;

            Array.Reverse(m_array, 0, m_count);
        }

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
            if (index + count > m_count)
            {
                throw new ArgumentException(Text2.Messages2.aaI());
            }

            // Arguments are validated first; fewer than two items in the range means nothing would
            // change, so m_modCount is left alone.
            if (count < 2 || m_count < 2)
            {
                return;
            }

            m_modCount++;

            Array.Reverse(m_array, index, count);
        }


        public virtual void Sort()
        {
            if (m_count < 2)
            {
                return;
            }

            m_modCount++;
            // Sorts only used slots with the default comparer, which must be able to compare the
            // items or Array.Sort throws InvalidOperationException.
            Array.Sort(m_array, 0, m_count);
        }

        public virtual void Sort(IComparer comparer)
        {
            if (m_count < 2)
            {
                return;
            }

            m_modCount++;
            // A null comparer makes Array.Sort fall back to the default comparer.
            Array.Sort(m_array, 0, m_count, comparer);
        }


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
            if (index + count > m_count)
            {
                throw new ArgumentException(Text2.Messages2.aaI());
            }

            if (count < 2 || m_count < 2)
            {
                return;
            }

            m_modCount++;
            Array.Sort(m_array, index, count, comparer);
        }

        public static ElementList Synchronized(ElementList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }

            // The wrapper captures the list's SyncRoot now, so callers that lock on SyncRoot
            // themselves share the wrapper's lock.
            return new SynchronizedList(list);
        }


        public virtual Common2.Complex[] ToArray()
        {
            // Returns a new array sized to the count, so changing it does not affect the list.
            Common2.Complex[] result = new Common2.Complex[m_count];
            Array.Copy(m_array, result, m_count);
            return result;
        }


        public virtual void TrimToSize()
        {
            // For an empty list this gives capacity 16, not 0, because SetCapacity treats 0 as the
            // default size.
            SetCapacity(m_count);
        }

        public static ElementList FixedSize(ElementList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(Text2.Messages2.A());
            }

            // Rejects a list that holds any value twice: the lowest index of item i is below i
            // exactly when an equal item appears earlier. Index 0 is skipped because nothing can
            // precede it.
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list.LastIndexOf(list.get_Item(i)) < i)
                {
                    throw new ArgumentException(Text2.Messages2.A(), Text2.Messages2.aai());
                }
            }

            return new FixedSizeList(list);
        }

        #endregion

        #region Utility methods

        /// <summary>
        /// Before the first MoveNext the index is -1, and after the last it equals the count, so
        /// Current throws in both states.
        /// </summary>
        private void CheckEnumeratorIndex(int index)
        {
            if (index < 0 || index >= m_count)
            {
                throw new InvalidOperationException(Text2.Messages2.aaJ());
            }
        }


        /// <summary>
        /// Compares the count saved by an enumerator with the current one; any difference means the
        /// list changed since the enumerator was created.
        /// </summary>
        private void CheckModCount(int innerModCount)
        {
            if (innerModCount != m_modCount)
            {
                throw new System.InvalidOperationException(Text2.Messages2.aaj());
            }
        }

        /// <summary>
        /// Shared by every CopyTo overload: the target must be a non-null, single-dimension array
        /// with room for all m_count items starting at arrayIndex.
        /// </summary>
        private void CheckTargetArray(Array array, int arrayIndex)
        {
            if (array == null)
                throw new ArgumentNullException(Text2.Messages2.B());

            if (array.Rank > 1)
                throw new ArgumentException(Text2.Messages2.aaK(), Text2.Messages2.B());

            // Check target array bounds
            if (arrayIndex < 0)
                throw new ArgumentOutOfRangeException(Text2.Messages2.b(), arrayIndex, Text2.Messages2.aaG());
            // arrayIndex must fall inside the array, not just at or before its end.
            if (arrayIndex >= array.Length)
                throw new ArgumentException(Text2.Messages2.aak(), Text2.Messages2.b());
            // Example: 5 items into a 10-slot array need arrayIndex of at most 5.
            if (m_count > array.Length - arrayIndex)
                throw new ArgumentException(Text2.Messages2.aaL(), Text2.Messages2.B());
        }


        private void EnsureCapacity(int min)
        {
            // Doubles the current length, or uses 16 when it is zero, then takes the larger of
            // that and min. Example: a full 16-slot array needing 17 grows to 32.
            int newCapacity = (m_array.Length == 0) ? s_DefaultCapacity : m_array.Length << 1; //equivalent for *2
            if (newCapacity < min)
            {
                newCapacity = min;
            }
            SetCapacity(newCapacity);
        }


        /// <summary>
        /// Shared by the indexer and RemoveAt: valid indexes run from 0 to m_count - 1.
        /// </summary>
        private void CheckIndex(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aaG());
            }
            if (index >= m_count)
            {
                throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(), index, Text2.Messages2.aal());
            }
        }


        #endregion

        #region The Mysterious Synchronized Read-only and Fixed Size Arrays

        /// <summary>
        /// Its only use is to select the private constructor that leaves the array unallocated.
        /// </summary>
        private enum InitFlag
        {
            Default = 0,
        }
        [Serializable]
        private sealed class ListEnumerator : Common2.IEnumeratorOf, IEnumerator
        {
            /// <summary>
            /// The list the enumerator reads from; it is the list that created it, even when that
            /// call came through a wrapper.
            /// </summary>
            private readonly ElementList m_list;
            /// <summary>
            /// Snapshot of m_modCount taken at creation and compared on every step.
            /// </summary>
            private readonly int m_version;
            private int m_index;


            internal ListEnumerator(ElementList list)
            {
                m_list = list;
                m_version = list.m_modCount;
                m_index = -1;
            }

            public Common2.Complex Current
            {
                get
                {
                    // The index check runs before the change check, so reading Current outside the
                    // valid range reports the index error even if the list also changed.
                    m_list.CheckEnumeratorIndex(m_index);
                    m_list.CheckModCount(m_version);
                    return m_list.get_Item(m_index);
                }
            }
            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }


            public bool MoveNext()
            {
                m_list.CheckModCount(m_version);
                // Advances first and then compares, so once the end is passed the index equals the
                // count and Current throws.
                return ++m_index < m_list.Count;
            }


            public void Reset()
            {
                // Reset also fails after a change, so the enumerator cannot be reused once the
                // list has been modified.
                m_list.CheckModCount(m_version);
                m_index = -1;
            }
        }
        [Serializable]
        [DefaultMember("Item")]
        private sealed class ReadOnlyList : ElementList
        {
            /// <summary>
            /// The list being viewed; reads forward to it and every change method throws
            /// NotSupportedException.
            /// </summary>
            private ElementList m_list;

            internal ReadOnlyList(ElementList value)
                : base(InitFlag.Default)
            {
                m_list = value;
            }

            protected override Common2.Complex[] GetItems()
            {
                // Lets this view serve as the source of AddRange on another list.
                return m_list.GetItems();
            }

            public override int GetCapacity()
            {
                return m_list.GetCapacity();
            }

            public override void SetCapacity(int value)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override int Count
            {
                get { return m_list.Count; }
            }

            public override bool IsFixedSize
            {
                // Reports fixed size as well as read-only, since no method here can add or remove
                // items.
                get { return true; }
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override bool IsSynchronized
            {
                get { return m_list.IsSynchronized; }
            }

            public override bool IsView()
            {
                return m_list.IsView();
            }

            public override Common2.Complex get_Item(int index)
            {
                return m_list.get_Item(index);
            }

            public override void SetPair(int index, Common2.Complex value)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override object SyncRoot
            {
                get { return m_list.SyncRoot; }
            }

            public override int IndexOf(Common2.Complex value)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override void AddRange(ElementList value)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override void AddRange(Common2.Complex[] value)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override int BinarySearch(Common2.Complex value)
            {
                return m_list.BinarySearch(value);
            }

            public override void Clear()
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override object Clone()
            {
                // Clones the wrapped list and wraps the copy, so the clone is read-only too and
                // does not share items with the original.
                return new ReadOnlyList((ElementList)m_list.Clone());
            }

            public override void CopyTo(Common2.Complex[] array)
            {
                m_list.CopyTo(array);
            }

            public override void CopyTo(Common2.Complex[] array, int arrayIndex)
            {
                m_list.CopyTo(array, arrayIndex);
            }

            public override Common2.IEnumeratorOf GetEnumerator()
            {
                // The enumerator comes from the wrapped list, so it tracks that list's changes.
                return m_list.GetEnumerator();
            }

            public override int LastIndexOf(Common2.Complex value)
            {
                return m_list.LastIndexOf(value);
            }

            public override void Insert(int index, Common2.Complex value)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Remove(Common2.Complex value)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override void RemoveAt(int index)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override void RemoveRange(int index, int count)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());

            }

            public override void Reverse()
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Reverse(int index, int count)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Sort()
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Sort(IComparer comparer)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }

            public override Common2.Complex[] ToArray()
            {
                return m_list.ToArray();
            }

            public override void TrimToSize()
            {
                throw new System.NotSupportedException(Text2.Messages2.aEa());
            }
        }


        [Serializable]
        [DefaultMember("Item")]
        private sealed class SynchronizedList : ElementList
        {
            /// <summary>
            /// The list all calls are forwarded to while holding m_syncRoot.
            /// </summary>
            private ElementList m_list;
            /// <summary>
            /// Taken from the wrapped list's SyncRoot when the wrapper is built; all locked calls
            /// use it.
            /// </summary>
            private object m_syncRoot;

            internal SynchronizedList(ElementList value)
                : base(InitFlag.Default)
            {
                m_syncRoot = value.SyncRoot;
                m_list = value;
            }

            protected override Common2.Complex[] GetItems()
            {
                Common2.Complex[] result;
                // The lock covers only the read of the reference; the array returned can be
                // replaced by a later resize.
                lock (m_syncRoot) { result = m_list.GetItems(); }
                return result;
            }

            public override int GetCapacity()
            {
                int result;
                lock (m_syncRoot) { result = m_list.GetCapacity(); }
                return result;
            }

            public override void SetCapacity(int value)
            {
                lock (m_syncRoot) { m_list.SetCapacity(value); }
            }

            public override int Count
            {
                get
                {
                    int result;
                    lock (m_syncRoot) { result = m_list.Count; }
                    return result;
                }
            }

            public override bool IsFixedSize
            {
                get
                {
                    // These flags are read without the lock.
                    return m_list.IsFixedSize;
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return m_list.IsReadOnly;
                }
            }

            public override bool IsSynchronized
            {
                get
                {
                    return true;
                }
            }

            public override bool IsView()
            {
                return m_list.IsView();
            }

            public override Common2.Complex get_Item(int index)
            {
                Common2.Complex result;
                lock (m_syncRoot) { result = m_list.get_Item(index); }
                return result;
            }

            public override void SetPair(int index, Common2.Complex value)
            {
                lock (m_syncRoot) { m_list.SetPair(index, value); }
            }

            public override object SyncRoot
            {
                get
                {
                    return m_syncRoot;
                }
            }

            public override int IndexOf(Common2.Complex value)
            {
                int result;
                lock (m_syncRoot) { result = m_list.IndexOf(value); }
                return result;
            }

            public override void AddRange(ElementList value)
            {
                lock (m_syncRoot) { m_list.AddRange(value); }
            }

            public override void AddRange(Common2.Complex[] value)
            {
                lock (m_syncRoot) { m_list.AddRange(value); }
            }

            public override int BinarySearch(Common2.Complex value)
            {
                int result;
                lock (m_syncRoot) { result = m_list.BinarySearch(value); }
                return result;
            }

            public override void Clear()
            {
                lock (m_syncRoot) { m_list.Clear(); }
            }

            public override object Clone()
            {
                object result;
                // The new wrapper is built around a clone, so it locks on the clone's SyncRoot,
                // not on this wrapper's lock.
                lock (m_syncRoot) { result = new SynchronizedList((ElementList)m_list.Clone()); }
                return result;
            }

            public override void CopyTo(Common2.Complex[] array)
            {
                lock (m_syncRoot) { m_list.CopyTo(array); }
            }

            public override void CopyTo(Common2.Complex[] array, int arrayIndex)
            {
                lock (m_syncRoot) { m_list.CopyTo(array, arrayIndex); }
            }

            public override Common2.IEnumeratorOf GetEnumerator()
            {
                Common2.IEnumeratorOf result;
                // The lock covers only creating the enumerator; stepping through it is done
                // outside the lock.
                lock (m_syncRoot) { result = m_list.GetEnumerator(); }
                return result;
            }

            public override int LastIndexOf(Common2.Complex value)
            {
                int result;
                lock (m_syncRoot) { result = m_list.LastIndexOf(value); }
                return result;
            }

            public override void Insert(int index, Common2.Complex value)
            {
                lock (m_syncRoot) { m_list.Insert(index, value); }
            }

            public override void Remove(Common2.Complex value)
            {
                lock (m_syncRoot) { m_list.Remove(value); }
            }

            public override void RemoveAt(int index)
            {
                lock (m_syncRoot) { m_list.RemoveAt(index); }
            }

            public override void RemoveRange(int index, int count)
            {
                lock (m_syncRoot) { m_list.RemoveRange(index, count); }
            }

            public override void Reverse()
            {
                lock (m_syncRoot) { m_list.Reverse(); }
            }

            public override void Reverse(int index, int count)
            {
                lock (m_syncRoot) { m_list.Reverse(index, count); }
            }

            public override void Sort()
            {
                lock (m_syncRoot) { m_list.Sort(); }
            }

            public override void Sort(IComparer comparer)
            {
                lock (m_syncRoot) { m_list.Sort(comparer); }
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                lock (m_syncRoot) { m_list.Sort(index, count, comparer); }
            }

            public override Common2.Complex[] ToArray()
            {
                Common2.Complex[] result;
                lock (m_syncRoot) { result = m_list.ToArray(); }
                return result;
            }

            public override void TrimToSize()
            {
                lock (m_syncRoot) { m_list.TrimToSize(); }
            }
        }


        [Serializable]
        [DefaultMember("Item")]
        private sealed class FixedSizeList : ElementList
        {
            /// <summary>
            /// The list all calls go to; this view adds checks that stop any value from being
            /// stored twice.
            /// </summary>
            private ElementList m_list;

            internal FixedSizeList(ElementList value)
                : base(InitFlag.Default)
            {
                m_list = value;
            }

            protected override Common2.Complex[] GetItems()
            {
                return m_list.GetItems();
            }

            public override int GetCapacity()
            {
                return m_list.GetCapacity();
            }

            public override void SetCapacity(int value)
            {
                m_list.SetCapacity(value);
            }

            public override int Count
            {
                get { return m_list.Count; }
            }

            public override bool IsFixedSize
            {
                get { return m_list.IsFixedSize; }
            }

            public override bool IsReadOnly
            {
                get { return m_list.IsReadOnly; }
            }

            public override bool IsSynchronized
            {
                get { return m_list.IsSynchronized; }
            }

            public override bool IsView()
            {
                // The only class here that reports itself as a view.
                return true;
            }

            public override Common2.Complex get_Item(int index)
            {
                return m_list.get_Item(index);
            }

            public override void SetPair(int index, Common2.Complex value)
            {
                // Replacing an item with an equal value at the same index is allowed; an equal
                // value elsewhere makes the replacement throw.
                CheckReplace(index, value);
                m_list.SetPair(index, value);
            }

            public override object SyncRoot
            {
                get { return m_list.SyncRoot; }
            }

            public override int IndexOf(Common2.Complex value)
            {
                // Appending a value the list already holds throws before the wrapped list is
                // touched.
                CheckInsert(value);
                return m_list.IndexOf(value);
            }

            public override void AddRange(ElementList value)
            {
                // Every item is checked, against the list and the items before it in the batch,
                // before any is added, so a rejected item leaves the wrapped list unchanged.
                int index = 0;
                foreach (Common2.Complex item in value)
                {
                    CheckInsert(item);
                    // The second check rejects a value that appears earlier in the batch itself,
                    // since its lowest index in the batch is then below its position. Example: for
                    // a batch holding values p, q, p, the second p has position 2 but lowest index
                    // 0.
                    if (value.LastIndexOf(item) < index++)
                    {
                        throw new System.NotSupportedException(Text2.Messages2.aEB());
                    }
                }
                m_list.AddRange(value);
            }

            public override void AddRange(Common2.Complex[] value)
            {
                int index = 0;
                foreach (Common2.Complex item in value)
                {
                    CheckInsert(item);
                    // Same duplicate rule as the list overload, using Array.IndexOf over the whole
                    // input array.
                    if (System.Array.IndexOf(value, item) < index++)
                    {
                        throw new System.NotSupportedException(Text2.Messages2.aEB());
                    }
                }
                m_list.AddRange(value);
            }

            public override int BinarySearch(Common2.Complex value)
            {
                return m_list.BinarySearch(value);
            }

            public override void Clear()
            {
                // Clearing goes through unchecked; an empty list cannot hold a duplicate.
                m_list.Clear();
            }

            public override object Clone()
            {
                // The clone gets the same duplicate checks over a copy of the wrapped list's
                // items.
                return new FixedSizeList((ElementList)m_list.Clone());
            }

            public override void CopyTo(Common2.Complex[] array)
            {
                m_list.CopyTo(array);
            }

            public override void CopyTo(Common2.Complex[] array, int arrayIndex)
            {
                m_list.CopyTo(array, arrayIndex);
            }

            public override Common2.IEnumeratorOf GetEnumerator()
            {
                return m_list.GetEnumerator();
            }

            public override int LastIndexOf(Common2.Complex value)
            {
                return m_list.LastIndexOf(value);
            }

            public override void Insert(int index, Common2.Complex value)
            {
                CheckInsert(value);
                // Only the value is checked here; the index is validated by the wrapped list.
                m_list.Insert(index, value);
            }

            public override void Remove(Common2.Complex value)
            {
                // Removals, reordering and capacity changes pass through unchecked because they
                // cannot create a duplicate.
                m_list.Remove(value);
            }

            public override void RemoveAt(int index)
            {
                m_list.RemoveAt(index);
            }

            public override void RemoveRange(int index, int count)
            {
                m_list.RemoveRange(index, count);
            }

            public override void Reverse()
            {
                m_list.Reverse();
            }

            public override void Reverse(int index, int count)
            {
                m_list.Reverse(index, count);
            }

            public override void Sort()
            {
                m_list.Sort();
            }

            public override void Sort(IComparer comparer)
            {
                m_list.Sort(comparer);
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                m_list.Sort(index, count, comparer);
            }

            public override Common2.Complex[] ToArray()
            {
                return m_list.ToArray();
            }

            public override void TrimToSize()
            {
                m_list.TrimToSize();
            }

            #region helpers
            // A value may not be added if the list already holds it.
            private void CheckInsert(Common2.Complex value)
            {
                // Searches the wrapped list through this class's LastIndexOf.
                if (LastIndexOf(value) >= 0)
                {
                    throw new System.NotSupportedException(Text2.Messages2.aEB());
                }
            }

            // A value may only replace an item if it is not held at another index.
            private void CheckReplace(int index, Common2.Complex value)
            {
                // The search returns the lowest index of the value, and the duplicate check at
                // construction keeps at most one match in the list.
                int i = LastIndexOf(value);
                if (i >= 0 && i != index)
                {
                    throw new System.NotSupportedException(Text2.Messages2.aEB());
                }
            }
            #endregion
        }
        #endregion
    }

    }

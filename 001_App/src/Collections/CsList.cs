/*
 * A growable, array-backed list of ClientConfig items, plus three private wrapper subclasses that
 * change its behaviour without copying its items: a read-only view, a lock-guarded view and a view
 * that rejects duplicate items. The base list keeps its items in _items[0.._size-1], grows through
 * EnsureCapacity, and bumps _version on every change so that its enumerator can detect changes
 * made during a walk. The static ReadOnly, Synchronized and WithoutDuplicates factories build the
 * wrappers through the Sentinel constructor. Each wrapper keeps the original list in its own _list
 * field and forwards calls to it, refusing the call, taking a lock or checking uniqueness first.
 * Equality lookups go through Array.IndexOf, and ordering goes through Array.Sort and
 * Array.BinarySearch.
 */
using System;
using System.Collections;
using App.Threading;
using Common2;
using Text2;

namespace Collections
{
	[Serializable]
	[System.Reflection.DefaultMemberAttribute("Item")]
	public class CsList : IVectorList, ICsList, IList, ICollection, IEnumerable, ICloneable
	{
        /// <summary>
        /// Capacity used by the parameterless constructor, by EnsureCapacity when the array has
        /// length zero, and by SetCapacity when asked for zero.
        /// </summary>
        private const int _defaultCapacity = 16;
        /// <summary>
        /// Backing array. Slots from _size up to its length hold default values, because new arrays
        /// start that way, SetCapacity copies only live items, and Clear, RemoveAt and RemoveRange
        /// clear the slots they vacate.
        /// </summary>
        private ClientConfig[] _items;
        /// <summary>
        /// Number of live items. For a base list it stays between 0 and _items.Length, since every
        /// growth path runs before _size is raised.
        /// </summary>
        private int _size;
        /// <summary>
        /// Change counter that CsListEnumerator compares against its snapshot. Because it is not
        /// serialized, it restarts at 0 after deserialization.
        /// </summary>
        [NonSerialized]
        private int _version;

        // Constructors
        private CsList(Sentinel marker)
        {
            // no-op
        }

        public CsList()
        {
            _items = new ClientConfig[_defaultCapacity];
        }

        public CsList(int capacity)
        {
            // Zero is accepted and gives a zero-length array; the first add then grows it to
            // _defaultCapacity through EnsureCapacity.
            if (capacity < 0) {
                throw new ArgumentOutOfRangeException(Messages2.a(), capacity, Messages2.aaG());
            }
            _items = new ClientConfig[capacity];
        }

        public CsList(CsList list)
        {
            if (list == null) {
                throw new ArgumentNullException(Messages2.A());
            }
            // The array is sized exactly to the source count, so AppendList never needs to grow
            // it. AppendList also sets _size and, unless the source is empty, bumps _version.
            _items = new ClientConfig[list.Count];
            AppendList(list);
        }

        public CsList(ClientConfig[] array)
        {
            if (array == null) {
                throw new ArgumentNullException(Messages2.B());
            }
            // The items are copied, so later writes to the caller's array do not show up in this
            // list.
            _items = new ClientConfig[array.Length];
            Array.Copy(array, 0, _items, 0, array.Length);
            _size = array.Length;
        }

        /// <summary>
        /// Returns the backing array itself, not a copy, including unused slots past Count.
        /// AppendList reads it from the source list together with that list's Count, and the
        /// wrappers override it to reach the array of the list they wrap.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected virtual ClientConfig[] GetItems()
        {
            return _items;
        }

        // Get/Sets the capacity of this list.  The capacity is the size of
        // the internal array used to hold items.  When set, the internal 
        // array of the list is reallocated to the given capacity.
        //
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int GetCapacity()
        {
            return _items.Length;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetCapacity(int capacity)
        {
            // Asking for the current length does nothing, not even a reallocation.
            if (capacity == _items.Length) {
                return;
            }
            // Shrinking below the item count would drop items, so it is refused.
            if (capacity < _size) {
                throw new ArgumentOutOfRangeException(Messages2.f(), capacity, Messages2.aag());
            }
            // An empty list asked for zero capacity gets a fresh array of _defaultCapacity rather
            // than a zero-length one, unless its array is already zero-length, in which case the
            // first check returns early.
            if (capacity == 0) {
                _items = new ClientConfig[_defaultCapacity];
                return;
            }
            ClientConfig[] newItems = new ClientConfig[capacity];
            // Only the live items are copied; the rest of the new array stays default.
            Array.Copy(_items, newItems, _size);
            _items = newItems;
        }

        public virtual int Count
        {
            get { return _size; }
        }

        public virtual bool IsFixedSize {
            get { return false; }
        }

        public virtual bool IsReadOnly {
            get { return false; }
        }

        public virtual bool IsSynchronized {
            get { return false; }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsUnique()
        {
            // The plain list allows duplicates. Only UniqueCsList answers true; the other two
            // wrappers pass the question on to the list they wrap.
            return false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual ClientConfig get_Item(int index)
        {
            // The index is checked against _size, not capacity, so slots past Count cannot be read
            // even though the array holds them.
            CheckIndex(index);
            return _items[index];
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetVector(int index, ClientConfig value)
        {
            CheckIndex(index);
            // Replacing an item counts as a change, so any enumerator opened before this call
            // fails on its next use.
            _version++;
            _items[index] = value;
        }

        /// <summary>
        /// These explicit interface members route to the virtual methods, so wrapper overrides also
        /// apply when the list is used through IVectorList or IList.
        /// </summary>
        ClientConfig IVectorList.this[int index] { get { return get_Item(index); } }
        object IList.this[int index] {
            get { return get_Item(index); }
            // A value that is not a ClientConfig fails the cast with InvalidCastException before
            // anything is written.
            set { SetVector(index, (ClientConfig)value); }
        }

        public virtual object SyncRoot {
            // The list locks on itself. SynchronizedCsList captures this object, so its locks
            // agree with any code that locks the list's SyncRoot.
            get { return this; }
        }

        // Adds the given object to the end of this list. The size of the list is
        // increased by one. If required, the capacity of the list is doubled
        // before adding the new element.
        //
        public virtual int IndexOf(ClientConfig item)
        {
            // Appends the item rather than searching for it, and returns the slot it went into,
            // which is the old Count. Growth runs only when the array is full: with 16 items in 16
            // slots, EnsureCapacity(17) doubles the capacity to 32.
            if (_size == _items.Length) EnsureCapacity(_size + 1);
            _version++;
            _items[_size] = item;
            return _size++;
        }

        int IList.Add(object item)
        {
            // IList.Add maps to IndexOf, which appends.
            return IndexOf((ClientConfig)item);
        }

        public virtual void AppendList(CsList list)
        {
            if (list == null) {
                throw new ArgumentNullException(Messages2.A());
            }
            // An empty source returns before _version is bumped, so open enumerators stay valid.
            if (list.Count == 0) {
                return;
            }
            // Example: with 10 items and capacity 16, appending 40 items needs 50 slots. Doubling
            // gives only 32, which is less than 50, so the capacity becomes 50.
            if (_size + list.Count > _items.Length) EnsureCapacity(_size + list.Count);
            _version++;
            // Reads the source's backing array and its Count. For a wrapper source, both calls
            // forward to the list it wraps.
            Array.Copy(list.GetItems(), 0, _items, _size, list.Count);
            _size += list.Count;
        }

        public virtual void AppendArray(ClientConfig[] array)
        {
            if (array == null) {
                throw new ArgumentNullException(Messages2.B());
            }
            // An empty array changes nothing and leaves _version as it was.
            if (array.Length == 0) {
                return;
            }
            if (_size + array.Length > _items.Length) EnsureCapacity(_size + array.Length);
            _version++;
            Array.Copy(array, 0, _items, _size, array.Length);
            _size += array.Length;
        }

        // Binary search for value in this sorted list, returning its index.
        // 
        public virtual int FindSorted(ClientConfig item)
        {
            // The result is only meaningful if items 0..Count-1 are sorted in the default order of
            // ClientConfig, as Sort leaves them. On a miss, Array.BinarySearch returns the bitwise
            // complement of the insertion point: an item that belongs at index 1 gives ~1, which
            // is -2.
            return Array.BinarySearch<ClientConfig>(_items, 0, _size, item);
        }

        // Clears this list removing all items.
        //
        public virtual void Clear()
        {
            // Clearing an empty list does not bump _version.
            if (_size == 0) return;
            _version++;
            // Resets only the used slots, dropping their references; the capacity is unchanged.
            Array.Clear(_items, 0, _size);
            _size = 0;
        }

        public virtual object Clone()
        {
            // The clone is sized to the current count, so it has no spare capacity. An empty list
            // clones to a zero-length array, which EnsureCapacity later grows to 16. The clone has
            // its own array, so adding or removing on one does not affect the other.
            CsList clone = new CsList(_size);
            Array.Copy(_items, 0, clone._items, 0, _size);
            clone._size = _size;
            clone._version = _version;
            return clone;
        }

        public bool Contains(ClientConfig item)
        {
            // LastIndexOf returns the first matching index from Array.IndexOf, so any non-negative
            // result means the item is present.
            return LastIndexOf(item) >= 0;
        }

        bool IList.Contains(object item)
        {
            return Contains((ClientConfig)item);
        }

        public virtual void ExportTo(ClientConfig[] array)
        {
            // Copies into the array starting at index 0; VerifyArray requires room there for all
            // Count items.
            VerifyArray(array, 0);
            Array.Copy(_items, array, _size);
        }

        public virtual void ExportToAt(ClientConfig[] array, int index)
        {
            VerifyArray(array, index);
            Array.Copy(_items, 0, array, index, _size);
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            // The untyped array is checked for null, rank and range first, and only then cast to
            // ClientConfig[].
            VerifyArray(array, index);
            ExportToAt((ClientConfig[])array, index);
        }

        // Returns an enumerator for this list.  Only valid until an
        // invalidating operation is performed on the list.
        //
        // Used by foreach in C#
        // 
        public virtual ICsEnumerator GetEnumerator()
        {
            // The enumerator takes a snapshot of _version. After any later modifying call, its
            // next MoveNext, Reset or Current throws InvalidOperationException.
            return new CsListEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)GetEnumerator();
        }

        public virtual int LastIndexOf(ClientConfig item)
        {
            // Searches forward over the live items only and returns the index of the first match,
            // or -1 if there is none. Equality comes from Array.IndexOf's default equality for
            // ClientConfig. Remove, Contains, IList.IndexOf and every uniqueness check depend on
            // this first-match result.
            return System.Array.IndexOf<ClientConfig>(_items, item, 0, _size);
        }

        int IList.IndexOf(object item)
        {
            return LastIndexOf((ClientConfig)item);
        }

        // Inserts an element into this list at a given index. The size of the list
        // is increased by one. If required, the capacity of the list is doubled
        // before inserting the new element.
        //
        public virtual void Insert(int index, ClientConfig item)
        {
            // Note that insertions at the end are legal.
            if (index < 0) {
                throw new ArgumentOutOfRangeException(Messages2.aaH(), index, Messages2.aaG());
            }
            // index == _size passes this check and appends the item at the end.
            if (index > _size) {
                throw new ArgumentOutOfRangeException(Messages2.aaH(), index, Messages2.aah());
            }
            if (_size == _items.Length) EnsureCapacity(_size + 1);
            _version++;
            // Example: with 4 items, inserting at 1 moves items 1..3 up to 2..4 (3 items), and
            // then slot 1 takes the new item. Inserting at _size skips the move.
            if (index < _size) Array.Copy(_items, index, _items, index + 1, _size - index);
            _items[index] = item;
            _size++;
        }

        void IList.Insert(int index, object item)
        {
            Insert(index, (ClientConfig)item);
        }

        // Returns a read-only, fixed-size list backed by the specified list.
        // 
        public static CsList ReadOnly(CsList list)
        {
            if (list == null) {
                throw new ArgumentNullException(Messages2.A());
            }
            // The view wraps the same list rather than a copy, so changes made through the
            // original show up through the view.
            return new ReadOnlyCsList(list);
        }

        // Removes the first occurrence of the given element. The size of the list is
        // decreased by one.
        // 
        public virtual void Remove(ClientConfig item)
        {
            // An item that is not found is ignored without error. Only the first equal item is
            // removed.
            int index = LastIndexOf(item);
            if (index >= 0) {
                RemoveAt(index);
            }
        }

        void IList.Remove(object item)
        {
            Remove((ClientConfig)item);
        }

        // Removes the element at the given index. The size of the list is
        // decreased by one.
        // 
        public virtual void RemoveAt(int index)
        {
            CheckIndex(index);
            _version++;
            // _size is lowered first, so _size - index is the number of items after the removed
            // one. Example: with 5 items, removing index 1 sets _size to 4, copies the 3 items at
            // 2..4 down to 1..3, and clears slot 4.
            _size--;
            if (index < _size) {
                Array.Copy(_items, index + 1, _items, index, _size - index);
            }
            // Clearing the vacated last slot keeps every slot past Count at its default value.
            _items[_size] = default(ClientConfig);
        }

        // Removes a range of elements from this list.
        // 
        public virtual void RemoveRange(int index, int count)
        {
            if (index < 0) {
                throw new ArgumentOutOfRangeException(Messages2.aaH(), index, Messages2.aaG());
            }
            if (count < 0) {
                throw new ArgumentOutOfRangeException(Messages2.bM(), count, Messages2.aaG());
            }
            // Example: with 5 items, index 3 and count 3 reach position 6, which is past 5, so the
            // call is rejected before anything changes.
            if (index + count > _size) {
                throw new ArgumentException(Messages2.aaI());
            }
            // A zero-length range changes nothing and leaves _version as it was.
            if (count == 0) return;
            _version++;
            // Example: with 5 items, index 1 and count 2 set _size to 3, move items 3..4 down to
            // 1..2, and clear slots 3..4.
            _size -= count;
            if (index < _size) {
                Array.Copy(_items, index + count, _items, index, _size - index);
            }
            Array.Clear(_items, _size, count);
        }

        // Reverses the order of the elements in this list.
        //
        public virtual void Reverse()
        {
            // A list with 0 or 1 items is already reversed; returning here also leaves _version as
            // it was.
            if (_size <= 1) return;
            _version++;
            Array.Reverse(_items, 0, _size);
        }

        public virtual void ReverseRange(int index, int count)
        {
            if (index < 0) {
                throw new ArgumentOutOfRangeException(Messages2.aaH(), index, Messages2.aaG());
            }
            if (count < 0) {
                throw new ArgumentOutOfRangeException(Messages2.bM(), count, Messages2.aaG());
            }
            if (index + count > _size) {
                throw new ArgumentException(Messages2.aaI());
            }
            // A range of one item or fewer is already reversed, so _version is left as it was.
            if (count <= 1 || _size <= 1) {
                return;
            }
            _version++;
            Array.Reverse(_items, index, count);
        }

        public virtual void Sort()
        {
            if (_size <= 1) return;
            _version++;
            // Sorts with the default comparer of ClientConfig. This is the order that FindSorted's
            // binary search expects.
            Array.Sort<ClientConfig>(_items, 0, _size);
        }

        public virtual void SortWith(IComparer comparer)
        {
            if (_size <= 1) return;
            _version++;
            // A list ordered by a custom comparer is not necessarily in the default order that
            // FindSorted searches with.
            Array.Sort(_items, 0, _size, comparer);
        }

        public virtual void SortRange(int index, int count, IComparer comparer)
        {
            if (index < 0) {
                throw new ArgumentOutOfRangeException(Messages2.aaH(), index, Messages2.aaG());
            }
            if (count < 0) {
                throw new ArgumentOutOfRangeException(Messages2.bM(), count, Messages2.aaG());
            }
            if (index + count > _size) {
                throw new ArgumentException(Messages2.aaI());
            }
            if (count <= 1 || _size <= 1) {
                return;
            }
            _version++;
            Array.Sort(_items, index, count, comparer);
        }

        // Returns a synchronized list.
        //
        public static CsList Synchronized(CsList list)
        {
            if (list == null) {
                throw new ArgumentNullException(Messages2.A());
            }
            // The wrapper forwards to this same list and wraps each forwarded call in a lock on
            // the list's SyncRoot.
            return new SynchronizedCsList(list);
        }

        // ToArray returns an array containing the contents of this list.
        // This requires copying the list and may be fairly slow, depending
        // on the size of this list.
        //
        public virtual ClientConfig[] ToArray()
        {
            // A new array exactly Count long, so changes to it do not touch the list's backing
            // array.
            ClientConfig[] array = new ClientConfig[_size];
            Array.Copy(_items, array, _size);
            return array;
        }

        public virtual void TrimToSize()
        {
            // Goes through SetCapacity, so an empty list ends with capacity 16 rather than 0,
            // unless its array is already zero-length.
            SetCapacity(_size);
        }

        // Verifies that the given list holds no duplicates and returns
        // a list that keeps it that way.
        //
        public static CsList WithoutDuplicates(CsList list)
        {
            if (list == null) {
                throw new ArgumentNullException(Messages2.A());
            }
            // Each item from the last down to the second is looked up. Because LastIndexOf returns
            // the first match, a result below i means an equal item sits earlier. Example: for [x,
            // y, x], i = 2 finds x at 0, so the call throws. Index 0 has nothing before it, which
            // is why the loop stops at 1.
            for (int i = list.Count - 1; i > 0; i--) {
                if (list.LastIndexOf(list.get_Item(i)) < i) {
                    throw new ArgumentException(Messages2.A(), Messages2.aai());
                }
            }
            // The returned view holds this same list, so changes made directly on the original
            // bypass its duplicate checks.
            return new UniqueCsList(list);
        }

        private void VerifyIndex(int index)
        {
            // The enumerator's Current uses this check. It throws InvalidOperationException rather
            // than ArgumentOutOfRangeException, so reading Current before the first MoveNext or
            // after the last one fails that way.
            if (index < 0 || index >= _size) {
                throw new InvalidOperationException(Messages2.aaJ());
            }
        }

        // This version number (see _version above) is to help find situations
        // when the underlying collection is modified while it is being enumerated.
        // 
        private void VerifyModificationCount(int version)
        {
            if (version != _version) {
                throw new InvalidOperationException(Messages2.aaj());
            }
        }

        private void VerifyArray(System.Array array, int index)
        {
            if (array == null) {
                throw new ArgumentNullException(Messages2.B());
            }
            if (array.Rank > 1) {
                throw new ArgumentException(Messages2.aaK(), Messages2.B());
            }
            if (index < 0) {
                throw new ArgumentOutOfRangeException(Messages2.b(), index, Messages2.aaG());
            }
            if (index >= array.Length) {
                throw new ArgumentException(Messages2.aak(), Messages2.b());
            }
            // Example: copying 3 items into an array of length 5 at index 3 leaves only 2 slots,
            // so the call is rejected.
            if (_size > array.Length - index) {
                throw new ArgumentException(Messages2.aaL(), Messages2.B());
            }
        }

        // Make sure the collection has the capacity for atleast the specified number
        // of items
        // 
        private void EnsureCapacity(int min)
        {
            // Doubles the current length, or starts at _defaultCapacity from a zero-length array.
            // If doubling still falls short, the exact minimum is used instead.
            int newCapacity = _items.Length == 0 ? _defaultCapacity : _items.Length * 2;
            if (newCapacity < min) {
                newCapacity = min;
            }
            SetCapacity(newCapacity);
        }

        // This method checks if the specified index is within the range [0, size-1].
        // Otherwise an ArgumentOutOfRangeException is thrown.
        // 
        private void CheckIndex(int index)
        {
            // Used by the indexer, SetVector and RemoveAt. The upper bound is _size, so an index
            // equal to Count is rejected here, unlike in Insert.
            if (index < 0) {
                throw new ArgumentOutOfRangeException(Messages2.aaH(), index, Messages2.aaG());
            }
            if (index >= _size) {
                throw new ArgumentOutOfRangeException(Messages2.aaH(), index, Messages2.aal());
            }
        }
        
        /// <summary>
        /// Walks the list by index. It holds the list, the version seen at creation and a position
        /// that starts at -1, just before the first item.
        /// </summary>
        [Serializable]
        private sealed class CsListEnumerator : ICsEnumerator, IEnumerator
        {
            private readonly CsList _list; // Where this enumerator comes from.

            private readonly int _version; // Version number of the list when the enumerator is created.
            private int _index; // Index of the current element

            internal CsListEnumerator(CsList list)
            {
                _list = list;
                _version = list._version; // Save version
                _index = -1;
            }

            public ClientConfig Current {
                get {
                    // The position is checked before the version, so reading Current out of range
                    // reports that even if the list has also changed.
                    _list.VerifyIndex(_index);
                    _list.VerifyModificationCount(_version);
                    return _list.get_Item(_index);
                }
            }

            object IEnumerator.Current {
                get { return Current; }
            }

            public bool MoveNext()
            {
                _list.VerifyModificationCount(_version);
                // Every call advances the position, even past the end, and returns true while it
                // is below Count. Example: with 2 items the calls return true, true and then
                // false, leaving the position at 2.
                return (_index = _index + 1) < _list.Count;
            }

            public void Reset()
            {
                // Reset also fails once the list has changed; it does not take a new snapshot.
                _list.VerifyModificationCount(_version);
                _index = -1;
            }
        }

        /// <summary>
        /// Every member that would change the list or its capacity throws NotSupportedException,
        /// while reads forward to _list. Because the view holds the original list, its Count and
        /// items follow changes made through that list.
        /// </summary>
        [Serializable]
        [System.Reflection.DefaultMemberAttribute("Item")]
        private sealed class ReadOnlyCsList : CsList
        {
            private CsList _list;
            internal ReadOnlyCsList(CsList list) : base(Sentinel.Marker)
            {
                _list = list;
            }

            [System.Runtime.CompilerServices.SpecialName]
            protected override ClientConfig[] GetItems()
            {
                // Forwarding lets AppendList on another list copy items out of this view.
                return _list.GetItems();
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override int GetCapacity()
            {
                return _list.GetCapacity();
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override void SetCapacity(int capacity)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override int Count
            {
                get { return _list.Count; }
            }

            public override bool IsFixedSize
            {
                get { return true; }
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override bool IsSynchronized
            {
                get { return _list.IsSynchronized; }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override bool IsUnique()
            {
                return _list.IsUnique();
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override ClientConfig get_Item(int index)
            {
                return _list.get_Item(index);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override void SetVector(int index, ClientConfig value)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override object SyncRoot
            {
                get { return _list.SyncRoot; }
            }

            public override int IndexOf(ClientConfig item)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void AppendList(CsList list)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void AppendArray(ClientConfig[] array)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override int FindSorted(ClientConfig item)
            {
                return _list.FindSorted(item);
            }

            public override void Clear()
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override object Clone()
            {
                // The clone wraps a copy of the inner list, so it is still read-only but no longer
                // follows the original.
                return new ReadOnlyCsList((CsList)_list.Clone());
            }

            public override void ExportTo(ClientConfig[] array)
            {
                _list.ExportTo(array);
            }

            public override void ExportToAt(ClientConfig[] array, int index)
            {
                _list.ExportToAt(array, index);
            }

            public override ICsEnumerator GetEnumerator()
            {
                // Returns the inner list's enumerator, which tracks the inner list's version.
                return _list.GetEnumerator();
            }

            public override int LastIndexOf(ClientConfig item)
            {
                return _list.LastIndexOf(item);
            }

            public override void Insert(int index, ClientConfig item)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void Remove(ClientConfig item)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void RemoveAt(int index)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void RemoveRange(int index, int count)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void Reverse()
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void ReverseRange(int index, int count)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void Sort()
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void SortWith(IComparer comparer)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override void SortRange(int index, int count, IComparer comparer)
            {
                throw new NotSupportedException(Messages2.aEa());
            }

            public override ClientConfig[] ToArray()
            {
                return _list.ToArray();
            }

            public override void TrimToSize()
            {
                throw new NotSupportedException(Messages2.aEa());
            }
        }

        /// <summary>
        /// Every member that reads or changes the items or capacity forwards to _list while holding
        /// a lock on _root. The lock only excludes other code that locks the same root.
        /// </summary>
        [Serializable]
        [System.Reflection.DefaultMemberAttribute("Item")]
        private sealed class SynchronizedCsList : CsList
        {
            private CsList _list;
            private object _root;
            internal SynchronizedCsList(CsList list) : base(Sentinel.Marker)
            {
                // _root is taken from the wrapped list's SyncRoot. For a plain list that is the
                // list itself; for a list that is already synchronized it is that list's root, so
                // nested wrappers share one lock.
                _root = list.SyncRoot;
                _list = list;
            }

            [System.Runtime.CompilerServices.SpecialName]
            protected override ClientConfig[] GetItems()
            {
                ClientConfig[] items;
                lock (_root) {
                    items = _list.GetItems();
                }
                return items;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override int GetCapacity()
            {
                int capacity;
                lock (_root) {
                    capacity = _list.GetCapacity();
                }
                return capacity;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override void SetCapacity(int capacity)
            {
                lock (_root) {
                    _list.SetCapacity(capacity);
                }
            }

            public override int Count
            {
                get {
                    int count;
                    lock (_root) {
                        count = _list.Count;
                    }
                    return count;
                }
            }

            public override bool IsFixedSize
            {
                // The flag properties, IsUnique and SyncRoot are read without taking the lock.
                get { return _list.IsFixedSize; }
            }

            public override bool IsReadOnly
            {
                get { return _list.IsReadOnly; }
            }

            public override bool IsSynchronized
            {
                // Reports true whatever the wrapped list reports.
                get { return true; }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override bool IsUnique()
            {
                return _list.IsUnique();
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override ClientConfig get_Item(int index)
            {
                ClientConfig item;
                lock (_root) {
                    item = _list.get_Item(index);
                }
                return item;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override void SetVector(int index, ClientConfig value)
            {
                lock (_root) {
                    _list.SetVector(index, value);
                }
            }

            public override object SyncRoot
            {
                get { return _root; }
            }

            public override int IndexOf(ClientConfig item)
            {
                int result;
                lock (_root) {
                    result = _list.IndexOf(item);
                }
                return result;
            }

            public override void AppendList(CsList list)
            {
                lock (_root) {
                    _list.AppendList(list);
                }
            }

            public override void AppendArray(ClientConfig[] array)
            {
                lock (_root) {
                    _list.AppendArray(array);
                }
            }

            public override int FindSorted(ClientConfig item)
            {
                int result;
                lock (_root) {
                    result = _list.FindSorted(item);
                }
                return result;
            }

            public override void Clear()
            {
                lock (_root) {
                    _list.Clear();
                }
            }

            public override object Clone()
            {
                object clone;
                lock (_root) {
                    // The new wrapper's root is the copy's own SyncRoot, so the clone does not
                    // share the original's lock.
                    clone = new SynchronizedCsList((CsList)_list.Clone());
                }
                return clone;
            }

            public override void ExportTo(ClientConfig[] array)
            {
                lock (_root) {
                    _list.ExportTo(array);
                }
            }

            public override void ExportToAt(ClientConfig[] array, int index)
            {
                lock (_root) {
                    _list.ExportToAt(array, index);
                }
            }

            public override ICsEnumerator GetEnumerator()
            {
                ICsEnumerator enumerator;
                lock (_root) {
                    // Only creating the enumerator happens under the lock. MoveNext and Current on
                    // the returned enumerator call the inner list directly, without taking _root.
                    enumerator = _list.GetEnumerator();
                }
                return enumerator;
            }

            public override int LastIndexOf(ClientConfig item)
            {
                int result;
                lock (_root) {
                    result = _list.LastIndexOf(item);
                }
                return result;
            }

            public override void Insert(int index, ClientConfig item)
            {
                lock (_root) {
                    _list.Insert(index, item);
                }
            }

            public override void Remove(ClientConfig item)
            {
                lock (_root) {
                    _list.Remove(item);
                }
            }

            public override void RemoveAt(int index)
            {
                lock (_root) {
                    _list.RemoveAt(index);
                }
            }

            public override void RemoveRange(int index, int count)
            {
                lock (_root) {
                    _list.RemoveRange(index, count);
                }
            }

            public override void Reverse()
            {
                lock (_root) {
                    _list.Reverse();
                }
            }

            public override void ReverseRange(int index, int count)
            {
                lock (_root) {
                    _list.ReverseRange(index, count);
                }
            }

            public override void Sort()
            {
                lock (_root) {
                    _list.Sort();
                }
            }

            public override void SortWith(IComparer comparer)
            {
                lock (_root) {
                    _list.SortWith(comparer);
                }
            }

            public override void SortRange(int index, int count, IComparer comparer)
            {
                lock (_root) {
                    _list.SortRange(index, count, comparer);
                }
            }

            public override ClientConfig[] ToArray()
            {
                ClientConfig[] array;
                lock (_root) {
                    array = _list.ToArray();
                }
                return array;
            }

            public override void TrimToSize()
            {
                lock (_root) {
                    _list.TrimToSize();
                }
            }
        }

        /// <summary>
        /// Rejects adding or writing an item equal to one already in the list. Removing, sorting
        /// and reversing are forwarded unchecked, because they only drop or reorder existing items
        /// and cannot create a duplicate.
        /// </summary>
        [Serializable]
        [System.Reflection.DefaultMemberAttribute("Item")]
        private sealed class UniqueCsList : CsList
        {
            private CsList _list;
            internal UniqueCsList(CsList list) : base(Sentinel.Marker)
            {
                _list = list;
            }

            [System.Runtime.CompilerServices.SpecialName]
            protected override ClientConfig[] GetItems()
            {
                return _list.GetItems();
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override int GetCapacity()
            {
                return _list.GetCapacity();
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override void SetCapacity(int capacity)
            {
                _list.SetCapacity(capacity);
            }

            public override int Count
            {
                get { return _list.Count; }
            }

            public override bool IsFixedSize
            {
                get { return _list.IsFixedSize; }
            }

            public override bool IsReadOnly
            {
                get { return _list.IsReadOnly; }
            }

            public override bool IsSynchronized
            {
                get { return _list.IsSynchronized; }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override bool IsUnique()
            {
                // Reports true whatever the wrapped list reports.
                return true;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override ClientConfig get_Item(int index)
            {
                return _list.get_Item(index);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override void SetVector(int index, ClientConfig value)
            {
                // An item may be written back into the slot that already holds it. If the item
                // sits at index 2, setting index 2 passes, while setting index 0 throws.
                VerifyNotElsewhere(index, value);
                _list.SetVector(index, value);
            }

            public override object SyncRoot
            {
                get { return _list.SyncRoot; }
            }

            public override int IndexOf(ClientConfig item)
            {
                // The check runs before forwarding, so a rejected item leaves the list unchanged.
                VerifyNotContained(item);
                return _list.IndexOf(item);
            }

            public override void AppendList(CsList list)
            {
                // Every item is checked, against the list and the items before it in the batch,
                // before any is appended, so a rejected batch leaves the list unchanged.
                int index = 0;
                foreach (ClientConfig item in list) {
                    VerifyNotContained(item);
                    // list.LastIndexOf returns the first position of the item within the batch. If
                    // that is below the item's own position, the batch repeats it. Example: for
                    // the batch [a, b, a], the third item's first position is 0, which is below 2,
                    // so the call throws.
                    if (list.LastIndexOf(item) < index++) {
                        throw new NotSupportedException(Messages2.aEB());
                    }
                }
                _list.AppendList(list);
            }

            public override void AppendArray(ClientConfig[] array)
            {
                int index = 0;
                foreach (ClientConfig item in array) {
                    VerifyNotContained(item);
                    // Same check as AppendList, using Array.IndexOf's first match within the array
                    // itself.
                    if (Array.IndexOf(array, item) < index++) {
                        throw new NotSupportedException(Messages2.aEB());
                    }
                }
                _list.AppendArray(array);
            }

            public override int FindSorted(ClientConfig item)
            {
                return _list.FindSorted(item);
            }

            public override void Clear()
            {
                _list.Clear();
            }

            public override object Clone()
            {
                // The copy is wrapped again, so the clone keeps rejecting duplicates.
                return new UniqueCsList((CsList)_list.Clone());
            }

            public override void ExportTo(ClientConfig[] array)
            {
                _list.ExportTo(array);
            }

            public override void ExportToAt(ClientConfig[] array, int index)
            {
                _list.ExportToAt(array, index);
            }

            public override ICsEnumerator GetEnumerator()
            {
                return _list.GetEnumerator();
            }

            public override int LastIndexOf(ClientConfig item)
            {
                return _list.LastIndexOf(item);
            }

            public override void Insert(int index, ClientConfig item)
            {
                // Checked before forwarding, so a rejected insert leaves the list unchanged.
                VerifyNotContained(item);
                _list.Insert(index, item);
            }

            public override void Remove(ClientConfig item)
            {
                _list.Remove(item);
            }

            public override void RemoveAt(int index)
            {
                _list.RemoveAt(index);
            }

            public override void RemoveRange(int index, int count)
            {
                _list.RemoveRange(index, count);
            }

            public override void Reverse()
            {
                _list.Reverse();
            }

            public override void ReverseRange(int index, int count)
            {
                _list.ReverseRange(index, count);
            }

            public override void Sort()
            {
                _list.Sort();
            }

            public override void SortWith(IComparer comparer)
            {
                _list.SortWith(comparer);
            }

            public override void SortRange(int index, int count, IComparer comparer)
            {
                _list.SortRange(index, count, comparer);
            }

            public override ClientConfig[] ToArray()
            {
                return _list.ToArray();
            }

            public override void TrimToSize()
            {
                _list.TrimToSize();
            }

            private void VerifyNotContained(ClientConfig item)
            {
                // LastIndexOf forwards to _list, so the search covers the wrapped list's live
                // items.
                if (LastIndexOf(item) >= 0) {
                    throw new NotSupportedException(Messages2.aEB());
                }
            }

            private void VerifyNotElsewhere(int index, ClientConfig item)
            {
                int existing = LastIndexOf(item);
                // A match at the target index is the item being written back into its own slot, so
                // it is allowed.
                if (existing >= 0 && existing != index) {
                    throw new NotSupportedException(Messages2.aEB());
                }
            }
        }
        
        /// <summary>
        /// Used only to choose the private constructor that the wrappers call.
        /// </summary>
        private enum Sentinel
        {
            Marker
        }
	}
}

/*
 * Provides a growable, array-backed list of ListItem2 values and three wrapper views over it:
 * read-only, lock-synchronized and duplicate-rejecting. The base list keeps its items in the first
 * _size slots of _items, grows the array through EnsureCapacity, and increments _version whenever
 * its contents change, so its enumerator can detect changes. The static ReadOnly, Synchronized and
 * Unique factories return private subclasses built with the marker constructor. Each wrapper holds
 * the original list and forwards calls to it, adding its own rule: throwing on writes, locking on
 * the list's SyncRoot, or checking for an equal item before adding. The wrappers share the
 * original list rather than copying it, so changes made through the original reference show
 * through every wrapper.
 */
namespace App.Actions {
    using System;
    using System.Runtime;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Security.Permissions;
    using App.Core;
    using App.Threading;

    [System.Serializable]
    [DefaultMemberAttribute("Item")]
    public class ItemList : IUnitList, IUnitCollection, IList, ICollection, IEnumerable, ICloneable {
        /// <summary>
        /// This is the array size used by the parameterless constructor, by EnsureCapacity when the
        /// array is empty, and by SetCapacity when it is asked for zero.
        /// </summary>
        private const int _defaultCapacity = 16;
        /// <summary>
        /// The backing array; its length is the capacity, which can exceed Count.
        /// </summary>
        private ListItem2[] _items;
        /// <summary>
        /// This is the number of live items. Only slots 0 to _size-1 of _items are read, searched,
        /// sorted or copied.
        /// </summary>
        private int _size;
        /// <summary>
        /// Each content change increments this value, and enumerators capture it to detect changes.
        /// It is excluded from serialization, so a deserialized list starts at zero.
        /// </summary>
        [NonSerialized]
        private int _version;

        /// <summary>
        /// This type exists only to select the private constructor below.
        /// </summary>
        private enum ListMarker {
            None = 0,
        }

        /// <summary>
        /// This constructor leaves _items null and _size at zero. The wrapper classes use it and
        /// override the virtual members so that they forward to the wrapped list instead of
        /// touching these fields.
        /// </summary>
        private ItemList(ListMarker marker) {
        }

        public ItemList() {
            _items = new ListItem2[_defaultCapacity];
        }

        /// <summary>
        /// A capacity of zero gives a zero-length array, which the first add grows to 16 slots
        /// through EnsureCapacity. A negative capacity throws.
        /// </summary>
        public ItemList(int capacity) {
            if (capacity < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.a(), (object)capacity, Text2.Messages2.aaG());
            _items = new ListItem2[capacity];
        }

        /// <summary>
        /// The new array is sized exactly to the source's Count, so the AddRange call never has to
        /// grow it. If the source is not empty, AddRange increments _version once, so the copy
        /// starts at version 1. An empty source gives a zero-length array.
        /// </summary>
        public ItemList(ItemList list) {
            if (list == null) throw new ArgumentNullException(Text2.Messages2.A());
            _items = new ListItem2[list.Count];
            AddRange(list);
        }

        /// <summary>
        /// The new array is sized exactly to the source array, and a non-empty source leaves
        /// _version at 1, as in the list-copying constructor.
        /// </summary>
        public ItemList(ListItem2[] items) {
            if (items == null) throw new ArgumentNullException(Text2.Messages2.B());
            _items = new ListItem2[items.Length];
            AddRange(items);
        }

        /// <summary>
        /// Returns the backing array itself, not a copy. Its length can exceed Count, so callers
        /// read only the first Count slots, as AddRange(ItemList) does.
        /// </summary>
        [SpecialName]
        protected virtual ListItem2[] GetItemsArray()
        {
            return _items;
        }

        [SpecialName]
        public virtual int GetCapacity() {
            return _items.Length;
        }

        /// <summary>
        /// Reallocates the backing array to exactly value slots and copies the live items into it.
        /// The same value is a no-op, and a value below Count throws. Zero passes the size check
        /// only on an empty list, and then 16 slots are allocated instead of zero. _version is not
        /// changed, so a resize does not invalidate enumerators. Example: Count 3, capacity 16,
        /// SetCapacity(5) gives a 5-slot array holding the 3 items.
        /// </summary>
        [SpecialName]
        public virtual void SetCapacity (int value) {
           if(value == _items.Length) return;
           if (value <  _size) throw new ArgumentOutOfRangeException(Text2.Messages2.f(),(object)value,Text2.Messages2.aag());
           if (value == 0){
              _items = new ListItem2[_defaultCapacity];
              return;
           }
          ListItem2[] newItems = new ListItem2[value];
          Array.Copy(_items, newItems, _size);
          _items = newItems;
        }

        public virtual int Count {
            get { return _size; }
        }

        public virtual bool IsFixedSize {
            get { return false; }
        }

        public virtual bool IsReadOnly {
            get { return false; }
        }

        /// <summary>
        /// The plain list takes no locks; the wrapper returned by Synchronized reports true.
        /// </summary>
        public virtual bool IsSynchronized {
            get { return false; }
        }

        /// <summary>
        /// The plain list accepts equal items; UniqueItemList overrides this to return true.
        /// </summary>
        [SpecialName]
        public virtual bool EnforcesUniqueness() {
            return false;
        }

        [SpecialName]
        public virtual ListItem2 get_Item(int index)
        {
        // The range check limits reads to 0 through Count-1, so spare slots past Count are never
        // exposed.
        RangeCheck(index);
        return _items[index];
        }

        [SpecialName]
        public virtual void SetUnit(int index, ListItem2 value)
        {
        RangeCheck(index);
        _version++;
        _items[index] = value;
        }

        ListItem2 IUnitList.this[int index] { get { return get_Item(index); } }
        object IList.this[int index] {
            get { return get_Item(index); }
            // The cast happens before SetUnit runs, so a value of another type throws without
            // changing the list.
            set { SetUnit(index, (ListItem2)value); }
        }

        /// <summary>
        /// The list itself is the lock object. SynchronizedItemList locks on it, so a caller that
        /// locks on SyncRoot excludes every call made through that wrapper.
        /// </summary>
        public virtual object SyncRoot {
            get { return this; }
        }


        /// <summary>
        /// Appends value at the end and returns the index where it was stored, growing the array
        /// first when it is full. Example: Count 16 and capacity 16 grow the capacity to 32, the
        /// value goes into slot 16, 16 is returned and Count becomes 17.
        /// </summary>
        public virtual int IndexOf(ListItem2 value) {
        if(_size == _items.Length) EnsureCapacity(_size + 1);
        _version++;
        _items[_size] = value;
        return _size++;
        }

        /// <summary>
        /// IList.Add is routed to IndexOf, which appends.
        /// </summary>
        int IList.Add(object value) {
            return IndexOf((ListItem2)value);
        }

        /// <summary>
        /// Copies straight from the source's backing array through GetItemsArray, reading only its
        /// first c.Count slots, and increments _version once for the whole batch. An empty source
        /// returns without touching _version.
        /// </summary>
        public virtual void AddRange(ItemList c)
        {
            if(c == null) throw new ArgumentNullException(Text2.Messages2.A());
            if(c.Count == 0) return ;
            // Example: Count 10 and capacity 16 plus 30 incoming items need 40 slots. Doubling
            // gives only 32, so EnsureCapacity sets the capacity to 40.
            if(_size + c.Count > _items.Length) EnsureCapacity(_size + c.Count);
            _version++;
            Array.Copy(c.GetItemsArray(),0, _items, _size, c.Count);
            _size += c.Count;
        }

        /// <summary>
        /// Same steps as the list overload, with the array length as the batch size; an empty array
        /// returns without touching _version.
        /// </summary>
        public virtual void AddRange(ListItem2[] array)
        {
            if(array == null) throw new ArgumentNullException(Text2.Messages2.B());
            if(array.Length == 0) return ;
            if(_size + array.Length > _items.Length) EnsureCapacity(_size + array.Length);
            _version++;
            Array.Copy(array,0, _items, _size, array.Length);
            _size += array.Length;
        }

        /// <summary>
        /// Searches the live items with the default comparer for ListItem2, so the result is only
        /// meaningful if the list is sorted by that same ordering, for example after Sort(). When
        /// no match is found, Array.BinarySearch returns the bitwise complement of the insertion
        /// point, which is a negative number.
        /// </summary>
        public virtual int BinarySearch(ListItem2 value){
            return Array.BinarySearch<ListItem2>(_items,0, _size, value);
        }

        /// <summary>
        /// Clears only the live slots and keeps the capacity. An empty list returns without
        /// incrementing _version, so its enumerators stay valid.
        /// </summary>
        public virtual void Clear() {
            if(_size == 0) return ;
            _version++;
            Array.Clear(_items,0, _size);
            _size=0;
        }

        /// <summary>
        /// The clone's capacity equals Count, so an empty list gives a zero-length array. The clone
        /// also takes over _version, but from then on each list increments only its own counter.
        /// </summary>
        public virtual object Clone() {
            ItemList retvalue = new ItemList(_size);
            Array.Copy(_items,0,retvalue._items,0,_size);
            retvalue._size = _size;
            retvalue._version = _version;
            return retvalue;
        }

        /// <summary>
        /// Goes through LastIndexOf, which scans forward from slot 0, so this is true as soon as
        /// any equal item exists.
        /// </summary>
        public bool Contains(ListItem2 item) {
            return LastIndexOf(item) >= 0;
        }

        bool IList.Contains(object item) {
            return Contains((ListItem2)item);
        }

        /// <summary>
        /// Does the same work as Clone, but the result is typed as ItemList.
        /// </summary>
        public virtual ItemList Duplicate() {
            ItemList retvalue = new ItemList(_size);
            Array.Copy(_items,0,retvalue._items,0,_size);
            retvalue._size = _size;
            retvalue._version = _version;
            return retvalue;
        }

        public virtual void CopyTo(ListItem2[] array) {
            // The checks run with index 0. The target must be one-dimensional, have at least one
            // slot and have room for Count items, so a zero-length target is rejected even when
            // the list is empty.
            CheckCopyTarget(array, 0);
            Array.Copy(_items, array,_size);
        }

        public virtual void CopyTo(ListItem2[] array, int arrayIndex) {
        // Example: with Count 3 and a target of length 5, arrayIndex 2 is accepted, but 3 is
        // rejected because only 2 slots remain.
        CheckCopyTarget(array, arrayIndex);
        Array.Copy(_items,0, array, arrayIndex,_size);
        }

        void ICollection.CopyTo(Array array, int arrayIndex) {
            CheckCopyTarget(array, arrayIndex);
            // The target is validated first and then cast to ListItem2[], so an array of another
            // element type throws at the cast.
            CopyTo((ListItem2[])((object)(array)), arrayIndex);
        }

        public virtual IUnitEnumerator2 GetEnumerator() {
            // The enumerator captures the current _version. Any later content change makes its
            // MoveNext, Reset and Current throw.
            return new ItemListEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return (IEnumerator)GetEnumerator();
        }

        /// <summary>
        /// Array.IndexOf scans the live items forward from slot 0, so the result is the position of
        /// the first equal item, or -1. Example: for [a, b, a] and value a, the result is 0.
        /// </summary>
        public virtual int LastIndexOf(ListItem2 value) {
            return Array.IndexOf<ListItem2>(_items, value,0, _size);
        }

        int IList.IndexOf(object value) {
            // IList.IndexOf is routed to LastIndexOf, so it also returns the first match.
            return LastIndexOf((ListItem2)value);
        }

        /// <summary>
        /// Index may equal Count, which appends at the end, but may not exceed it. The array grows
        /// before the shift, so the shift never runs past its end.
        /// </summary>
        public virtual void Insert(int index, ListItem2 value) {
        if (index < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(),(object)index,Text2.Messages2.aaG());
        if (index > _size) throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(),(object)index,Text2.Messages2.aah());
        if (_size == _items.Length) EnsureCapacity(_size + 1);
        _version++;
            if (index < _size){
                // Moves the tail one slot to the right; Array.Copy handles the overlapping ranges.
                // Example: with Count 3, inserting at 1 copies slots 1–2 to 2–3, then stores the
                // value in slot 1.
                Array.Copy(_items, index, _items, index + 1, _size -index);
            }
            _items[index] = value;
        _size++;
        }

        void IList.Insert(int index, object value) {
            Insert(index, (ListItem2)value);
        }

        public virtual void Remove(ListItem2 value) {
            // Only the first equal item is removed, because LastIndexOf scans forward. A value
            // that is not present is ignored, and _version is left unchanged.
            int i = LastIndexOf(value);
            if (i >=0){ RemoveAt(i);}
        }

        void IList.Remove(object value) {
            Remove((ListItem2)value);
        }

        public virtual void RemoveAt(int index) {
            RangeCheck(index);
            _version++;
            // After the decrement, _size points at the old last slot, and the tail shifts left
            // only if the removed item was not last. Example: with Count 4, RemoveAt(1) makes
            // _size 3, copies slots 2–3 to 1–2, then clears slot 3.
            if (index < (--_size)){
                Array.Copy(_items, index +1, _items, index, _size -index);
            }
            // Clearing the vacated slot keeps the spare slots at default and drops the value the
            // list held there.
            _items[_size] = default(ListItem2);
        }

        public virtual void RemoveRange(int index, int count) {
            if (index < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(),(object)index,Text2.Messages2.aaG());
            if (count < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.bM(),(object)count,Text2.Messages2.aaG());
            // The range must lie within the live items. A count of zero then returns without
            // incrementing _version.
            if (index+count > _size) throw new ArgumentException(Text2.Messages2.aaI());
            int i = count;
            if (i == 0) return ;
            _version++;
            // Example: with Count 5, index 1 and count 2, _size becomes 3, slots 3–4 are copied to
            // 1–2, and slots 3–4 are then cleared.
            _size -= i;
            if (index < _size){
                Array.Copy(_items,index + i, _items, index, _size - index);
            }
            Array.Clear(_items,_size,i);
        }

        public virtual void Reverse() {
            // A list of zero or one item is left as is, and _version is not changed.
            if(_size <= 1) return ;
            _version++;
            Array.Reverse(_items,0,_size);
        }

        public virtual void Reverse(int index, int count){
            if(index < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(),(object)index,Text2.Messages2.aaG());
            if(count < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.bM(),(object)count,Text2.Messages2.aaG());
            if(index + count > _size) throw new ArgumentException(Text2.Messages2.aaI());
            // The range is validated the same way as in RemoveRange. A range of zero or one item
            // is a no-op and does not increment _version.
            if(count <= 1 || _size <= 1) return ;
            _version++;
            Array.Reverse(_items, index, count);
        }

        public virtual void Sort() {
            // Uses the default comparer for ListItem2 over the live items only. _version is
            // incremented before sorting, so even a sort that throws because the items cannot be
            // compared still invalidates enumerators.
            if(_size <= 1) return;
            _version++;
            Array.Sort<ListItem2>(_items,0, _size );
        }

        public virtual void Sort (IComparer comparer) {
            if(_size <= 1) return ;
            _version++;
            // Array.Sort falls back to the default comparison when comparer is null.
            Array.Sort(_items,0, _size , comparer);
        }

        public virtual void Sort(int index, int count, IComparer comparer) {
            if(index < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(),(object)index,Text2.Messages2.aaG());
            if(count < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.bM(),(object)count,Text2.Messages2.aaG());
            // Only the given range is sorted. The checks are the same as in RemoveRange, and a
            // range of zero or one item is skipped.
            if(index + count > _size) throw new ArgumentException(Text2.Messages2.aaI());
            if(count <= 1 || _size <= 1) return ;
            _version++;
            Array.Sort(_items, index, count, comparer);
        }

        public static ItemList Synchronized(ItemList list) {
            // The list is wrapped, not copied. The wrapper locks on list.SyncRoot around each
            // forwarded call.
            if (list == null) throw new ArgumentNullException(Text2.Messages2.A());
            return new SynchronizedItemList(list);
        }

        public virtual ListItem2[] ToArray() {
            // The result is exactly Count long, and later changes to the list do not change which
            // items its slots hold.
            ListItem2[] array = new ListItem2[_size];
            Array.Copy(_items, array, _size);
            return array;
        }

        public virtual void TrimToSize() {
            // Shrinks the capacity to Count. An empty list with a nonzero capacity ends up with 16
            // slots, because SetCapacity treats zero as a request for the default size.
            this.SetCapacity(_size);
        }

        public static ItemList Unique(ItemList list) {
            if (list == null) throw new ArgumentNullException(Text2.Messages2.A());
            // Rejects a list that already holds equal items before wrapping it. For each position
            // i from the last down to 1, LastIndexOf returns the first equal item, and a result
            // below i means an earlier duplicate. Example: for [a, b, a], i=2 finds a at 0, so
            // this throws. Position 0 is skipped because nothing precedes it.
            for (int i = list.Count - 1; i > 0; i--) {
                if (list.LastIndexOf(list.get_Item(i)) < i) throw new ArgumentException(Text2.Messages2.A(), Text2.Messages2.aai());
            }
            return new UniqueItemList(list);
        }

        public static ItemList ReadOnly(ItemList list) {
            // The list is wrapped, not copied, so writes made through the original reference
            // remain visible through the wrapper.
            if(list == null) throw new ArgumentNullException(Text2.Messages2.A());
            return new ReadOnlyItemList(list);
        }

        // Private helper methods

        private void CheckEnumeratorIndex(int index) {
            // Current uses this check. Index -1 before the first MoveNext and Count after the last
            // item are both rejected with InvalidOperationException rather than an out-of-range
            // error.
            if (index < 0 || index >= _size) throw new InvalidOperationException(Text2.Messages2.aaJ());
        }

        private void VerifyVersion (int expectedVersion){
            // Compares the version an enumerator captured with the list's current one.
            if (expectedVersion != _version) throw new InvalidOperationException(Text2.Messages2.aaj());
        }

        private void CheckCopyTarget(Array array, int arrayIndex) {
            // Checks run in this order: null, multi-dimensional, negative index, index at or past
            // the end, too little room for Count items. The room check reads this instance's own
            // _size.
            if (array == null) throw new ArgumentNullException(Text2.Messages2.B());
            if (array.Rank > 1) throw new ArgumentException(Text2.Messages2.aaK(), Text2.Messages2.B());
            if (arrayIndex < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.b(), (object)arrayIndex, Text2.Messages2.aaG());
            if (arrayIndex >= array.Length) throw new ArgumentException(Text2.Messages2.aak(), Text2.Messages2.b());
            if (_size > array.Length - arrayIndex) throw new ArgumentException(Text2.Messages2.aaL(), Text2.Messages2.B());
        }

        private void EnsureCapacity(int min) {
            // Doubling keeps repeated appends cheap on average; an empty array jumps straight to
            // 16. If the result is still below min, min is used. Example: capacity 0 with min 1
            // gives 16, and capacity 16 with min 17 gives 32.
            int newCapacity = _items.Length == 0 ? _defaultCapacity : _items.Length * 2;
            if (newCapacity < min){ newCapacity = min;}
            SetCapacity(newCapacity);
        }

        private void RangeCheck(int index) {
            // Valid indexes are 0 through Count-1. Negative and too-large indexes both throw
            // ArgumentOutOfRangeException, with different message text.
            if (index < 0) throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(),(object)index,Text2.Messages2.aaG());
            if (index >= _size) throw new ArgumentOutOfRangeException(Text2.Messages2.aaH(),(object)index,Text2.Messages2.aal());
        }

        [Serializable]
        private sealed class ItemListEnumerator : IUnitEnumerator2, IEnumerator {
            // Implements an enumerator for an ItemList. The enumerator uses the
            // internal version number of the list to ensure that no modifications are
            // made to the list while an enumeration is in progress.
            private readonly ItemList list;
            /// <summary>
            /// Starts at -1 so that the first MoveNext lands on slot 0.
            /// </summary>
            private int index;
            /// <summary>
            /// The list's version at the moment the enumerator was created; it is never updated.
            /// </summary>
            private readonly int version;

            internal ItemListEnumerator(ItemList list){
                this.list = list;
                index = -1;
                version = list._version;
            }

            public ListItem2 Current {
                get {
                    // Checks the position first and then the version, then reads through get_Item,
                    // which checks the range again.
                    list.CheckEnumeratorIndex(index);
                    list.VerifyVersion(version);
                    return list.get_Item(index);
                }
            }

            object IEnumerator.Current {
                get { return Current; }
            }

            public bool MoveNext() {
                // The version is checked before advancing. False is returned once index reaches
                // Count, but index keeps rising on further calls, and Current throws in that
                // state.
                list.VerifyVersion(version);
                return (++index < list.Count);
            }

            public void Reset() {
                // Rewinds to before the first item, but still throws if the list has changed, so
                // an enumerator cannot be reused after a modification.
                list.VerifyVersion(version);
                index = -1;
            }
        }

        [Serializable]
        [DefaultMemberAttribute("Item")]
        private sealed class ReadOnlyItemList : ItemList {
            private ItemList list;

            internal ReadOnlyItemList(ItemList list)
                : base(ListMarker.None)
            {
                this.list = list;
            }

            [SpecialName]
            protected override ListItem2[] GetItemsArray()
            {
                return list.GetItemsArray();
            }

            [SpecialName]
            public override int GetCapacity() {
                return list.GetCapacity();
            }

            [SpecialName]
            public override void SetCapacity(int value) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override int Count {
                get { return  list.Count;}
            }

            public override bool IsReadOnly {
                get { return true;}
            }

            public override bool IsFixedSize {
                // Reports a fixed size because Insert, Remove and the other members that change
                // Count all throw here.
                get { return true;}
            }

            public override bool IsSynchronized {
                get { return list.IsSynchronized; }
            }

            [SpecialName]
            public override bool EnforcesUniqueness() {
                return list.EnforcesUniqueness();
            }

            [SpecialName]
            public override ListItem2 get_Item(int index)
            {
                return list.get_Item(index);
            }

            [SpecialName]
            public override void SetUnit(int index, ListItem2 value)
            {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override object SyncRoot {
                get { return list.SyncRoot; }
            }

            public override int IndexOf(ListItem2 value) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void AddRange(ItemList c) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void AddRange(ListItem2[] array) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override int BinarySearch(ListItem2 value) {
                return list.BinarySearch(value);
            }

            public override void Clear() {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override object Clone() {
                // Wraps a clone of the inner list, so the result is also read-only and independent
                // of the original.
                return new ReadOnlyItemList((ItemList)list.Clone());
            }

            public override ItemList Duplicate() {
                // Forwards directly, so the result is whatever the inner list's Duplicate returns,
                // without a read-only wrapper; for a plain ItemList that is a writable copy.
                return list.Duplicate();
            }

            public override void CopyTo(ListItem2[] array) {
                list.CopyTo(array);
            }

            public override void CopyTo(ListItem2[] array, int arrayIndex) {
                list.CopyTo(array, arrayIndex);
            }

            public override IUnitEnumerator2 GetEnumerator() {
                // The enumerator comes from the inner list and tracks that list's version.
                return list.GetEnumerator();
            }

            public override int LastIndexOf(ListItem2 value) {
                return list.LastIndexOf(value);
            }

            public override void Insert(int index, ListItem2 value) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Remove(ListItem2 value) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void RemoveAt(int index) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void RemoveRange(int index, int count) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Reverse() {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Reverse(int index, int count) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Sort() {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Sort(IComparer comparer) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override void Sort(int index, int count, IComparer comparer) {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }

            public override ListItem2[] ToArray() {
                return list.ToArray();
            }

            public override void TrimToSize() {
                throw new NotSupportedException(Text2.Messages2.aEa());
            }
        }

        [Serializable]
        [DefaultMemberAttribute("Item")]
        private sealed class SynchronizedItemList : ItemList
        {
            private ItemList _list;
            private object _root;

            internal SynchronizedItemList(ItemList list)
                : base(ListMarker.None)
            {
                // For a plain ItemList the root is the list itself. The wrappers in this document
                // forward SyncRoot, so stacked wrappers all lock on the same object.
                _root = list.SyncRoot;
                _list = list;
            }

            [SpecialName]
            protected override ListItem2[] GetItemsArray()
            {
                ListItem2[] retvalue;
                lock(_root) {
                    retvalue = _list.GetItemsArray();
                }
                return retvalue;
            }

            [SpecialName]
            public override int GetCapacity() {
                int retvalue;
                lock(_root) {
                    retvalue = _list.GetCapacity();
                }
                return retvalue;
            }

            [SpecialName]
            public override void SetCapacity(int value) {
                lock(_root) {
                    _list.SetCapacity(value);
                }
            }

            public override int Count {
                get { int retvalue;
                    lock(_root) {
                        retvalue = _list.Count;
                    }
                    return retvalue;
                }
            }

            public override bool IsFixedSize {
                // Read without taking the lock.
                get { return _list.IsFixedSize; }
            }

            public override bool IsReadOnly {
                get { return _list.IsReadOnly; }
            }

            public override bool IsSynchronized {
                get { return true; }
            }

            [SpecialName]
            public override bool EnforcesUniqueness() {
                return _list.EnforcesUniqueness();
            }

            [SpecialName]
            public override ListItem2 get_Item(int index)
            {
                ListItem2 retvalue;
                lock (_root) {
                    retvalue = _list.get_Item( index);
                }
                return retvalue;
            }

            [SpecialName]
            public override void SetUnit(int index, ListItem2 value)
            {
                lock (_root) {
                    _list.SetUnit(index, value);
                }
            }

            public override object SyncRoot {
                // Returns the same root, so a caller's own lock pairs with the wrapper's.
                get { return _root; }
            }

            public override int IndexOf(ListItem2 value) {
                int retvalue;
                lock(_root) {
                    retvalue = _list.IndexOf(value);
                }
                return retvalue;
            }

            public override void AddRange(ItemList c) {
                lock(_root) {
                    _list.AddRange(c);
                }
            }

            public override void AddRange(ListItem2[] array) {
                lock(_root) {
                    _list.AddRange(array);
                }
            }

            public override int BinarySearch(ListItem2 value) {
                int retvalue;
                lock(_root) {
                    retvalue = _list.BinarySearch(value);
                }
                return retvalue;
            }

            public override void Clear() {
                lock(_root) {
                    _list.Clear();
                }
            }

            public override object Clone() {
                object retvalue;
                lock(_root) {
                    // The result wraps a clone, and the clone has its own root, so it does not
                    // share a lock with this wrapper.
                    retvalue = new SynchronizedItemList((ItemList)_list.Clone());
                }
                return retvalue;
            }

            public override ItemList Duplicate() {
                ItemList retvalue;
                lock(_root) {
                    retvalue = _list.Duplicate();
                }
                return retvalue;
            }

            public override void CopyTo(ListItem2[] array) {
                lock(_root) {
                    _list.CopyTo(array);
                }
            }

            public override void CopyTo(ListItem2[] array, int arrayIndex) {
                lock(_root) {
                    _list.CopyTo(array, arrayIndex);
                }
            }

            public override IUnitEnumerator2 GetEnumerator() {
                IUnitEnumerator2 retvalue;
                lock(_root) {
                    // Only the creation of the enumerator is locked; stepping through it is not. A
                    // change made elsewhere during the loop makes it throw through the version
                    // check, unless the caller holds SyncRoot for the whole loop.
                    retvalue = _list.GetEnumerator();
                }
                return retvalue;
            }

            public override int LastIndexOf(ListItem2 value) {
                int retvalue;
                lock(_root) {
                    retvalue = _list.LastIndexOf( value);
                }
                return retvalue;
            }

            public override void Insert(int index, ListItem2 value) {
                lock(_root) {
                    _list.Insert(index, value);
                }
            }

            public override void Remove(ListItem2 value) {
                lock(_root) {
                    _list.Remove(value);
                }
            }

            public override void RemoveAt(int index) {
                lock(_root) {
                    _list.RemoveAt(index);
                }
            }

            public override void RemoveRange(int index, int count) {
                lock(_root) {
                    _list.RemoveRange(index, count);
                }
            }

            public override void Reverse() {
                lock(_root) {
                    _list.Reverse();
                }
            }

            public override void Reverse(int index, int count) {
                lock(_root) {
                    _list.Reverse(index, count);
                }
            }

            public override void Sort() {
                lock(_root) {
                    _list.Sort();
                }
            }

            public override void Sort(IComparer comparer) {
                lock(_root) {
                    _list.Sort(comparer);
                }
            }

            public override void Sort(int index, int count, IComparer comparer) {
                lock(_root) {
                    _list.Sort(index, count, comparer);
                }
            }

            public override ListItem2[] ToArray() {
                ListItem2[] retvalue;
                lock(_root) {
                    retvalue = _list.ToArray();
                }
                return retvalue;
            }

            public override void TrimToSize() {
                lock(_root) {
                    _list.TrimToSize();
                }
            }
        }

        [Serializable]
        [DefaultMemberAttribute("Item")]
        private sealed class UniqueItemList : ItemList {
            private ItemList list;

            internal UniqueItemList(ItemList list)
                : base(ListMarker.None)
            {
                this.list = list;
            }

            [SpecialName]
            protected override ListItem2[] GetItemsArray()
            {
                return list.GetItemsArray();
            }

            [SpecialName]
            public override int GetCapacity() {
                return list.GetCapacity();
            }

            [SpecialName]
            public override void SetCapacity(int value) {
                list.SetCapacity(value);
            }

            public override int Count {
                get { return list.Count; }
            }

            public override bool IsFixedSize {
                get { return list.IsFixedSize; }
            }

            public override bool IsReadOnly {
                get { return list.IsReadOnly; }
            }

            public override bool IsSynchronized {
                get { return list.IsSynchronized; }
            }

            [SpecialName]
            public override bool EnforcesUniqueness() {
                return true;
            }

            [SpecialName]
            public override ListItem2 get_Item(int index)
            {
                return list.get_Item(index);
            }

            [SpecialName]
            public override void SetUnit(int index, ListItem2 value)
            {
                // Writing a value equal to the one already at the same index is allowed; an equal
                // value anywhere else throws.
                EnsureUniqueAt(index, value);
                list.SetUnit(index, value);
            }

            public override object SyncRoot {
                get { return list.SyncRoot; }
            }

            public override int IndexOf(ListItem2 value) {
                // The check runs before the value is forwarded, so a rejected value leaves the
                // list unchanged.
                EnsureNotPresent(value);
                return list.IndexOf(value);
            }

            /// <summary>
            /// Every incoming item is checked against the current contents and the items before it
            /// in the batch before anything is added, so a rejected item leaves the list unchanged.
            /// </summary>
            public override void AddRange(ItemList c) {
                int i = 0;
                foreach (ListItem2 item in c) {
                    EnsureNotPresent(item);
                    // c.LastIndexOf returns the first position of an equal item in the batch, so a
                    // result below the current position i marks a repeat. Example: for the batch
                    // [x, y, x], at i=2 the first x is found at 0, so this throws.
                    if (c.LastIndexOf(item) < i++) throw new NotSupportedException(Text2.Messages2.aEB());
                }
                list.AddRange(c);
            }

            public override void AddRange(ListItem2[] array) {
                int i = 0;
                foreach (ListItem2 item in array) {
                    EnsureNotPresent(item);
                    // Array.IndexOf also returns the first position, so the test for repeats
                    // within the batch is the same as in the list overload.
                    if (Array.IndexOf(array, item) < i++) throw new NotSupportedException(Text2.Messages2.aEB());
                }
                list.AddRange(array);
            }

            public override int BinarySearch(ListItem2 value) {
                return list.BinarySearch(value);
            }

            public override void Clear() {
                list.Clear();
            }

            public override object Clone() {
                // Wraps a clone of the inner list, so the uniqueness rule carries over to the
                // copy.
                return new UniqueItemList((ItemList)list.Clone());
            }

            public override ItemList Duplicate() {
                // Forwards directly, so the result is not wrapped and accepts duplicates if it is
                // a plain ItemList.
                return list.Duplicate();
            }

            public override void CopyTo(ListItem2[] array) {
                list.CopyTo(array);
            }

            public override void CopyTo(ListItem2[] array, int arrayIndex) {
                list.CopyTo(array, arrayIndex);
            }

            public override IUnitEnumerator2 GetEnumerator() {
                return list.GetEnumerator();
            }

            public override int LastIndexOf(ListItem2 value) {
                return list.LastIndexOf(value);
            }

            public override void Insert(int index, ListItem2 value) {
                // Where the value is inserted does not matter; any existing equal item rejects it.
                EnsureNotPresent(value);
                list.Insert(index, value);
            }

            public override void Remove(ListItem2 value) {
                list.Remove(value);
            }

            public override void RemoveAt(int index) {
                list.RemoveAt(index);
            }

            public override void RemoveRange(int index, int count) {
                list.RemoveRange(index, count);
            }

            public override void Reverse() {
                list.Reverse();
            }

            public override void Reverse(int index, int count) {
                list.Reverse(index, count);
            }

            public override void Sort() {
                list.Sort();
            }

            public override void Sort(IComparer comparer) {
                list.Sort(comparer);
            }

            public override void Sort(int index, int count, IComparer comparer) {
                list.Sort(index, count, comparer);
            }

            public override ListItem2[] ToArray() {
                return list.ToArray();
            }

            public override void TrimToSize() {
                list.TrimToSize();
            }

            private void EnsureNotPresent(ListItem2 value) {
                // Searches through this wrapper's LastIndexOf, which forwards to the wrapped list.
                if (LastIndexOf(value) >= 0) throw new NotSupportedException(Text2.Messages2.aEB());
            }

            private void EnsureUniqueAt(int index, ListItem2 value) {
                // The list holds no duplicates, so the first match is the only match. A match at
                // index itself means the value replaces an equal one, which is allowed.
                int found = LastIndexOf(value);
                if (found >= 0 && found != index) throw new NotSupportedException(Text2.Messages2.aEB());
            }
        }
    }
}

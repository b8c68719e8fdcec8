/*
 * Stores Element2 items in a growable array and exposes them through a typed API and through the
 * non-generic IList members. The base list keeps items in _array with _count live slots and grows
 * by doubling through EnsureCapacity. Each change to contents or order bumps _version, so that
 * ElementListEnumerator can refuse to continue after the list changes. Three nested subclasses
 * wrap another list instead of holding storage: the read-only one blocks changes, the synchronized
 * one locks around each call, and the unique one rejects equal items. Explicit IList members cast
 * object arguments to Element2 and call the typed virtual members, so a wrapper's behaviour
 * applies through either API.
 */
using System;
using System.Collections;
using App.Threading;
using Common2;
using Text2;

namespace Collections
{
    /// <summary>
    /// The base list reports false for IsFixedSize, IsReadOnly, IsSynchronized and IsWrapper; the
    /// nested wrappers override these answers.
    /// </summary>
    [Serializable()]
    public class ElementList2 : IRecordList, IElementList, IList, ICloneable
    {
        /// <summary>
        /// Returns a new cursor that starts before the first item and records the current _version.
        /// After any member that bumps the version runs, the cursor's next MoveNext, Reset or
        /// Current throws InvalidOperationException.
        /// </summary>
        public virtual ElementEnumerator GetEnumerator()
        {
            return(new ElementListEnumerator(this));
        }
        
        /// <summary>
        /// Used by foreach through IEnumerable. The cast succeeds for the cursors built here
        /// because ElementListEnumerator also implements IEnumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return((IEnumerator) GetEnumerator());
        }
        
        [Serializable()]
        private sealed class ElementListEnumerator: ElementEnumerator, System.Collections.IEnumerator
        {
            internal ElementListEnumerator(ElementList2 collection)
            {
                this._collection = collection;
                // Snapshot of the list's version; any later mutation makes the two differ.
                _version = collection._version;
                // -1 means before the first item; the first MoveNext moves the cursor to 0.
                _index = - 1;
            }
            
            public Element2 Current
            {
                get
                {
                    // The index is checked before the version. Reading Current before the first
                    // MoveNext, or after MoveNext has returned false, throws even when the list is
                    // unchanged.
                    _collection.CheckEnumeratorIndex(_index);
                    _collection.CheckVersion(_version);
                    // This goes through the list's indexer, which validates the index against
                    // Count a second time.
                    return _collection[_index];
                }
				
            }
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return Current;
                }
				
            }

            readonly private ElementList2 _collection;
            readonly private int _version;
            private int _index;
			
            public bool MoveNext()
            {
                _collection.CheckVersion(_version);
                // Pre-increments and then compares with the live Count. For a list of 3, calls
                // land on 0, 1 and 2 and return true, and the fourth lands on 3 and returns false.
                // Later calls keep incrementing and keep returning false.
                return ((_index = _index + 1) < _collection.Count);
            }
			
            public void  Reset()
            {
                // Reset also checks the version, so a cursor cannot be reused after the list has
                // changed.
                _collection.CheckVersion(_version);
                _index = - 1;
            }
        }
        
        /// <summary>
        /// Appends item at the end and returns the slot it now occupies; IList.Add routes here.
        /// Example: with count 16 in capacity 16, the array grows to 32, the item goes to slot 16,
        /// 16 is returned and count becomes 17.
        /// </summary>
        public virtual int IndexOf(Element2 item)
        {
            if(_count == _array.Length)
                EnsureCapacity(_count + 1);
            _version ++;
            _array[_count] = item;
            // The post-increment returns the index that was just written, then counts the new
            // item.
            return _count++;
        }
        
        int IList.Add(object item)
        {
            return IndexOf((Element2) item);
        }
        
        /// <summary>
        /// Appends the items of collection in order. It reads the source storage through
        /// GetInternalArray, so a wrapper passed as the argument supplies the array it wraps, and
        /// only the first collection.Count slots are copied.
        /// </summary>
        public virtual void  AddRange(ElementList2 collection)
        {
            if (collection == null)
                throw new System.ArgumentNullException(Messages2.A());
            // Empty input returns before the version changes, so open cursors stay valid.
            if (collection.Count == 0)
                return ;
            // Grows only when the combined count exceeds the capacity. Example: 10 items in
            // capacity 16 plus 40 new ones need 50; doubling gives only 32, so the capacity
            // becomes 50.
            if (_count + collection.Count > _array.Length)
                EnsureCapacity(_count + collection.Count);
            _version ++;
            System.Array.Copy(collection.GetInternalArray(), 0, _array, _count, collection.Count);
            _count += collection.Count;
        }
        
        /// <summary>
        /// Same append path for a plain array; a null array throws ArgumentNullException, while an
        /// empty one changes nothing, not even the version.
        /// </summary>
        public virtual void  AddRange(Element2[] items)
        {
            if (items == null)
                throw new System.ArgumentNullException(Messages2.B());
            if (items.Length == 0)
                return ;
            if (_count + items.Length > _array.Length)
                EnsureCapacity(_count + items.Length);
            _version ++;
            System.Array.Copy(items, 0, _array, _count, items.Length);
            _count += items.Length;
        }
        
        /// <summary>
        /// Searches only the live range with Array.BinarySearch, so that range must already be
        /// sorted by the default ordering. On a miss the result is negative: the bitwise complement
        /// of the insertion point.
        /// </summary>
        public virtual int BinarySearch(Element2 item)
        {
            return System.Array.BinarySearch(_array, 0, _count, item);
        }
        
        public virtual void  Clear()
        {
            // An empty list returns without bumping the version.
            if (_count == 0)
                return ;
            _version ++;
            // Resets the live slots to default so the array no longer references removed items;
            // the capacity is kept.
            System.Array.Clear(_array, 0, _count);
            _count = 0;
        }
        
        /// <summary>
        /// Builds a list whose capacity equals the current count, copies the live slots and carries
        /// the version over. An empty source gives a zero-length clone, which grows to 16 on its
        /// first add.
        /// </summary>
        public virtual object Clone()
        {
            ElementList2 clone = new ElementList2(_count);
            System.Array.Copy(_array, 0, clone._array, 0, _count);
            clone._count = _count;
            clone._version = _version;
            return clone;
        }
        
        public bool Contains(Element2 item)
        {
            // LastIndexOf is virtual, so a wrapper answers membership from the list it wraps.
            return LastIndexOf(item) >= 0;
        }
        
        bool IList.Contains(object item)
        {
            return Contains((Element2) item);
        }
        
        public virtual void  CopyTo(Element2[] array)
        {
            // CheckTargetArray with offset 0 requires a non-null, one-dimensional, non-empty array
            // with at least Count slots.
            CheckTargetArray(array, 0);
            System.Array.Copy(_array, array, _count);
        }
        
        public virtual void  CopyTo(Element2[] array, int arrayIndex)
        {
            // Example: with 3 items and a 5-slot array, offsets 0 to 2 pass; offset 3 fails
            // because only 2 slots remain, and offset 5 fails because it is past the end.
            CheckTargetArray(array, arrayIndex);
            System.Array.Copy(_array, 0, array, arrayIndex, _count);
        }
        
        void ICollection.CopyTo(System.Array array, int arrayIndex)
        {
            // The range is checked before the cast, so an array of another element type passes
            // these checks and then fails at the cast with InvalidCastException.
            CheckTargetArray(array, arrayIndex);
            CopyTo((Element2[]) array, arrayIndex);
        }

        /// <summary>
        /// The parameterless constructor uses this size, as do EnsureCapacity when growing from a
        /// zero-length array and SetCapacity(0).
        /// </summary>
        readonly private static int DefaultCapacity = 16;
        /// <summary>
        /// Backing store; Clear, RemoveAt and RemoveRange reset the slots they vacate to default.
        /// It stays null in wrapper instances, which are built by the marker constructor.
        /// </summary>
        private Element2[] _array;
        /// <summary>
        /// Number of live items, which occupy the prefix of _array.
        /// </summary>
        private int _count;

        /// <summary>
        /// Bumped by each member that changes contents or order. It is not serialized, so a
        /// deserialized list starts again at 0.
        /// </summary>
        [NonSerialized]
        private int _version;
        
        /// <summary>
        /// Only the nested wrappers call this. It leaves _array null and _count zero because a
        /// wrapper forwards to the list it wraps.
        /// </summary>
        private ElementList2(WrapperMarker marker)
        {
        }

        /// <summary>
        /// Constructor for a new instance.
        /// </summary>
        public ElementList2()
        {
            _array = new Element2[DefaultCapacity];
        }

        /// <summary>
        /// Constructor for a new instance. 
        /// </summary>
        /// <param name="pCapacity">Initial capacity as an integer value.</param>
        public ElementList2(int pCapacity)
        {
            // A negative capacity throws. Zero is allowed and gives an empty array, which grows to
            // 16 on the first add.
            if (pCapacity < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.a(), (System.Object) pCapacity, Messages2.aaG());
            _array = new Element2[pCapacity];
        }
        
        public ElementList2(ElementList2 collection)
        {
            if (collection == null)
                throw new System.ArgumentNullException(Messages2.A());
            // The capacity is exactly the source count; AddRange then fills it without growing.
            _array = new Element2[collection.Count];
            AddRange(collection);
        }
        
        public ElementList2(Element2[] items)
        {
            if (items == null)
                throw new System.ArgumentNullException(Messages2.B());
            // The capacity is exactly the array length, so the list starts full.
            _array = new Element2[items.Length];
            AddRange(items);
        }
        
        /// <summary>
        /// Exposes the raw backing array, including unused slots past Count, so callers must pair
        /// it with Count. The wrappers override it to return the wrapped list's array.
        /// </summary>
        protected virtual Element2[] GetInternalArray()
        {
            return _array;
        }

        public virtual int GetCapacity()
        {
            return _array.Length;
        }
        
        /// <summary>
        /// Reallocates to exactly capacity and copies the live items into the new array. It does
        /// not bump the version, so open cursors keep working across a resize.
        /// </summary>
        public virtual void  SetCapacity(int capacity)
        {
            // Asking for the current size does nothing, not even reallocation.
            if (capacity == _array.Length)
                return ;
            if (capacity < _count)
                throw new System.ArgumentOutOfRangeException(Messages2.f(), (System.Object) capacity, Messages2.aag());
            // Reachable only when Count is 0, since a smaller capacity has already thrown; the
            // list gets a fresh 16-slot array, not an empty one.
            if (capacity == 0)
            {
                _array = new Element2[DefaultCapacity];
                return ;
            }
            Element2[] newArray = new Element2[capacity];
            System.Array.Copy(_array, newArray, _count);
            _array = newArray;
        }

        public virtual int Count
        {
            get
            {
                return _count;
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

        public virtual bool IsWrapper()
        {
            return false;
        }
        
        public virtual Element2 this[int index]
        {
            get
            {
                // The index is validated against Count, not capacity, so unused slots cannot be
                // read.
                ValidateIndex(index);
                return _array[index];
            }
        }
        
        /// <summary>
        /// Replaces the item at an existing index from 0 to Count-1 and never appends. It bumps the
        /// version, so open cursors fail afterwards. The IList setter routes here.
        /// </summary>
        public virtual void  SetRecord(int index, Element2 item)
        {
            ValidateIndex(index);
            _version ++;
            _array[index] = item;
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                SetRecord(index, (Element2) value);
            }
        }

        public virtual object SyncRoot
        {
            get
            {
                // Returns the list itself. The synchronized wrapper locks on this object, so
                // outside code that locks SyncRoot is excluded from the wrapper's calls.
                return this;
            }
        }
        
        /// <summary>
        /// Valid cursor positions are 0 through Count-1; the starting -1 and any position at or
        /// past the end both throw.
        /// </summary>
        private void  CheckEnumeratorIndex(int index)
        {
            if (index < 0 || index >= _count)
                throw new System.InvalidOperationException(Messages2.aaJ());
        }
        
        private void  CheckVersion(int version)
        {
            if (version != _version)
                throw new System.InvalidOperationException(Messages2.aaj());
        }
        
        /// <summary>
        /// Shared by the CopyTo overloads. An empty target array is rejected even when the list has
        /// no items, because offset 0 is not below its length.
        /// </summary>
        private void  CheckTargetArray(System.Array array, int arrayIndex)
        {
            if (array == null)
                throw new System.ArgumentNullException(Messages2.B());
            if (array.Rank > 1)
                throw new System.ArgumentException(Messages2.aaK(), Messages2.B());
            if (arrayIndex < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.b(), (System.Object) arrayIndex, Messages2.aaG());
            if (arrayIndex >= array.Length)
                throw new System.ArgumentException(Messages2.aak(), Messages2.b());
            if (_count > array.Length - arrayIndex)
                throw new System.ArgumentException(Messages2.aaL(), Messages2.B());
        }
        
        /// <summary>
        /// Doubles the current capacity, or starts at 16 from zero, and uses minimum when doubling
        /// falls short. Example: capacity 16 needing 17 becomes 32.
        /// </summary>
        private void  EnsureCapacity(int minimum)
        {
            int newCapacity = _array.Length == 0?DefaultCapacity:_array.Length * 2;
            if (newCapacity < minimum)
                newCapacity = minimum;
            SetCapacity(newCapacity);
        }
        
        /// <summary>
        /// Accepts 0 through Count-1; a negative index and an index that is too large throw with
        /// different messages.
        /// </summary>
        private void  ValidateIndex(int index)
        {
            if (index < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.aaH(), (System.Object) index, Messages2.aaG());
            if (index >= _count)
                throw new System.ArgumentOutOfRangeException(Messages2.aaH(), (System.Object) index, Messages2.aal());
        }
        
        /// <summary>
        /// Returns the lowest index of an equal item in the live range, scanning from the front
        /// with Array.IndexOf, or -1 when there is none. IList.IndexOf, Contains, Remove and the
        /// uniqueness checks use this method.
        /// </summary>
        public virtual int LastIndexOf(Element2 item)
        {
            return System.Array.IndexOf(_array, item, 0, _count);
        }
        
        int IList.IndexOf(object item)
        {
            return LastIndexOf((Element2) item);
        }
        
        /// <summary>
        /// Index may equal Count, which appends. Example: Insert(1, x) on [a,b,c] shifts b and c to
        /// slots 2 and 3 and gives [a,x,b,c].
        /// </summary>
        public virtual void  Insert(int index, Element2 item)
        {
            if (index < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.aaH(), (System.Object) index, Messages2.aaG());
            if (index > _count)
                throw new System.ArgumentOutOfRangeException(Messages2.aaH(), (System.Object) index, Messages2.aah());
            if (_count == _array.Length)
                EnsureCapacity(_count + 1);
            _version ++;
            // At index == Count there is nothing to shift.
            if (index < _count)
                System.Array.Copy(_array, index, _array, index + 1, _count - index);
            _array[index] = item;
            _count++;
        }
        
        void IList.Insert(int index, object item)
        {
            Insert(index, (Element2) item);
        }

        /// <summary>
        /// Returns a live read-only view. Changes made through collection stay visible through the
        /// view, while the view's own mutating members throw NotSupportedException.
        /// </summary>
        public static ElementList2 ReadOnly(ElementList2 collection)
        {
            if (collection == null)
                throw new System.ArgumentNullException(Messages2.A());
            return new ReadOnlyElementList(collection);
        }
        
        /// <summary>
        /// Removes only the first equal item; an item that is absent is ignored, and nothing
        /// changes.
        /// </summary>
        public virtual void  Remove(Element2 item)
        {
            int index = LastIndexOf(item);
            if (index >= 0)
                RemoveAt(index);
        }
        
        void IList.Remove(object item)
        {
            Remove((Element2) item);
        }
        
        /// <summary>
        /// Removes the item at index and closes the gap by shifting later items left.
        /// </summary>
        public virtual void  RemoveAt(int index)
        {
            ValidateIndex(index);
            _version ++;
            // _count is lowered inside the condition, so afterwards it indexes the vacated last
            // slot. Example: with count 5, RemoveAt(2) sets count to 4, moves slots 3 and 4 to 2
            // and 3, then clears slot 4.
            if (index < (_count = _count - 1))
                System.Array.Copy(_array, index + 1, _array, index, _count - index);
            _array[_count] = default(Element2);
        }
        
        /// <summary>
        /// Removes count items starting at index; index + count may equal Count, which removes
        /// through the end. Example: with count 5, RemoveRange(1, 2) makes count 3, moves slots 3
        /// and 4 to 1 and 2, then clears slots 3 and 4.
        /// </summary>
        public virtual void  RemoveRange(int index, int count)
        {
            if (index < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.aaH(), (System.Object) index, Messages2.aaG());
            if (count < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.bM(), (System.Object) count, Messages2.aaG());
            if (index + count > _count)
                throw new System.ArgumentException(Messages2.aaI());
            // A count of zero returns after the argument checks, leaving the version untouched.
            if (count == 0)
                return ;
            _version ++;
            _count -= count;
            if (index < _count)
                System.Array.Copy(_array, index + count, _array, index, _count - index);
            System.Array.Clear(_array, _count, count);
        }
        
        public virtual void  Reverse()
        {
            // Reversing zero or one item changes nothing, so the version stays the same.
            if (_count <= 1)
                return ;
            _version ++;
            System.Array.Reverse(_array, 0, _count);
        }
        
        public virtual void  Reverse(int index, int count)
        {
            if (index < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.aaH(), (System.Object) index, Messages2.aaG());
            if (count < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.bM(), (System.Object) count, Messages2.aaG());
            if (index + count > _count)
                throw new System.ArgumentException(Messages2.aaI());
            // Ranges of zero or one item, or lists of at most one item, leave the version
            // unchanged.
            if (count <= 1 || _count <= 1)
                return ;
            _version ++;
            System.Array.Reverse(_array, index, count);
        }
        
        /// <summary>
        /// Sorts the live range by each element's IComparable implementation, so unused slots are
        /// never compared.
        /// </summary>
        public virtual void  Sort()
        {
            if (_count <= 1)
                return ;
            _version ++;
            System.Array.Sort(_array, 0, _count);
        }
        
        /// <summary>
        /// Sorts the live range with comparer; a null comparer falls back to the default
        /// comparison.
        /// </summary>
        public virtual void  Sort(System.Collections.IComparer comparer)
        {
            if (_count <= 1)
                return ;
            _version ++;
            System.Array.Sort(_array, 0, _count, comparer);
        }
        
        /// <summary>
        /// Sorts count items starting at index, using the same range checks as RemoveRange.
        /// </summary>
        public virtual void  Sort(int index, int count, System.Collections.IComparer comparer)
        {
            if (index < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.aaH(), (System.Object) index, Messages2.aaG());
            if (count < 0)
                throw new System.ArgumentOutOfRangeException(Messages2.bM(), (System.Object) count, Messages2.aaG());
            if (index + count > _count)
                throw new System.ArgumentException(Messages2.aaI());
            if (count <= 1 || _count <= 1)
                return ;
            _version ++;
            System.Array.Sort(_array, index, count, comparer);
        }
        
        /// <summary>
        /// Wraps collection so that each call on the wrapper holds a lock on collection.SyncRoot.
        /// Code that uses collection directly takes no lock.
        /// </summary>
        public static ElementList2 Synchronized(ElementList2 collection)
        {
            if (collection == null)
                throw new System.ArgumentNullException(Messages2.A());
            return new SynchronizedElementList(collection);
        }
        
        public virtual Element2[] ToArray()
        {
            // The result has exactly Count slots, with none of the spare capacity.
            Element2[] array = new Element2[_count];
            System.Array.Copy(_array, array, _count);
            return array;
        }
        
        /// <summary>
        /// Shrinks capacity to Count. On an empty list this reaches SetCapacity(0), which ends with
        /// a 16-slot array unless the array is already zero-length.
        /// </summary>
        public virtual void  TrimToSize()
        {
            SetCapacity(_count);
        }
        
        public static ElementList2 Unique(ElementList2 collection)
        {
            if (collection == null)
                throw new System.ArgumentNullException(Messages2.A());
            // LastIndexOf gives the first position of an equal item, so a result below i means a
            // duplicate stands earlier. Example: for [a,b,a], at i = 2 item a is first found at 0,
            // and the call throws ArgumentException.
            for (int i = collection.Count - 1; i > 0; i--)
                if (collection.LastIndexOf(collection[i]) < i)
                    throw new System.ArgumentException(Messages2.A(), Messages2.aai());
            return new UniqueElementList(collection);
        }
        
        
        /// <summary>
        /// Used only as the parameter type that selects the private constructor, which allocates no
        /// storage.
        /// </summary>
        private enum WrapperMarker
        {
            None
        }
        
		
        [Serializable()]
        private sealed class ReadOnlyElementList : ElementList2
        {
            internal ReadOnlyElementList(ElementList2 collection)
                : base(WrapperMarker.None)
            {
                this._collection = collection;
            }
            
            protected override Element2[] GetInternalArray()
            {
                // Forwarding the array lets AddRange on another list copy items from this view.
                return _collection.GetInternalArray();
            }
            
            public override int GetCapacity()
            {
                return _collection.GetCapacity();
            }
            
            public override void  SetCapacity(int capacity)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }

            public override int Count
            {
                get
                {
                    return _collection.Count;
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
                    return _collection.IsSynchronized;
                }
            }
            
            /// <summary>
            /// Passes on the wrapped list's answer: a view over a base list reports false, and a
            /// view over a unique list reports true.
            /// </summary>
            public override bool IsWrapper()
            {
                return _collection.IsWrapper();
            }
            
            public override Element2 this[int index]
            {
                get
                {
                    return _collection[index];
                }
            }
            
            public override void  SetRecord(int index, Element2 item)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }

            public override object SyncRoot
            {
                get
                {
                    return _collection.SyncRoot;
                }
            }
            
            /// <summary>
            /// IndexOf is the append path, so it is blocked like the other mutators.
            /// </summary>
            public override int IndexOf(Element2 item)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  AddRange(ElementList2 collection)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  AddRange(Element2[] items)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override int BinarySearch(Element2 item)
            {
                return _collection.BinarySearch(item);
            }
            
            public override void  Clear()
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override object Clone()
            {
                // Clones the wrapped list and wraps the copy again, so the clone is read-only and
                // does not reflect later changes to the original.
                return new ReadOnlyElementList((ElementList2) _collection.Clone());
            }
            
            public override void  CopyTo(Element2[] array)
            {
                _collection.CopyTo(array);
            }
            
            public override void  CopyTo(Element2[] array, int arrayIndex)
            {
                _collection.CopyTo(array, arrayIndex);
            }
            
            public override ElementEnumerator GetEnumerator()
            {
                // Returns the wrapped list's cursor, so its version checks follow changes to that
                // list.
                return _collection.GetEnumerator();
            }
            
            public override int LastIndexOf(Element2 item)
            {
                return _collection.LastIndexOf(item);
            }
            
            public override void  Insert(int index, Element2 item)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  Remove(Element2 item)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  RemoveAt(int index)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  RemoveRange(int index, int count)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  Reverse()
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  Reverse(int index, int count)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  Sort()
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  Sort(System.Collections.IComparer comparer)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override void  Sort(int index, int count, System.Collections.IComparer comparer)
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }
            
            public override Element2[] ToArray()
            {
                return _collection.ToArray();
            }
            
            public override void  TrimToSize()
            {
                throw new System.NotSupportedException(Messages2.aEa());
            }

            readonly private ElementList2 _collection;
        }
        
        
        [Serializable()]
        private sealed class SynchronizedElementList : ElementList2
        {
            internal SynchronizedElementList(ElementList2 collection)
                : base(WrapperMarker.None)
            {
                // The base SyncRoot is the list itself, and the other wrappers pass on their
                // wrapped list's root. Nested wrappers over one list therefore share one lock
                // object.
                _root = collection.SyncRoot;
                _collection = collection;
            }
            
            protected override Element2[] GetInternalArray()
            {
                lock(_root)
                {
                    return _collection.GetInternalArray();
                }
            }
            
            public override int GetCapacity()
            {
                lock(_root)
                {
                    return _collection.GetCapacity();
                }
            }
            
            public override void  SetCapacity(int capacity)
            {
                lock(_root)
                {
                    _collection.SetCapacity(capacity);
                }
            }

            public override int Count
            {
                get
                {
                    lock(_root)
                    {
                        return _collection.Count;
                    }
                }
				
            }

            public override bool IsFixedSize
            {
                get
                {
                    // The flag is read without taking the lock.
                    return _collection.IsFixedSize;
                }
            }
            
            public override bool IsReadOnly
            {
                get
                {
                    return _collection.IsReadOnly;
                }
            }
            
            public override bool IsSynchronized
            {
                get
                {
                    return true;
                }
            }
            
            public override bool IsWrapper()
            {
                return _collection.IsWrapper();
            }
            
            public override Element2 this[int index]
            {
                get
                {
                    lock(_root)
                    {
                        return _collection[index];
                    }
                }
            }
            
            public override void  SetRecord(int index, Element2 item)
            {
                lock(_root)
                {
                    _collection.SetRecord(index, item);
                }
            }

            public override object SyncRoot
            {
                get
                {
                    return _root;
                }
            }
            
            public override int IndexOf(Element2 item)
            {
                lock(_root)
                {
                    return _collection.IndexOf(item);
                }
            }
            
            public override void  AddRange(ElementList2 collection)
            {
                lock(_root)
                {
                    _collection.AddRange(collection);
                }
            }
            
            public override void  AddRange(Element2[] items)
            {
                lock(_root)
                {
                    _collection.AddRange(items);
                }
            }
            
            public override int BinarySearch(Element2 item)
            {
                lock(_root)
                {
                    return _collection.BinarySearch(item);
                }
            }
            
            public override void  Clear()
            {
                lock(_root)
                {
                    _collection.Clear();
                }
            }
            
            public override object Clone()
            {
                lock(_root)
                {
                    // The new wrapper locks on the copy's SyncRoot, not on this wrapper's root.
                    return new SynchronizedElementList((ElementList2) _collection.Clone());
                }
            }

            public override void  CopyTo(Element2[] array)
            {
                lock(_root)
                {
                    _collection.CopyTo(array);
                }
            }
            
            public override void  CopyTo(Element2[] array, int arrayIndex)
            {
                lock(_root)
                {
                    _collection.CopyTo(array, arrayIndex);
                }
            }
            
            public override ElementEnumerator GetEnumerator()
            {
                // The lock covers only creating the cursor; MoveNext and Current later run without
                // it, so changes made during iteration show up as version-check exceptions.
                lock(_root)
                {
                    return _collection.GetEnumerator();
                }
            }
            
            public override int LastIndexOf(Element2 item)
            {
                lock(_root)
                {
                    return _collection.LastIndexOf(item);
                }
            }
            
            public override void  Insert(int index, Element2 item)
            {
                lock(_root)
                {
                    _collection.Insert(index, item);
                }
            }

            public override void  Remove(Element2 item)
            {
                lock(_root)
                {
                    _collection.Remove(item);
                }
            }
            
            public override void  RemoveAt(int index)
            {
                lock(_root)
                {
                    _collection.RemoveAt(index);
                }
            }
            
            public override void  RemoveRange(int index, int count)
            {
                lock(_root)
                {
                    _collection.RemoveRange(index, count);
                }
            }
            
            public override void  Reverse()
            {
                lock (_root)
                {
                    _collection.Reverse();
                }
            }

            public override void  Reverse(int index, int count)
            {
                lock(_root)
                {
                    _collection.Reverse(index, count);
                }
            }
            
            public override void  Sort()
            {
                lock(_root)
                {
                    _collection.Sort();
                }
            }
            
            public override void  Sort(System.Collections.IComparer comparer)
            {
                lock(_root)
                {
                    _collection.Sort(comparer);
                }
            }
            
            public override void  Sort(int index, int count, System.Collections.IComparer comparer)
            {
                lock(_root)
                {
                    _collection.Sort(index, count, comparer);
                }
            }
            
            public override Element2[] ToArray()
            {
                lock(_root)
                {
                    return _collection.ToArray();
                }
            }
            
            public override void  TrimToSize()
            {
                lock(_root)
                {
                    _collection.TrimToSize();
                }
            }

            private ElementList2 _collection;
            private object _root;
        }
            
        
        [Serializable()]
        private sealed class UniqueElementList : ElementList2
        {
            internal UniqueElementList(ElementList2 collection)
                : base(WrapperMarker.None)
            {
                this._collection = collection;
            }

            protected override Element2[] GetInternalArray()
            {
                return _collection.GetInternalArray();
            }

            public override int GetCapacity()
            {
                return _collection.GetCapacity();
            }
            
            public override void  SetCapacity(int capacity)
            {
                _collection.SetCapacity(capacity);
            }

            public override int Count
            {
                get
                {
                    return _collection.Count;
                }
            }
            
            public override bool IsFixedSize
            {
                get
                {
                    return _collection.IsFixedSize;
                }
            }
            
            public override bool IsReadOnly
            {
                get
                {
                    return _collection.IsReadOnly;
                }
            }
            
            public override bool IsSynchronized
            {
                get
                {
                    return _collection.IsSynchronized;
                }
            }
            
            public override bool IsWrapper()
            {
                // Reports true whatever the wrapped list reports.
                return true;
            }
            
            public override Element2 this[int index]
            {
                get
                {
                    return _collection[index];
                }
            }
            
            public override void  SetRecord(int index, Element2 item)
            {
                // A slot may be set to an item equal to its current value; only a match at another
                // index is rejected.
                CheckUnique(index, item);
                _collection.SetRecord(index, item);
            }

            public override object SyncRoot
            {
                get
                {
                    return _collection.SyncRoot;
                }
            }
            
            public override int IndexOf(Element2 item)
            {
                // IndexOf is the append path here, so it rejects an item that is already present.
                CheckUnique(item);
                return _collection.IndexOf(item);
            }
            
            public override void  AddRange(ElementList2 collection)
            {
                // The whole batch is checked before anything is added. Each item must be absent
                // from this list and must not repeat within collection, so a failure leaves this
                // list unchanged. A null collection fails here with NullReferenceException.
                ElementEnumerator enumerator = collection.GetEnumerator();
                // Position in collection. Example: for the batch [x,y,x], the third item has index
                // 2 but is first found at 0, so it throws.
                int index = 0;
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Element2 item = enumerator.Current;
                        CheckUnique(item);
                        // An item that also stands earlier in the batch would be added twice.
                        if (collection.LastIndexOf(item) < index++)
                        {
                            throw new System.NotSupportedException(Messages2.aEB());
                        }
                    }
                }
                finally
                {
                    // The cursor is disposed only when it implements IDisposable.
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
                _collection.AddRange(collection);
            }
            
            public override void  AddRange(Element2[] items)
            {
                // Like the list overload, it validates every item before adding. Array.IndexOf
                // below i means an equal item came earlier, as in [x,y,x] at i = 2. A null array
                // throws NullReferenceException at items.Length.
                for (int i = 0; i < items.Length; i++)
                {
                    Element2 item = items[i];
                    CheckUnique(item);
                    if (System.Array.IndexOf(items, item) < i)
                    {
                        throw new System.NotSupportedException(Messages2.aEB());
                    }
                }
                _collection.AddRange(items);
            }
            
            public override int BinarySearch(Element2 item)
            {
                return _collection.BinarySearch(item);
            }
            
            public override void  Clear()
            {
                _collection.Clear();
            }
            
            public override object Clone()
            {
                return new UniqueElementList((ElementList2) _collection.Clone());
            }

            public override void  CopyTo(Element2[] array)
            {
                _collection.CopyTo(array);
            }
            
            public override void  CopyTo(Element2[] array, int arrayIndex)
            {
                _collection.CopyTo(array, arrayIndex);
            }
            
            public override ElementEnumerator GetEnumerator()
            {
                return _collection.GetEnumerator();
            }
            
            public override int LastIndexOf(Element2 item)
            {
                return _collection.LastIndexOf(item);
            }
            
            public override void  Insert(int index, Element2 item)
            {
                // The uniqueness check runs before the wrapped list validates index, so a
                // duplicate item is reported even when the index is out of range.
                CheckUnique(item);
                _collection.Insert(index, item);
            }

            public override void  Remove(Element2 item)
            {
                // Removal and reordering members forward without checks, because they cannot
                // create a duplicate.
                _collection.Remove(item);
            }
            
            public override void  RemoveAt(int index)
            {
                _collection.RemoveAt(index);
            }
            
            public override void  RemoveRange(int index, int count)
            {
                _collection.RemoveRange(index, count);
            }
            
            public override void  Reverse()
            {
                _collection.Reverse();
            }

            public override void  Reverse(int index, int count)
            {
                _collection.Reverse(index, count);
            }
            
            public override void  Sort()
            {
                _collection.Sort();
            }
            
            public override void  Sort(System.Collections.IComparer comparer)
            {
                _collection.Sort(comparer);
            }
            
            public override void  Sort(int index, int count, System.Collections.IComparer comparer)
            {
                _collection.Sort(index, count, comparer);
            }
            
            public override Element2[] ToArray()
            {
                return _collection.ToArray();
            }
            
            public override void  TrimToSize()
            {
                _collection.TrimToSize();
            }
            
            private void  CheckUnique(Element2 item)
            {
                // LastIndexOf here forwards to the wrapped list, so an equal item anywhere in its
                // live range fails.
                if (LastIndexOf(item) >= 0)
                {
                    throw new System.NotSupportedException(Messages2.aEB());
                }
            }
            
            private void  CheckUnique(int index, Element2 item)
            {
                // Example: on [a,b], SetRecord(1, b) passes because b is found at 1, while
                // SetRecord(0, b) throws because b is found at 1, not at 0.
                int i = LastIndexOf(item);
                if (i >= 0 && i != index)
                {
                    throw new System.NotSupportedException(Messages2.aEB());
                }
            }

            private ElementList2 _collection;
        }
    }
}

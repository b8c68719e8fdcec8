namespace Collections
{
	/// <summary>Represents a list of double values that can be accessed by index. Provides methods to search, sort, and manipulate the list.</summary>
	[global::System.SerializableAttribute]
	[global::System.Reflection.DefaultMemberAttribute("Item")]
	public class DoubleList : global::App.Threading.IDoubleList, global::App.Core.IDoubleCollection, global::System.Collections.IList, global::System.Collections.ICollection, global::System.Collections.IEnumerable, global::System.ICloneable {

		// Fields
		private const int DefaultCapacity = 16;
		/// <summary>
		/// Slots [0, size) hold the elements in order. Slots from size to the end stay zero.
		/// Wrappers built through the private constructor leave this null and forward to their
		/// inner list.
		/// </summary>
		private double[] items;
		/// <summary>
		/// Always between 0 and items.Length. Every read, search and copy is bounded by it, never
		/// by capacity.
		/// </summary>
		private int size;
		/// <summary>
		/// Bumped by each mutation that changes contents. Not serialized, so it restarts at zero
		/// after deserialization.
		/// </summary>
		[global::System.NonSerializedAttribute]
		private int version;

		// Methods
		private DoubleList(ConstructorTag tag) {
		}

		/// <summary>Initializes a new instance of the DoubleList class that is empty and has the default initial capacity.</summary>
		public DoubleList()
		{
			items = new double[ DefaultCapacity ];
		}

		/// <summary>Initializes a new instance of the DoubleList class that is empty and has the specified initial capacity.</summary>
		/// <param name="capacity">The number of elements that the new list can initially store.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">capacity is less than 0.</exception>
		public DoubleList(int capacity)
		{
			if( capacity < 0 ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.a(), (object) capacity, Text2.Messages2.aaG() );
			}
			// Capacity 0 is allowed. The first add then grows to DefaultCapacity.
			items = new double[ capacity ];
		}

		/// <summary>Initializes a new instance of the DoubleList class that contains elements copied from the specified DoubleList and that has the same initial capacity as the number of elements copied.</summary>
		/// <param name="list">The DoubleList whose elements are copied to the new list.</param>
		/// <exception cref="T:System.ArgumentNullException">list is null.</exception>
		public DoubleList(global::Collections.DoubleList list) {
			if( list == null ) {
				throw new global::System.ArgumentNullException( Text2.Messages2.A() );
			}
			// Sized exactly to the source, so AppendList never needs to grow here.
			items = new double[ list.Count ];
			AppendList( list );
		}

		/// <summary>Initializes a new instance of the DoubleList class that contains elements copied from the specified array.</summary>
		/// <param name="array">The array whose elements are copied to the new list.</param>
		/// <exception cref="T:System.ArgumentNullException">array is null.</exception>
		public DoubleList(double[] array) {
			if( array == null ) {
				throw new global::System.ArgumentNullException( Text2.Messages2.B() );
			}
			items = new double[ array.Length ];
			AppendArray( array );
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		protected virtual double[] GetItems() {
			return items;
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public virtual int GetCapacity() {
			return items.Length;
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public virtual void SetCapacity( int capacity ) {
			// Checked before the size rule, so asking for the current length does nothing. A
			// zero-length array asked for 0 stays at length 0.
			if( capacity == items.Length ) {
				return;
			}
			if( capacity < size ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.f(), (object) capacity, Text2.Messages2.aag() );
			}
			// Reached only when size is 0, because the check above rejects capacity < size.
			// TrimToSize on an empty list therefore leaves 16 slots, not 0.
			if( capacity == 0 ) {
				items = new double[ DefaultCapacity ];
				return;
			}
			var newItems = new double[ capacity ];
			global::System.Array.Copy( (global::System.Array) items, (global::System.Array) newItems, size );
			items = newItems;
		}
		/// <summary>Gets the number of elements actually contained in the DoubleList.</summary>
		/// <returns>The number of elements actually contained in the DoubleList.</returns>
		public virtual int Count {
			get {
				return size;
			}
		}
		/// <summary>Gets a value indicating whether the DoubleList has a fixed size.</summary>
		/// <returns>true if the DoubleList has a fixed size; otherwise, false. The default is false.</returns>
		public virtual bool IsFixedSize {
			get {
				return false;
			}
		}
		/// <summary>Gets a value indicating whether the DoubleList is read-only.</summary>
		/// <returns>true if the DoubleList is read-only; otherwise, false. The default is false.</returns>
		public virtual bool IsReadOnly {
			get {
				return false;
			}
		}
		/// <summary>Gets a value indicating whether access to the DoubleList is synchronized (thread safe).</summary>
		/// <returns>true if access to the DoubleList is synchronized (thread safe); otherwise, false. The default is false.</returns>
		public virtual bool IsSynchronized {
			get {
				return false;
			}
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public virtual bool IsFrozen() {
			return false;
		}

		/// <summary>Gets the element at the specified index.</summary>
		/// <param name="index">The zero-based index of the element to get.</param>
		/// <returns>The element at the specified index.</returns>
		/// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.-or- index is equal to or greater than DoubleList.Count.</exception>
		[global::System.Runtime.CompilerServices.SpecialName]
		public virtual double get_Item( int index ) {
			CheckIndex( index );
			return items[ index ];
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public virtual void SetDouble( int index, double value ) {
			CheckIndex( index );
			// The version is bumped only after the index check passes, so a rejected call leaves
			// existing enumerators valid. The other mutators keep the same order.
			version++;
			items[ index ] = value;
		}
		double global::App.Threading.IDoubleList.this[int index] { get { return get_Item(index); } }
		object global::System.Collections.IList.this[int index] {
			get {
				return get_Item( index );
			}
			set {
				// Unboxing requires a boxed double. A boxed int or other type throws
				// InvalidCastException, and null throws NullReferenceException.
				SetDouble( index, (double) value );
			}
		}
		/// <summary>Gets an object that can be used to synchronize access to the DoubleList.</summary>
		/// <returns>An object that can be used to synchronize access to the DoubleList.</returns>
		public virtual object SyncRoot {
			get {
				return this;
			}
		}

		/// <summary>Adds a value to the end of the DoubleList.</summary>
		/// <param name="value">The value to be added to the end of the DoubleList.</param>
		public virtual int IndexOf( double value ) {
			// Appends value at the end, growing the storage first when it is full. Returns the
			// slot the value landed in, because size++ yields the old count.
			if( size == items.Length ) {
				EnsureCapacity( size + 1 );
			}
			version++;
			items[ size ] = value;
			return size++;
		}
		int global::System.Collections.IList.Add( object value ) {
			return IndexOf( (double) value );
		}

		/// <summary>Adds the elements of the specified DoubleList to the end of the DoubleList.</summary>
		/// <param name="list">The DoubleList whose elements should be added to the end of the DoubleList. It cannot be null.</param>
		/// <exception cref="T:System.ArgumentNullException">list is null.</exception>
		public virtual void AppendList( global::Collections.DoubleList list ) {
			if( list == null ) {
				throw new global::System.ArgumentNullException( Text2.Messages2.A() );
			}
			if( list.Count == 0 ) {
				return;
			}
			if( size + list.Count > items.Length ) {
				EnsureCapacity( size + list.Count );
			}
			version++;
			// Appending a list to itself works. GetItems is read after any growth, and the source
			// range [0, Count) does not overlap the target range [size, size + Count). On a
			// wrapper, GetItems returns the wrapped list's storage.
			global::System.Array.Copy( (global::System.Array) list.GetItems(), 0, (global::System.Array) items, size, list.Count );
			size += list.Count;
		}

		/// <exception cref="T:System.ArgumentNullException">array is null.</exception>
		public virtual void AppendArray( double[] array ) {
			if( array == null ) {
				throw new global::System.ArgumentNullException( Text2.Messages2.B() );
			}
			if( array.Length == 0 ) {
				return;
			}
			if( size + array.Length > items.Length ) {
				EnsureCapacity( size + array.Length );
			}
			version++;
			global::System.Array.Copy( (global::System.Array) array, 0, (global::System.Array) items, size, array.Length );
			size += array.Length;
		}

		/// <summary>Searches the entire sorted DoubleList for an element using the default comparer and returns the zero-based index of the element.</summary>
		/// <param name="value">The value to locate.</param>
		/// <returns>The zero-based index of value in the sorted DoubleList, if value is found; otherwise, a negative number which is the bitwise complement of the index of the next element that is larger than value or, if there is no larger element, the bitwise complement of DoubleList.Count.</returns>
		public virtual int BinarySearch(double value) {
			// The result is meaningful only when [0, size) is sorted in ascending order. Slots
			// past size are excluded from the search.
			return global::System.Array.BinarySearch(items, 0, size, value);
		}

		/// <summary>Removes all elements from the DoubleList.</summary>
		public virtual void Clear() {
			if( size == 0 ) {
				return;
			}
			version++;
			// Zeroes the used slots. Capacity is kept.
			global::System.Array.Clear( (global::System.Array) items, 0, size );
			size = 0;
		}

		/// <summary>Creates a shallow copy of the DoubleList.</summary>
		/// <returns>A shallow copy of the DoubleList.</returns>
		public virtual object Clone() {
			// With size 0 the copy gets a zero-length array. Its first growth then goes straight
			// to DefaultCapacity.
			var copy = new DoubleList( size );
			global::System.Array.Copy( (global::System.Array) items, 0, (global::System.Array) copy.items, 0, size );
			copy.size = size;
			// Copying the version does not tie the copy to enumerators of this list, because each
			// enumerator holds its own list reference.
			copy.version = version;
			return copy;
		}
		/// <summary>Determines whether an element is in the DoubleList.</summary>
		/// <param name="value">The value to locate in the DoubleList.</param>
		/// <returns>true if value is found in the DoubleList; otherwise, false.</returns>
		public bool Contains(double value) {
			// Uses the same forward search as the removal and lookup members, so it matches their
			// equality rules.
			return LastIndexOf( value ) >= 0;
		}
		bool global::System.Collections.IList.Contains(object value) {
			return Contains( (double) value );
		}
		public virtual global::Collections.DoubleList Duplicate() {
			var copy = new DoubleList( size );
			global::System.Array.Copy( (global::System.Array) items, 0, (global::System.Array) copy.items, 0, size );
			copy.size = size;
			copy.version = version;
			return copy;
		}

		/// <summary>Copies the entire DoubleList to a compatible one-dimensional array.</summary>
		/// <param name="array">The one-dimensional array that is the destination of the elements copied from DoubleList. The array must have zero-based indexing.</param>
		public virtual void CopyTo(double[] array) {
			CheckTargetArray( (global::System.Array) array, 0 );
			global::System.Array.Copy( (global::System.Array) items, (global::System.Array) array, size );
		}
		/// <summary>Copies the entire DoubleList to a compatible one-dimensional array, starting at the specified index of the target array.</summary>
		/// <param name="array">The one-dimensional array that is the destination of the elements copied from DoubleList. The array must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		/// <exception cref="T:System.ArgumentNullException">array is null.</exception>
		public virtual void CopyTo( double[] array, int arrayIndex ) {
			CheckTargetArray( (global::System.Array) array, arrayIndex );
			global::System.Array.Copy( (global::System.Array) items, 0, (global::System.Array) array, arrayIndex, size );
		}
		void global::System.Collections.ICollection.CopyTo( global::System.Array array, int index ) {
			CheckTargetArray( array, index );
			// The checks run before the cast. An array of another element type that passes them
			// throws InvalidCastException here.
			CopyTo( (double[]) array, index );
		}

		/// <summary>Returns an enumerator for the entire DoubleList.</summary>
		/// <returns>An enumerator for the entire DoubleList.</returns>
		public virtual global::App.Core.IDoubleEnumerator GetEnumerator() {
			return new global::Collections.DoubleList.DoubleListEnumerator( this );
		}
 		global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator() {
 			return (global::System.Collections.IEnumerator)GetEnumerator();
 		}

		public virtual int LastIndexOf( double value ) {
			// Array.IndexOf scans forward over [0, size) and returns the first match, or -1.
			return global::System.Array.IndexOf( items, value, 0, size );
		}
		int global::System.Collections.IList.IndexOf(object value) {
			return LastIndexOf( (double) value );
 		}

		/// <summary>Inserts an element into the DoubleList at the specified index.</summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The value to insert.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.-or- index is greater than DoubleList.Count.</exception>
		public virtual void Insert( int index, double value ) {
			if( index < 0 ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.aaH(), (object) index, Text2.Messages2.aaG() );
			}
			if( index > size ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.aaH(), (object) index, Text2.Messages2.aah() );
			}
			if( size == items.Length ) {
				EnsureCapacity( size + 1 );
			}
			version++;
			// Array.Copy handles the overlapping shift. index == size skips the shift and appends.
			// Example: inserting at 1 into [a, b, c] moves b and c one slot right, giving [a, x,
			// b, c].
			if( index < size ) {
				global::System.Array.Copy( (global::System.Array) items, index, (global::System.Array) items, index + 1, size - index );
			}
			items[index] = value;
			size++;
		}

		void global::System.Collections.IList.Insert(int index, object value) {
			Insert( index, (double) value );
		}

		/// <param name="list">The DoubleList to wrap.</param>
		/// <exception cref="T:System.ArgumentNullException">list is null.</exception>
		public static global::Collections.DoubleList Synchronized(global::Collections.DoubleList list) {
			if( list == null ) {
				throw new global::System.ArgumentNullException( Text2.Messages2.A() );
			}
			return new SynchronizedDoubleList( list );
		}

		/// <summary>Removes the first occurrence of a specific value from the DoubleList.</summary>
		/// <param name="value">The value to remove from the DoubleList.</param>
		public virtual void Remove(double value) {
			// Removes only the earliest equal element. Later copies stay.
			int index = LastIndexOf( value );
			if( index >= 0 ) {
				RemoveAt( index );
			}
		}
		void global::System.Collections.IList.Remove(object value) {
			Remove( (double) value );
		}

		/// <summary>Removes the element at the specified index of the DoubleList.</summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.-or- index is equal to or greater than DoubleList.Count.</exception>
		public virtual void RemoveAt( int index ) {
			CheckIndex( index );
			version++;
			// size is decremented inside the condition, so later lines use the new count. Example:
			// size 5, remove index 1. size becomes 4, three elements move from slots 2..4 to 1..3,
			// and slot 4 is zeroed.
			if( index < ( size = size - 1 ) ) {
				global::System.Array.Copy( (global::System.Array) items, index + 1, (global::System.Array) items, index, size - index );
			}
			// Zeroes the vacated tail slot so every slot from size onward stays at zero.
			items[ size ] = default(double);
		}

		/// <summary>Removes a range of elements from the DoubleList.</summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param>
		/// <exception cref="T:System.ArgumentException">The sum of index and count does not denote a valid range of elements in the DoubleList.</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.-or-count is less than zero.</exception>
		public virtual void RemoveRange( int index, int count ) {
			if( index < 0 ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.aaH(), (object) index, Text2.Messages2.aaG() );
			}
			if( count < 0 ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.bM(), (object) count, Text2.Messages2.aaG() );
			}
			if( index + count > size ) {
				throw new global::System.ArgumentException( Text2.Messages2.aaI() );
			}
			if( count == 0 ) {
				return;
			}
			version++;
			// Example: size 5, index 1, count 2. size becomes 3, one element moves from slot 3 to
			// slot 1, and slots 3..4 are zeroed.
			size -= count;
			if( index < size ) {
				global::System.Array.Copy( (global::System.Array) items, index + count, (global::System.Array) items, index, size - index );
			}
			global::System.Array.Clear( (global::System.Array) items, size, count );
		}

		/// <summary>Reverses the order of the elements in the DoubleList.</summary>
		public virtual void Reverse() {
			if( size <= 1 ) {
				return;
			}
			version++;
			// Only [0, size) is reversed, so the zeroed tail is never pulled to the front.
			global::System.Array.Reverse( (global::System.Array) items, 0, size );
		}

		/// <summary>Reverses the order of the elements in the specified range.</summary>
		/// <param name="index">The zero-based starting index of the range to reverse.</param>
		/// <param name="count">The number of elements in the range to reverse.</param>
		/// <exception cref="T:System.ArgumentException">The sum of index and count does not denote a valid range of elements in the DoubleList.</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.-or-count is less than zero.</exception>
		public virtual void ReverseRange( int index, int count ) {
			if( index < 0 ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.aaH(), (object) index, Text2.Messages2.aaG() );
			}
			if( count < 0 ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.bM(), (object) count, Text2.Messages2.aaG() );
			}
			if( index + count > size ) {
				throw new global::System.ArgumentException( Text2.Messages2.aaI() );
			}
			// Ranges of zero or one element are left alone and do not bump the version.
			if( count <= 1 || size <= 1 ) {
				return;
			}
			version++;
			global::System.Array.Reverse( (global::System.Array) items, index, count );
		}

		/// <summary>Sorts the elements in the entire DoubleList using the default comparer.</summary>
		public virtual void Sort() {
			if( size <= 1 ) {
				return;
			}
			version++;
			// Sorts only [0, size), keeping the zeroed tail out of the result.
			global::System.Array.Sort( items, 0, size );
		}
		/// <summary>Sorts the elements in the entire DoubleList using the specified comparer.</summary>
		/// <param name="comparer">The comparer to use when comparing elements.</param>
		public virtual void SortWith( global::System.Collections.IComparer comparer ) {
			if( size <= 1 ) {
				return;
			}
			version++;
			global::System.Array.Sort( (global::System.Array) items, 0, size, comparer );
		}

		/// <summary>Sorts the elements in a range of elements in DoubleList using the specified comparer.</summary>
		/// <param name="index">The zero-based starting index of the range to sort.</param>
		/// <param name="count">The length of the range to sort.</param>
		/// <param name="comparer">The comparer to use when comparing elements, or null to use the default comparer.</param>
		/// <exception cref="T:System.ArgumentException">The sum of index and count does not denote a valid range of elements in the DoubleList.</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.-or-count is less than zero.</exception>
		public virtual void SortRange( int index, int count, global::System.Collections.IComparer comparer ) {
			if( index < 0 ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.aaH(), (object) index, Text2.Messages2.aaG() );
			}
			if( count < 0 ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.bM(), (object) count, Text2.Messages2.aaG() );
			}
			if( index + count > size ) {
				throw new global::System.ArgumentException( Text2.Messages2.aaI() );
			}
			if( count <= 1 || size <= 1 ) {
				return;
			}
			version++;
			// A null comparer makes Array.Sort use the default ordering.
			global::System.Array.Sort( (global::System.Array) items, index, count, comparer );
		}

		public static global::Collections.DoubleList ReadOnly(global::Collections.DoubleList list) {
			if( list == null ) {
				throw new global::System.ArgumentNullException( Text2.Messages2.A() );
			}
			return new ReadOnlyDoubleList( list );
		}

		/// <summary>Copies the elements of the DoubleList to a new array of type System.Double.</summary>
		/// <returns>double[]</returns>
		public virtual double[] ToArray() {
			var result = new double[ size ];
			global::System.Array.Copy( (global::System.Array) items, (global::System.Array) result, size );
			return result;
		}

		/// <summary>Sets the capacity to the actual number of elements in the DoubleList.</summary>
		public virtual void TrimToSize() {
			// Shrinks the storage to size through SetCapacity, which keeps 16 slots when the list
			// is empty.
			SetCapacity( size );
		}

		/// <param name="list">The base DoubleList to be wrapped.</param>
		/// <returns>A wrapper around the specified DoubleList that rejects duplicate values.</returns>
		/// <exception cref="T:System.ArgumentNullException">list is null.</exception>
		public static global::Collections.DoubleList FixedSize(global::Collections.DoubleList list) {
			if( list == null ) {
				throw new global::System.ArgumentNullException( Text2.Messages2.A() );
			}
			for( int i = list.Count - 1; i > 0; i-- ) {
				// Array.IndexOf returns the first match, so a result below i means an equal value
				// sits earlier in the list. Example: for [1, 2, 1], i = 2 finds 1 at index 0 and
				// throws. Index 0 is skipped because nothing precedes it.
				if( list.LastIndexOf( list.get_Item( i ) ) < i ) {
					throw new global::System.ArgumentException( Text2.Messages2.A(), Text2.Messages2.aai() );
				}
			}
			return new FixedSizeDoubleList( list );
		}

		private void CheckEnumeratorIndex( int index ) {
			if (index < 0 || index >= size) {
				throw new global::System.InvalidOperationException(Text2.Messages2.aaJ());
			}
		}

		private void CheckVersion( int expectedVersion ) {
			if( expectedVersion != version ) {
				throw new global::System.InvalidOperationException( Text2.Messages2.aaj() );
			}
		}

		private void CheckTargetArray(global::System.Array array, int arrayIndex) {
			if( ( object ) array == null ) {
				throw new global::System.ArgumentNullException( Text2.Messages2.B() );
			}
			if( array.Rank > 1 ) {
				throw new global::System.ArgumentException( Text2.Messages2.aaK(), Text2.Messages2.B() );
			}
			if( arrayIndex < 0 ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.b(), (object) arrayIndex, Text2.Messages2.aaG() );
			}
			// An empty target is rejected even when the list is empty, because index 0 is not
			// below length 0.
			if( arrayIndex >= array.Length ) {
				throw new global::System.ArgumentException( Text2.Messages2.aak(), Text2.Messages2.b() );
			}
			// The target must hold size elements from arrayIndex onward. Example: length 10 with
			// arrayIndex 7 accepts at most 3 elements.
			if( size > array.Length - arrayIndex ) {
				throw new global::System.ArgumentException( Text2.Messages2.aaL(), Text2.Messages2.B() );
			}
		}

		private void EnsureCapacity( int minimum ) {
			// Doubles the current length, or starts at DefaultCapacity from an empty array.
			// Example: a full list of 16 grows to 32 when adding one. Appending 40 values to it
			// gives max(32, 56) = 56. If doubling wraps to a negative number, the comparison falls
			// back to minimum.
			int capacity = ( items.Length == 0 ) ? DoubleList.DefaultCapacity : ( items.Length * 2 );
			if( capacity < minimum ) {
				capacity = minimum;
			}
			SetCapacity( capacity );
		}

		private void CheckIndex( int index ) {
			if (index < 0) {
				throw new global::System.ArgumentOutOfRangeException(Text2.Messages2.aaH(), (object)index, Text2.Messages2.aaG());
			}
			if( index >= size ) {
				throw new global::System.ArgumentOutOfRangeException( Text2.Messages2.aaH(), (object) index, Text2.Messages2.aal() );
			}
		}

		// Nested Types
		[global::System.SerializableAttribute]
		private sealed class DoubleListEnumerator : global::App.Core.IDoubleEnumerator, global::System.Collections.IEnumerator {
			// Fields
			private readonly global::Collections.DoubleList list;
			/// <summary>
			/// Snapshot of the list version when the enumerator was made. Any later mutation makes
			/// the next MoveNext, Reset or Current throw.
			/// </summary>
			private readonly int version;
			private int index;

			// Methods
			internal DoubleListEnumerator( global::Collections.DoubleList list ) {
				this.list = list;
				version = list.version;
				index = -1;
			}

			public double Current {
				get {
					// Index is checked before version. Reading Current before the first MoveNext
					// or past the end throws InvalidOperationException.
					list.CheckEnumeratorIndex( index );
					list.CheckVersion( version );
					return list.get_Item( index );
				}
			}
			object global::System.Collections.IEnumerator.Current {
				get {
					return Current;
				}
			}

			public bool MoveNext()
			{
				list.CheckVersion(version);
				// Keeps incrementing on every call, even after the end.
				return (index = index + 1) < list.Count;
			}

			public void Reset()
			{
				list.CheckVersion(version);
				index = -1;
			}
		}
		[global::System.SerializableAttribute]
		[global::System.Reflection.DefaultMemberAttribute("Item")]
		private sealed class ReadOnlyDoubleList : global::Collections.DoubleList {
			// Fields
			private global::Collections.DoubleList inner;

			// Methods
			internal ReadOnlyDoubleList( global::Collections.DoubleList list ) : base(ConstructorTag.Sentinel) {
				// Holds a reference to the list, not a copy, so later changes to that list show
				// through.
				inner = list;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			protected override double[] GetItems() {
				return inner.GetItems();
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override int GetCapacity() {
				return inner.GetCapacity();
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override void SetCapacity(int capacity) {
				throw new global::System.NotSupportedException(Text2.Messages2.aEa());
			}
			public override int Count {
				get {
					return inner.Count;
				}
			}
			public override bool IsFixedSize {
				get {
					return true;
				}
			}
			public override bool IsReadOnly {
				get {
					return true;
				}
			}
			public override bool IsSynchronized {
				get {
					return inner.IsSynchronized;
				}
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override bool IsFrozen() {
				return inner.IsFrozen();
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override double get_Item( int index ) {
				return inner.get_Item( index );
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override void SetDouble( int index, double value ) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override object SyncRoot {
				get {
					return inner.SyncRoot;
				}
			}
			public override int IndexOf( double value ) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void AppendList( global::Collections.DoubleList list ) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void AppendArray(double[] array) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override int BinarySearch( double value ) {
				return inner.BinarySearch( value );
			}
			public override void Clear() {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override object Clone() {
				// The clone stays wrapped, while Duplicate below returns a plain copy that can be
				// changed.
				return new ReadOnlyDoubleList( (global::Collections.DoubleList) inner.Clone() );
			}
			public override global::Collections.DoubleList Duplicate() {
				return inner.Duplicate();
			}
			public override void CopyTo(double[] array) {
				inner.CopyTo( array );
			}
			public override void CopyTo(double[] array, int arrayIndex) {
				inner.CopyTo( array, arrayIndex );
			}
			public override global::App.Core.IDoubleEnumerator GetEnumerator() {
				return inner.GetEnumerator();
			}
			public override int LastIndexOf( double value ) {
				return inner.LastIndexOf( value );
			}
			public override void Insert(int index, double value) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void Remove( double value ) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void RemoveAt( int index ) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void RemoveRange( int index, int count ) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void Reverse() {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void ReverseRange(int index, int count) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void Sort() {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void SortWith( global::System.Collections.IComparer comparer ) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override void SortRange(int index, int count, global::System.Collections.IComparer comparer) {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
			public override double[] ToArray() {
				return inner.ToArray();
			}
			public override void TrimToSize() {
				throw new global::System.NotSupportedException( Text2.Messages2.aEa() );
			}
		}
		[global::System.SerializableAttribute]
		[global::System.Reflection.DefaultMemberAttribute("Item")]
		private sealed class SynchronizedDoubleList : global::Collections.DoubleList {
			// Fields
			private global::Collections.DoubleList inner;
			private object syncRoot;

			// Methods
			internal SynchronizedDoubleList( global::Collections.DoubleList list ) : base(ConstructorTag.Sentinel) {
				// Uses the wrapped list's SyncRoot, so this wrapper shares its lock with anyone
				// else locking that object. A plain DoubleList returns itself.
				syncRoot = list.SyncRoot;
				inner = list;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			protected override double[] GetItems() {
				lock( syncRoot ) {
					return inner.GetItems();
				}
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override int GetCapacity() {
				lock( syncRoot ) {
					return inner.GetCapacity();
				}
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override void SetCapacity(int capacity) {
				lock( syncRoot ) {
					inner.SetCapacity( capacity );
				}
			}
			public override int Count {
				get {
					lock( syncRoot ) {
						return inner.Count;
					}
				}
			}
			/// <summary>
			/// These flags are read without the lock, since they do not change with the contents.
			/// </summary>
			public override bool IsFixedSize {
				get {
					return inner.IsFixedSize;
				}
			}
			public override bool IsReadOnly {
				get {
					return inner.IsReadOnly;
				}
			}
			public override bool IsSynchronized {
				get {
					return true;
				}
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override bool IsFrozen() {
				return inner.IsFrozen();
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override double get_Item( int index ) {
				lock( syncRoot ) {
					return inner.get_Item( index );
				}
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override void SetDouble( int index, double value ) {
				lock( syncRoot ) {
					inner.SetDouble( index, value );
				}
			}
			public override object SyncRoot {
				get {
					return syncRoot;
				}
			}
			public override int IndexOf( double value ) {
				lock( syncRoot ) {
					return inner.IndexOf( value );
				}
			}
			public override void AppendList( global::Collections.DoubleList list ) {
				lock( syncRoot ) {
					inner.AppendList( list );
				}
			}
			public override void AppendArray(double[] array) {
				lock( syncRoot ) {
					inner.AppendArray( array );
				}
			}
			public override int BinarySearch( double value ) {
				lock( syncRoot ) {
					return inner.BinarySearch( value );
				}
			}
			public override void Clear() {
				lock( syncRoot ) {
					inner.Clear();
				}
			}
			public override object Clone() {
				lock( syncRoot ) {
					// The clone gets its own wrapper and, through the clone's SyncRoot, a separate
					// lock.
					return new SynchronizedDoubleList( (global::Collections.DoubleList) inner.Clone() );
				}
			}
			public override global::Collections.DoubleList Duplicate() {
				lock( syncRoot ) {
					return inner.Duplicate();
				}
			}
			public override void CopyTo(double[] array) {
				lock( syncRoot ) {
					inner.CopyTo( array );
				}
			}
			public override void CopyTo(double[] array, int arrayIndex) {
				lock( syncRoot ) {
					inner.CopyTo( array, arrayIndex );
				}
			}
			public override global::App.Core.IDoubleEnumerator GetEnumerator() {
				lock( syncRoot ) {
					// The lock covers only creating the enumerator. Callers must hold SyncRoot for
					// the whole iteration to keep other threads out.
					return inner.GetEnumerator();
				}
			}
			public override int LastIndexOf( double value ) {
				lock( syncRoot ) {
					return inner.LastIndexOf( value );
				}
			}
			public override void Insert(int index, double value) {
				lock( syncRoot ) {
					inner.Insert( index, value );
				}
			}
			public override void Remove( double value ) {
				lock( syncRoot ) {
					inner.Remove( value );
				}
			}
			public override void RemoveAt( int index ) {
				lock( syncRoot ) {
					inner.RemoveAt( index );
				}
			}
			public override void RemoveRange( int index, int count ) {
				lock( syncRoot ) {
					inner.RemoveRange( index, count );
				}
			}
			public override void Reverse() {
				lock( syncRoot ) {
					inner.Reverse();
				}
			}
			public override void ReverseRange(int index, int count) {
				lock( syncRoot ) {
					inner.ReverseRange( index, count );
				}
			}
			public override void Sort() {
				lock( syncRoot ) {
					inner.Sort();
				}
			}
			public override void SortWith( global::System.Collections.IComparer comparer ) {
				lock( syncRoot ) {
					inner.SortWith( comparer );
				}
			}
			public override void SortRange(int index, int count, global::System.Collections.IComparer comparer) {
				lock( syncRoot ) {
					inner.SortRange( index, count, comparer );
				}
			}
			public override double[] ToArray() {
				lock( syncRoot ) {
					return inner.ToArray();
				}
			}
			public override void TrimToSize() {
				lock( syncRoot ) {
					inner.TrimToSize();
				}
			}
		}
		[global::System.SerializableAttribute]
		[global::System.Reflection.DefaultMemberAttribute("Item")]
		private sealed class FixedSizeDoubleList : global::Collections.DoubleList {
			// Fields
			private global::Collections.DoubleList inner;

			// Methods
			internal FixedSizeDoubleList( global::Collections.DoubleList list ) : base(ConstructorTag.Sentinel) {
				inner = list;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			protected override double[] GetItems() {
				return inner.GetItems();
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override int GetCapacity() {
				return inner.GetCapacity();
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override void SetCapacity(int capacity) {
				inner.SetCapacity( capacity );
			}
			public override int Count {
				get {
					return inner.Count;
				}
			}
			public override bool IsFixedSize {
				get {
					return inner.IsFixedSize;
				}
			}
			public override bool IsReadOnly {
				get {
					return inner.IsReadOnly;
				}
			}
			public override bool IsSynchronized {
				get {
					return inner.IsSynchronized;
				}
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override bool IsFrozen() {
				return true;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override double get_Item( int index ) {
				return inner.get_Item( index );
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public override void SetDouble( int index, double value ) {
				// Setting a value at the slot that already holds it is allowed. Example: for [1,
				// 2], setting index 0 to 1 passes, but setting index 1 to 1 throws.
				EnsureUniqueAt( index, value );
				inner.SetDouble( index, value );
			}
			public override object SyncRoot {
				get {
					return inner.SyncRoot;
				}
			}
			public override int IndexOf( double value ) {
				EnsureUnique( value );
				return inner.IndexOf( value );
			}
			public override void AppendList( global::Collections.DoubleList list ) {
				// Every value is checked, against the inner list and the values before it in the
				// batch, before anything is appended. A rejected batch leaves the inner list
				// unchanged.
				global::App.Core.IDoubleEnumerator enumerator = list.GetEnumerator();
				int index = 0;
				try {
					while(enumerator.MoveNext() )
					{
						double value = enumerator.Current;
						EnsureUnique( value );
						if( list.LastIndexOf( value ) < index++ ) {
							throw new global::System.NotSupportedException( Text2.Messages2.aEB() );
						}
					}

				}
				finally {
					global::System.IDisposable disposable = enumerator as global::System.IDisposable;
					if( disposable != null ) {
						disposable.Dispose();
					}
				}
				inner.AppendList( list );
			}
			public override void AppendArray(double[] array) {
				double[] values = array;
				// Same rule as AppendList: all values are checked first, then the whole array is
				// appended in one call.
				for( int i = 0; i < values.Length; i++)
				{
					double value = values[i];
					EnsureUnique( value );
					if( global::System.Array.IndexOf( values, value ) < i ) {
						throw new global::System.NotSupportedException( Text2.Messages2.aEB() );
					}
				}

				inner.AppendArray( array );
			}
			public override int BinarySearch( double value ) {
				return inner.BinarySearch( value );
			}
			public override void Clear() {
				inner.Clear();
			}
			public override object Clone() {
				return new FixedSizeDoubleList( (global::Collections.DoubleList) inner.Clone() );
			}
			public override global::Collections.DoubleList Duplicate() {
				return inner.Duplicate();
			}
			public override void CopyTo(double[] array) {
				inner.CopyTo( array );
			}
			public override void CopyTo(double[] array, int arrayIndex) {
				inner.CopyTo( array, arrayIndex );
			}
			public override global::App.Core.IDoubleEnumerator GetEnumerator() {
				return inner.GetEnumerator();
			}
			public override int LastIndexOf( double value ) {
				return inner.LastIndexOf( value );
			}
			public override void Insert(int index, double value) {
				// Checked before inserting, so a rejected value leaves the list unchanged.
				EnsureUnique( value );
				inner.Insert( index, value );
			}
			public override void Remove( double value ) {
				inner.Remove( value );
			}
			public override void RemoveAt( int index ) {
				inner.RemoveAt( index );
			}
			public override void RemoveRange( int index, int count ) {
				inner.RemoveRange( index, count );
			}
			public override void Reverse() {
				inner.Reverse();
			}
			public override void ReverseRange(int index, int count) {
				inner.ReverseRange( index, count );
			}
			public override void Sort() {
				inner.Sort();
			}
			public override void SortWith( global::System.Collections.IComparer comparer ) {
				inner.SortWith( comparer );
			}
			public override void SortRange(int index, int count, global::System.Collections.IComparer comparer) {
				inner.SortRange( index, count, comparer );
			}
			public override double[] ToArray() {
				return inner.ToArray();
			}
			public override void TrimToSize() {
				inner.TrimToSize();
			}

			private void EnsureUnique( double value ) {
				// Goes through LastIndexOf, which searches the inner list's current contents.
				if( LastIndexOf( value ) >= 0 ) {
					throw new global::System.NotSupportedException( Text2.Messages2.aEB() );
				}
			}

			private void EnsureUniqueAt( int index, double value ) {
				int existing = LastIndexOf( value );
				if( existing >= 0 && existing != index ) {
					throw new global::System.NotSupportedException( Text2.Messages2.aEB() );
				}
			}
		}
		private enum ConstructorTag : int
		{
			Sentinel = 0,
		}
	}
}

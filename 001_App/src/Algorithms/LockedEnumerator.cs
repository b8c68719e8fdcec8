/*
 * Wraps an enumerator so that a Monitor lock on the given object is held from construction until
 * Dispose, which keeps the collection locked for a whole foreach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Algorithms
{
	public sealed class LockedEnumerator<T> : IEnumerator<T>
	{
		private readonly Object _syncRoot;
		private readonly IEnumerator<T> _underlyingEnumerator;

		public LockedEnumerator(IEnumerable<T> underlyingCollection, Object syncRoot)
		{
			_syncRoot = syncRoot;
			Monitor.Enter(_syncRoot);

			_underlyingEnumerator = underlyingCollection.GetEnumerator();
		}

		/// <summary>
		/// Monitor.Exit must run on the thread that entered, so this enumerator has to be disposed
		/// on the thread that created it.
		/// </summary>
		void IDisposable.Dispose()
		{
			Monitor.Exit(_syncRoot);
			_underlyingEnumerator.Dispose();
		}

		public bool MoveNext()
		{
			return _underlyingEnumerator.MoveNext();
		}

		public void Reset()
		{
			_underlyingEnumerator.Reset();
		}

		public T Current { get { return _underlyingEnumerator.Current; } }

		object IEnumerator.Current { get { return Current; } }
	}
}

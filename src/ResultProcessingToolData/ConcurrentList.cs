/*
 * Wraps a List<T> with a lock on that list for every read and change. Enumeration copies the list
 * while holding the lock, so callers iterate without the lock and are not affected by later
 * inserts or removes. Changes are internal to this assembly; other code can only read.
 */
using System.Collections;
using System.Collections.Generic;

namespace ResultProcessingToolData
{
    /// <summary>
    /// A list that can be read from any thread while it changes: enumerating works on a snapshot.
    /// </summary>
    public class ConcurrentList<T> : IEnumerable<T>
    {
        private readonly List<T> mItems = new List<T>();

        public int Count
        {
            get
            {
                lock (mItems)
                {
                    return mItems.Count;
                }
            }
        }

        /// <summary>
        /// Count and the indexer each take the lock separately, so an index checked against Count
        /// can be out of range by the time it is used if another thread removes items in between.
        /// </summary>
        public T this[int index]
        {
            get
            {
                lock (mItems)
                {
                    return mItems[index];
                }
            }
        }

        internal void Insert(int index, T item)
        {
            lock (mItems)
            {
                mItems.Insert(index, item);
            }
        }

        internal bool Remove(T item)
        {
            lock (mItems)
            {
                return mItems.Remove(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (mItems)
            {
                // The copy is made under the lock; the returned enumerator walks the copy, so the
                // lock is released before iteration starts.
                return new List<T>(mItems).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

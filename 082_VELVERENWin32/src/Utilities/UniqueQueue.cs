/*
 * A FIFO queue that keeps at most one copy of each item: a dictionary records which items are
 * currently queued, and Enqueue and Dequeue update both collections under one lock on the
 * dictionary so they stay in step.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace VELVEREN.Win32.Utilities
{
    public class UniqueQueue<T> : IEnumerable<T>
    {
        private readonly ConcurrentDictionary<T, T> dictionary = new ConcurrentDictionary<T, T>();
        private readonly ConcurrentQueue<T> queue = new ConcurrentQueue<T>();

        public int Count
        {
            get
            {
                return this.queue.Count;
            }
        }

        public bool Contains(T item)
        {
            return this.dictionary.ContainsKey(item);
        }

        public void Enqueue(T item)
        {
            lock (this.dictionary)
            {
                // TryAdd fails for an item already queued, so duplicates are dropped; once
                // dequeued, the item can be added again.
                if (this.dictionary.TryAdd(item, item))
                {
                    this.queue.Enqueue(item);
                }
            }
        }

        public T Dequeue()
        {
            T item;
            lock (this.dictionary)
            {
                // On an empty queue this returns default(T), which cannot be told apart from a
                // queued default value.
                if (!this.queue.TryDequeue(out item))
                    return default(T);
                T obj;
                this.dictionary.TryRemove(item, out obj);
            }
            return item;
        }

        public T Peek()
        {
            T obj;
            if (!this.queue.TryPeek(out obj))
                return default(T);
            return obj;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.queue.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.queue.GetEnumerator();
        }
    }
}

/*
 * Bounded thread-safe queue over ConcurrentQueue. Enqueue adds the item and then drops the oldest
 * items until Count is at most Size, so a Size of 3 keeps only the three newest.
 */
using System.Collections.Concurrent;

namespace Valnonex.CUSTUtility.Core
{
    public class FixedQueue<T>
    {
        public int Size { get; }

        public int Count => queue.Count;

        private readonly ConcurrentQueue<T> queue = new ConcurrentQueue<T>();

        public FixedQueue(int size)
        {
            Size = size;
        }

        public void Enqueue(T obj)
        {
            queue.Enqueue(obj);
            while (queue.Count > Size) queue.TryDequeue(out _);
        }

        public bool TryDequeue(out T result)
        {
            return queue.TryDequeue(out result);
        }
    }
}

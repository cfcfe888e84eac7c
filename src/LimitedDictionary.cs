using System.Collections.Generic;

namespace RenroVik
{
    /// <summary>
    /// Limited capacity dictionary
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// 
    public class LimitedDictionary<TKey, TValue>
    {
        /// <summary>
        /// Insertion order of keys is tracked separately so the oldest entry can be evicted once
        /// the count reaches the limit.
        /// </summary>
        private readonly Dictionary<TKey, TValue> dictionary;
        private readonly Queue<TKey> queue;
        private int MaxItemsCount;
        private string lockable;

        public LimitedDictionary(int maxItemsCount)
        {
            dictionary = new Dictionary<TKey, TValue>();
            queue = new Queue<TKey>();
            lockable = "";
            MaxItemsCount = maxItemsCount;
        }

        public void Add(TKey key, TValue value)
        {

            // Thread safety 
            lock (lockable)
            {
                // Eviction is driven by the queue count, so re-adding an existing key enqueues it
                // twice and can evict it early.
                if (queue.Count == MaxItemsCount)
                {
                    TKey oldestKey = queue.Dequeue();
                    dictionary.Remove(oldestKey);
                }
                // Indexer assignment replaces an existing key's value instead of throwing on
                // duplicates.
                dictionary[key] = value;
                queue.Enqueue(key);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }
    }
}

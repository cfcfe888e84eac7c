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
                // Re-adding an existing key only replaces its value: the key keeps its one place in
                // the queue, so it neither evicts an entry nor is evicted early.
                bool isNewKey = !dictionary.ContainsKey(key);
                if (isNewKey && queue.Count == MaxItemsCount)
                {
                    TKey oldestKey = queue.Dequeue();
                    dictionary.Remove(oldestKey);
                }
                // Indexer assignment replaces an existing key's value instead of throwing on
                // duplicates.
                dictionary[key] = value;
                if (isNewKey)
                    queue.Enqueue(key);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (lockable)
            {
                return dictionary.TryGetValue(key, out value);
            }
        }
    }
}

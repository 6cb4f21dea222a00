/*
 * A cache of disposable values that evicts the least recently used entries once the entry count or
 * the summed size goes over its limit. A linked list keeps recency order with the newest entry at
 * the front. CacheMap finds a key's node, and CacheRevMap finds the key of the tail node during
 * eviction. Reads move an entry to the front. Writes replace, remove or add an entry and then
 * trim, and the cache disposes every value it evicts or replaces.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Synotec.Mobile.Utils
{
    public class LRUCache<TKey, TValue>
        where TValue : class, IDisposable
    {
        Dictionary<TKey, LinkedListNode<TValue>> CacheMap;
        Dictionary<LinkedListNode<TValue>, TKey> CacheRevMap;
        LinkedList<TValue> LruList;

        int EntryCount = 0;
        int ReadOnlyEntryLimit;
        int SizeLimit;
        int TotalSize = 0;

        Func<TValue, int> SlotSizer;

        /// <summary>
        /// With this constructor SizeLimit stays 0 and every value sizes to 0, so TotalSize never
        /// goes over and only the entry limit applies.
        /// </summary>
        public LRUCache(int entryLimit)
        {
            CacheMap = new Dictionary<TKey, LinkedListNode<TValue>>();
            CacheRevMap = new Dictionary<LinkedListNode<TValue>, TKey>();
            LruList = new LinkedList<TValue>();

            this.ReadOnlyEntryLimit = entryLimit;
            this.SlotSizer = value => 0;
        }

        public LRUCache(int entryLimit, int sizeLimit, Func<TValue, int> slotSizer)
        {
            CacheMap = new Dictionary<TKey, LinkedListNode<TValue>>();
            CacheRevMap = new Dictionary<LinkedListNode<TValue>, TKey>();
            LruList = new LinkedList<TValue>();

            this.ReadOnlyEntryLimit = entryLimit;
            this.SlotSizer = slotSizer;
            this.SizeLimit = sizeLimit;
        }

        /// <summary>
        /// Removes entries from the tail in batches equal to the excess count, at least one per
        /// pass, until both limits hold. For example, a limit of 3 with 5 entries gives a threshold
        /// of 2 and removes the two oldest entries; a size-only overrun removes one entry per pass.
        /// </summary>
        private void Trim()
        {
            while ((EntryCount > ReadOnlyEntryLimit) || (TotalSize > SizeLimit))
            {
                var threshold = Math.Max(EntryCount - ReadOnlyEntryLimit, 1);

                LinkedListNode<TValue> node = LruList.Last;
                while (node != null && threshold != 0)
                {
                    var value = node.Value;

                    threshold--;

                    if (value == null)
                    {
                        return;
                    }

                    if (false == CacheRevMap.ContainsKey(node))
                    {
                        continue;
                    }

                    TKey key = CacheRevMap[node];

                    this.LruList.RemoveLast();
                    this.CacheRevMap.Remove(node);
                    this.CacheMap.Remove(key);

                    // The counters are updated in finally, so they stay consistent even when
                    // Dispose throws and the exception leaves Trim.
                    try
                    {
                        value.Dispose();
                    }
                    catch (Exception e)
                    {
                        throw;
                    }
                    finally
                    {
                        this.EntryCount--;
                        this.TotalSize -= SlotSizer(value);
                    }
                    node = LruList.Last;
                }
            }
        }

        /// <summary>
        /// Disposes every cached value, logging Dispose failures instead of passing them on, then
        /// clears the list and both maps.
        /// </summary>
        public void Purge()
        {
            foreach (var cacheEntry in this.CacheMap)
            {
                var node = cacheEntry.Value;

                if (node == null)
                {
                    continue;
                }

                try
                {
                    node.Value.Dispose();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception trying to dispose object from LRU" + e.Message);
                }
                finally
                {
                    this.EntryCount--;
                    this.TotalSize -= SlotSizer(node.Value);
                }
            }

            this.LruList.Clear();
            this.CacheRevMap.Clear();
            this.CacheMap.Clear();
        }

        public TValue this[TKey key]
        {
            // A hit moves the node to the front, so reads count as use. A miss returns null and
            // leaves the order unchanged.
            get
            {
                LinkedListNode<TValue> node;

                if (this.CacheMap.TryGetValue(key, out node) == false)
                {
                    return null;
                }

                TValue value = node.Value;

                this.LruList.Remove(node);
                this.LruList.AddFirst(node);

                return value;
            }
            set
            {
                LinkedListNode<TValue> node;
                TValue oldValue = null;

                // For an existing key, the old entry is fully unlinked and its count and size are
                // subtracted before the node is reused for the new value.
                if (CacheMap.TryGetValue(key, out node))
                {
                    oldValue = node.Value;

                    LruList.Remove(node);
                    EntryCount--;
                    TotalSize -= SlotSizer(oldValue);

                    node.Value = value;

                    if (CacheMap.ContainsKey(key))
                    {
                        CacheMap.Remove(key);
                    }

                    if (CacheRevMap.ContainsKey(node))
                    {
                        CacheRevMap.Remove(node);
                    }
                }
                else
                {
                    node = new LinkedListNode<TValue>(value);
                }

                // A null value is never re-added, so assigning cache[key] = null deletes the entry
                // and disposes the old value.
                if (value != null)
                {
                    EntryCount++;
                    TotalSize += SlotSizer(value);

                    LruList.AddFirst(node);

                    CacheMap.Add(key, node);
                    CacheRevMap.Add(node, key);
                }

                // When the same reference is stored again it stays cached, so it is not disposed.
                if (oldValue != null && oldValue != value)
                {
                    oldValue.Dispose();
                }

                // Trim runs after the insert, and the new entry sits at the front, so it is
                // evicted last.
                Trim();
            }
        }

        /// <summary>
        /// Lists values from front to back, most recent first; setting "a" and then "b" prints
        /// ["b", "a"].
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            foreach (var entry in LruList)
            {
                sb.Append("\"" + entry + "\", ");
            }

            if (sb.Length >= 2)
                sb.Length -= 2;

            return "[" + sb.ToString() + "]";
        }
    }
}

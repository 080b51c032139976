using System;
using System.Collections.Generic;

namespace DotNetBrowser
{
    /// <summary>
    /// An LRU cache class with a fixed upper bound that is determined by the
    /// user at construction.
    /// </summary>
    internal class BoundedCache<TKey, TValue>
    {
        /// <summary>
        /// Map from a key to a cache entry.
        /// </summary>
        private Dictionary<TKey, CacheEntry<TKey, TValue>> _keyToCacheEntryMap;
        /// <summary>
        /// LRU queue head.
        /// </summary>
        private CacheEntry<TKey, TValue> _lruHead;
        /// <summary>
        /// LRU queue tail.
        /// </summary>
        private CacheEntry<TKey, TValue> _lruTail;
        /// <summary>
        /// Maximum number of items allowed in the cache.
        /// </summary>
        private int _maxItemCount;

        internal
        BoundedCache (int maxItemCount)
        {
            _keyToCacheEntryMap = new Dictionary<TKey, CacheEntry<TKey, TValue>>(maxItemCount);
            _lruHead = _lruTail = null;
            _maxItemCount = maxItemCount;
        }

        internal int
        MaxItemCount
        {
            get { return _maxItemCount; }
            set {
                _maxItemCount = value;

                // Remove items from a _lruTail of the collection to reduce the
                // current collection size to the new max.
                lock ( this )
                {
                    while ( _lruTail != null && _keyToCacheEntryMap.Count > MaxItemCount )
                    {
                        RemoveEntry ( _lruTail );
                    }
                }
            }
        }

        /// <summary>
        /// Clear the cache.
        /// </summary>
        internal void
        Clear ()
        {
            lock ( this )
            {
                _keyToCacheEntryMap.Clear();
                _lruHead = _lruTail = null;
            }
        }

        /// <summary>
        /// Gets or sets the value in the cache associated with the specified key.
        /// </summary>
        internal TValue
        this [TKey key]
        {
            get
            {
                CacheEntry<TKey, TValue> e = GetEntry(key);
                return (e != null) ? e.Value : default(TValue);
            }
            set
            {
                Set(key, value);
            }
        }

        /// <summary>
        /// Sets the value corresponding to the specified key. If the key already
        /// exists, the value is updated. Otherwise, a new entry corresponding to the
        /// specified key is added to the collection. After the new entry is added, if
        /// there are any entries beyond MaxSize they are removed in LRU order.
        /// </summary>
        internal void
        Set(TKey key, TValue val)
        {
            lock (this)
            {
                // See if there is an existing entry. If not, add a new
                // one and remove any over the MaxSizeLimit entries
                // in LRU sequence.

                CacheEntry<TKey, TValue> existingEntry = GetEntry(key);

                if (existingEntry != null)
                {
                    ReplaceEntry(existingEntry, new CacheEntry<TKey,TValue>(key, val));
                }
                else
                {
                    // New entry; Add this entry to collection.

                    AddEntry(new CacheEntry<TKey, TValue>(key, val));
                }

                // If the MaxItemCount is set then make sure we aren't over the limit.
                // If we are over it, remove entries in LRU order until we get down
                // to size.

                while (_lruTail != null && _keyToCacheEntryMap.Count > MaxItemCount)
                {
                    RemoveEntry(_lruTail);
                }
            }
        }

        /// <summary>
        /// Remove the entry associated with the specified key from the cache.
        /// </summary>
        internal void
        Remove(TKey key)
        {
            lock (this)
            {
                CacheEntry<TKey, TValue> e = GetEntry(key);
                if (e != null)
                {
                    RemoveEntry(e);
                }
            }
        }

        private CacheEntry<TKey, TValue>
        GetEntry (TKey key)
        {
            lock ( this )
            {
                CacheEntry<TKey,TValue> resEntry;

                if ( ! _keyToCacheEntryMap.TryGetValue ( key, out resEntry ) )
                    return null; // No match, return null.

                // To be marked LRU, insert the entry at the head of the LRU.
                if ( resEntry != _lruHead )
                {
                    if ( _lruTail == resEntry )
                    {
                        _lruTail = resEntry.lruPrevious;
                    }

                    if ( resEntry.lruPrevious != null )
                    {
                        resEntry.lruPrevious.lruNext = resEntry.lruNext;
                    }

                    if ( resEntry.lruNext != null )
                    {
                        resEntry.lruNext.lruPrevious = resEntry.lruPrevious;
                    }

                    resEntry.lruNext = _lruHead;
                    resEntry.lruPrevious = null;
                    _lruHead.lruPrevious = resEntry;
                    _lruHead = resEntry;
                }
                return resEntry;
            }
        }

        private void 
        AddEntry ( CacheEntry<TKey, TValue> newCacheEntry )
        {
            lock ( this )
            { 
                // Check for a match.
                CacheEntry<TKey, TValue> existingEntry = GetEntry ( newCacheEntry.CacheKey );

                // If no match, link this in at the LRU head.
                if ( existingEntry == null )
                {
                    _keyToCacheEntryMap.Add ( newCacheEntry.CacheKey, newCacheEntry );

                    if ( _lruHead != null )
                    {
                        _lruHead.lruPrevious = newCacheEntry;
                    }

                    newCacheEntry.lruNext = _lruHead;
                    newCacheEntry.lruPrevious = null;
                    _lruHead = newCacheEntry;

                    if ( _lruTail == null )
                    {
                        _lruTail = newCacheEntry;
                    }
                }
                else
                {
                    ReplaceEntry ( existingEntry, newCacheEntry );
                }
            }
        }

        /// <exception cref="ArgumentNullException">
        /// Either oldCacheEntry or newCacheEntry is null.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Keys of oldCacheEntry and newCacheEntry don't match.
        /// </exception>
        private void
        ReplaceEntry (CacheEntry<TKey, TValue> oldCacheEntry,
                      CacheEntry<TKey, TValue> newCacheEntry)
        {
            lock (this)
            {
                if (oldCacheEntry == newCacheEntry)
                    return;

                if (oldCacheEntry == null)
                {
                    throw new ArgumentNullException("oldCacheEntry");
                }
                else if (newCacheEntry == null)
                {
                    throw new ArgumentNullException("newCacheEntry");
                }

                if (!oldCacheEntry.CacheKey.Equals(newCacheEntry.CacheKey))
                {
                    throw new InvalidOperationException(
                        "Cannot replace a cache entry with an entry that has a different key.");
                }

                // Link in the new entry.

                // This oldCacheEntry linkage update ordering is necessary when a oldCacheEntry and newCacheEntry are adjacent.
                // If we zero out oldCacheEntry's links first then we lose linkage between these two entries
                // and newCacheEntry ends up not being linked into the LRU queue.

                if (_lruHead == oldCacheEntry)
                {
                    _lruHead = newCacheEntry;
                    newCacheEntry.lruPrevious = null;
                }
                else
                {
                    oldCacheEntry.lruPrevious.lruNext = newCacheEntry;
                }

                if (_lruTail == oldCacheEntry)
                {
                    _lruTail = newCacheEntry;
                    newCacheEntry.lruNext = null;
                }
                else
                {
                    oldCacheEntry.lruNext.lruPrevious = newCacheEntry;
                }

                newCacheEntry.lruNext = oldCacheEntry.lruNext;
                newCacheEntry.lruPrevious = oldCacheEntry.lruPrevious;

                _keyToCacheEntryMap[newCacheEntry.CacheKey] = newCacheEntry;

                // Unlink the old entry.

                oldCacheEntry.lruNext = null;
                oldCacheEntry.lruPrevious = null;
            }
        }

       private void
       RemoveEntry ( CacheEntry<TKey, TValue> cacheEntry )
       {
           lock ( this )
           {
               _keyToCacheEntryMap.Remove ( cacheEntry.CacheKey );

                // Unlink the entry

               if (_lruHead == cacheEntry)
               {
                    _lruHead = cacheEntry.lruNext;
               }
               else
               {
                    cacheEntry.lruPrevious.lruNext = cacheEntry.lruNext;
               }

               if (_lruTail == cacheEntry)
               {
                    _lruTail = cacheEntry.lruPrevious;
               }
               else
               {
                    cacheEntry.lruNext.lruPrevious = cacheEntry.lruPrevious;
               }

               cacheEntry.lruNext = null;
               cacheEntry.lruPrevious = null;
            }
        }

        ///
        /// \class CacheEntry
        ///
        /// \brief
        ///    Holds a value and key in a double linked node.
        ///
        /// This wrapper class holds a generic value along with a will-hold-a-public-property-equal-to
        /// generic key to the class we are storing in the actual cache. It also holds next and previous
        /// pointers to the LRU "queue" holding the cache entries.
        /// 
        internal class CacheEntry<K, V>
        {
            internal CacheEntry ( K key, V val )
            {
                CacheKey = key;
                Value = val;
            }

            internal K CacheKey { get; set; }

            internal V Value { get; set; }

            internal CacheEntry<K, V> lruNext;

            internal CacheEntry<K, V> lruPrevious;
        }
    }
}

using System;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// A cached object together with its key, version, cache name and remaining timeout, as
    /// DataCache.GetCacheItem returns it.
    /// </summary>
    public sealed class DataCacheItem
    {
        internal DataCacheItem(string key, object value, int version, string cacheName, TimeSpan timeout)
        {
            Key = key;
            Value = value;
            Version = new DataCacheItemVersion(version);
            CacheName = cacheName;
            Timeout = timeout;
        }

        public string Key { get; private set; }
        public object Value { get; private set; }
        public DataCacheItemVersion Version { get; private set; }
        public string CacheName { get; private set; }
        public TimeSpan Timeout { get; private set; }
    }
}

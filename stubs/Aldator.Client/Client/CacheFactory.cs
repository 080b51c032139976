// Stand-in for the data grid client SDK's cache factory: one connection per connection string and
// one cache per name, built once by the caller's builder function.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Aldator.Client
{
    public static class CacheFactoryOptions
    {
        /// <summary>How long a connect may take (the stand-in connects on loopback and does not wait).</summary>
        public static int ConnectTimeoutMs { get; set; } = 5000;
    }

    public static class CacheFactory<TKey, TValue>
    {
        static readonly ConcurrentDictionary<string, GridConnection> Connections = new ConcurrentDictionary<string, GridConnection>();
        static readonly ConcurrentDictionary<string, Cache<TKey, TValue>> Caches = new ConcurrentDictionary<string, Cache<TKey, TValue>>();

        public static Task<Cache<TKey, TValue>> GetCacheAsync(string connectionString, string cacheName,
            Func<GridConnection, string, Cache<TKey, TValue>> build) => Task.Run(() =>
            {
                GridConnection conn = Connections.GetOrAdd(connectionString, GridConnection.Connect);
                return Caches.GetOrAdd(connectionString + "\n" + cacheName, _ => build(conn, cacheName));
            });
    }
}

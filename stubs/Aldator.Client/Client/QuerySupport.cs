// Stand-in for the data grid client SDK's query support: a query over a namespace's objects and the
// SelectKeys extension that runs it.
using System.Collections.Generic;
using Aldator.Client.Querying.Builders;

namespace Aldator.Client.Querying.Builders
{
    /// <summary>A query over all objects of one namespace.</summary>
    public sealed class ObjectQuery<TKey, TValue>
    {
        internal Cache<TKey, TValue> Cache { get; }
        internal ObjectQuery(Cache<TKey, TValue> cache) { Cache = cache; }
    }
}

namespace Aldator.Client.QuerySupport
{
    public static class QueryExtensions
    {
        /// <summary>Runs the query on the cache and returns the keys of the objects it matches.</summary>
        public static IEnumerable<TKey> SelectKeys<TKey, TValue>(this ObjectQuery<TKey, TValue> query, Cache<TKey, TValue> cache) =>
            cache.QueryKeys();
    }
}

namespace Sydavan.Compat.WSAF
{
    using System.Data.Common;
    using Sydavan.Client;

    /// <summary>Sydavan client cache instance. Internal use only.</summary>
    internal sealed class SimpleCacheClient : DataCache
    {
        /// <summary>Logger name for the Sydavan SimpleCache Client</summary>
        internal const string ComponentName = "Sydavan.Compat.WSAF.SimpleCacheClient";

        /// <summary>Constructs a SimpleCacheClient instance.</summary>
        internal SimpleCacheClient(string name, DataCacheFactory factory) :
            base(name, factory)
        {
        }

        internal override void SetCustomSerialization(Serializer serializer, Deserializer deserializer)
        {
            // DO NOTHING - custom Serializer/Deserializer operations are not supported by SimpleCache.
        }
    }
}

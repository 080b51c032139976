// Stand-in for the data grid client SDK's cache builder: names the namespace and sets the
// serialization, key encoding and default object timeout of the cache it builds.
using System;
using System.IO;
using Aldator.Client.KeyEncoding;
using Microsoft.Extensions.Configuration;

namespace Aldator.Client
{
    public sealed class CacheBuilder<TKey, TValue>
    {
        readonly GridConnection _conn;
        readonly string _name;
        readonly uint _appId;
        Action<TValue, Stream> _serialize;
        Func<Stream, TValue> _deserialize;
        KeyEncoder<TKey> _keyEncoder;
        CreatePolicy _defaultPolicy = new CreatePolicy();

        public CacheBuilder(string name, GridConnection conn)
        {
            _conn = conn ?? throw new ArgumentNullException(nameof(conn));
            _name = name ?? throw new ArgumentNullException(nameof(name));
            _appId = name.ToAppId();
        }

        /// <summary>Builds a cache for a namespace with its client-side settings (the stand-in has none to apply).</summary>
        public CacheBuilder(string name, GridConnection conn, IConfigurationSection config) : this(name, conn) { }

        public CacheBuilder(uint appId, GridConnection conn)
        {
            _conn = conn ?? throw new ArgumentNullException(nameof(conn));
            _appId = appId;
            _name = appId.ToString();
        }

        public CacheBuilder<TKey, TValue> SetSerialization(Action<TValue, Stream> serialize, Func<Stream, TValue> deserialize)
        {
            _serialize = serialize;
            _deserialize = deserialize;
            return this;
        }

        public CacheBuilder<TKey, TValue> SetKeyEncoder(KeyEncoder<TKey> encoder)
        {
            _keyEncoder = encoder;
            return this;
        }

        /// <summary>The stand-in keeps no client-side copies: every read goes to the server.</summary>
        public CacheBuilder<TKey, TValue> SetClientCache(string clientCacheType, int capacity) => this;

        public CacheBuilder<TKey, TValue> SetObjectTimeout(TimeSpan timeout, TimeoutType timeoutType)
        {
            _defaultPolicy = new CreatePolicy { Timeout = timeout, TimeoutType = timeoutType };
            return this;
        }

        public Cache<TKey, TValue> Build()
        {
            _conn.Call("NS", _appId.ToString(), GridWire.Wire.B64(_name));
            return new Cache<TKey, TValue>(_conn, _name, _appId, _serialize, _deserialize,
                _keyEncoder ?? KeyEncoder<TKey>.Default, _defaultPolicy);
        }
    }
}

// Stand-in for the data grid client SDK's typed cache: each call is one request to the StateServer
// stand-in (stubs/StateServer/PROTOCOL.md) on the cache's namespace (app id).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Aldator.Client.KeyEncoding;
using Aldator.Client.Querying.Builders;
using GridWire;

namespace Aldator.Client
{
    public sealed class Cache<TKey, TValue>
    {
        readonly GridConnection _conn;
        readonly Action<TValue, Stream> _serialize;
        readonly Func<Stream, TValue> _deserialize;
        readonly KeyEncoder<TKey> _keys;
        readonly CreatePolicy _defaultPolicy;

        /// <summary>The namespace's app id.</summary>
        public uint Id { get; }
        public string Name { get; }
        internal GridConnection Connection => _conn;

        internal Cache(GridConnection conn, string name, uint appId, Action<TValue, Stream> serialize,
            Func<Stream, TValue> deserialize, KeyEncoder<TKey> keys, CreatePolicy defaultPolicy)
        {
            _conn = conn; Name = name; Id = appId;
            _serialize = serialize; _deserialize = deserialize; _keys = keys; _defaultPolicy = defaultPolicy;
        }

        #region Values and keys

        internal byte[] Serialize(TValue value)
        {
            if (_serialize != null)
            {
                using (var ms = new MemoryStream()) { _serialize(value, ms); return ms.ToArray(); }
            }
            if (value is byte[] bytes) return bytes;
            if (value is string s) return Encoding.UTF8.GetBytes(s);
            return JsonSerializer.SerializeToUtf8Bytes(value);
        }

        internal TValue Deserialize(byte[] bytes)
        {
            if (_deserialize != null)
            {
                using (var ms = new MemoryStream(bytes)) return _deserialize(ms);
            }
            if (typeof(TValue) == typeof(byte[])) return (TValue)(object)bytes;
            if (typeof(TValue) == typeof(string)) return (TValue)(object)Encoding.UTF8.GetString(bytes);
            return JsonSerializer.Deserialize<TValue>(bytes);
        }

        internal string Key(TKey key) => Wire.B64(_keys.Encode(key));
        internal TKey DecodeKey(string token) => _keys.Decode(Wire.Bytes(token));
        internal string KeyString(string token) => Convert.ToString(DecodeKey(token), System.Globalization.CultureInfo.InvariantCulture);
        string App => Id.ToString();

        #endregion

        #region Replies

        CacheResponse<TKey, TValue> Response(TKey key, string[] r)
        {
            var resp = new CacheResponse<TKey, TValue> { Key = key, Result = (ServerResult)Enum.Parse(typeof(ServerResult), r[0]) };
            // <Result> [version [lockToken [value]]]
            if (r.Length > 1) resp.Version = long.Parse(r[1]);
            if (r.Length > 2 && r[2] != "-") resp.LockToken = new LockToken(r[2]);
            if (r.Length > 3) resp.Value = Deserialize(Wire.Bytes(r[3]));
            return resp;
        }

        string[] Policy(CreatePolicy policy) => (policy ?? _defaultPolicy).ToWire();

        #endregion

        #region Reads

        public CacheResponse<TKey, TValue> Read(TKey key) => Read(key, null);
        public CacheResponse<TKey, TValue> Read(TKey key, ReadOptions options) =>
            Response(key, _conn.Call("READ", App, Key(key), "0", (options?.FastReadVersion ?? -1).ToString()));
        public CacheResponse<TKey, TValue> ReadExclusive(TKey key) => Response(key, _conn.Call("READ", App, Key(key), "1", "-1"));
        public async Task<CacheResponse<TKey, TValue>> ReadAsync(TKey key) =>
            Response(key, await _conn.CallAsync("READ", App, Key(key), "0", "-1").ConfigureAwait(false));
        public async Task<CacheResponse<TKey, TValue>> ReadExclusiveAsync(TKey key) =>
            Response(key, await _conn.CallAsync("READ", App, Key(key), "1", "-1").ConfigureAwait(false));

        /// <summary>Reads the object, or adds the factory's value when there is none (Retrieved or Added).</summary>
        public Task<CacheResponse<TKey, TValue>> ReadOrAddAsync(Func<TKey, Task<ValueFactoryResult<TValue>>> valueFactory, TKey key) =>
            ReadOrAddCoreAsync(key, valueFactory, false);

        /// <summary>Reads and locks the object (Retrieved, with a lock token), or adds the factory's value unlocked (Added).</summary>
        public Task<CacheResponse<TKey, TValue>> ReadExclusiveOrAddAsync(Func<TKey, Task<ValueFactoryResult<TValue>>> valueFactory, TKey key) =>
            ReadOrAddCoreAsync(key, valueFactory, true);

        public Task<CacheResponse<TKey, TValue>> ReadExclusiveOrAddAsync(TKey key, Func<TValue> valueCreator) =>
            ReadOrAddCoreAsync(key, k => Task.FromResult(new ValueFactoryResult<TValue>(valueCreator())), true);

        async Task<CacheResponse<TKey, TValue>> ReadOrAddCoreAsync(TKey key, Func<TKey, Task<ValueFactoryResult<TValue>>> factory, bool exclusive)
        {
            string excl = exclusive ? "1" : "0";
            while (true)
            {
                var read = Response(key, await _conn.CallAsync("READ", App, Key(key), excl, "-1").ConfigureAwait(false));
                if (read.Result != ServerResult.NotFound) return read;
                ValueFactoryResult<TValue> created = await factory(key).ConfigureAwait(false);
                var add = new List<string> { "ADD", App, Key(key), Wire.B64(Serialize(created.Value)), "0" };
                add.AddRange(Policy(created.Policy));
                var added = Response(key, await _conn.CallAsync(add.ToArray()).ConfigureAwait(false));
                if (added.Result != ServerResult.AlreadyExistsError)
                {
                    if (added.Result == ServerResult.Added) added.Value = created.Value;
                    return added;
                }
                // Another caller added it first: read it.
            }
        }

        public async Task<MetadataResponse> GetMetadataAsync(TKey key)
        {
            string[] r = await _conn.CallAsync("META", App, Key(key)).ConfigureAwait(false);
            return MetadataResponse.From(r);
        }

        #endregion

        #region Writes

        public Task<CacheResponse<TKey, TValue>> AddAsync(TKey key, TValue value, CreatePolicy policy = null) => WriteAsync("ADD", key, value, policy, "0");

        public CacheResponse<TKey, TValue> AddOrUpdate(TKey key, TValue value, CreatePolicy policy = null) =>
            Response(key, _conn.Call(Put(key, value, policy)));

        public Task<CacheResponse<TKey, TValue>> AddOrUpdateAsync(TKey key, TValue value, CreatePolicy policy = null) => WriteAsync("PUT", key, value, policy, null);

        string[] Put(TKey key, TValue value, CreatePolicy policy)
        {
            var t = new List<string> { "PUT", App, Key(key), Wire.B64(Serialize(value)) };
            t.AddRange(Policy(policy));
            return t.ToArray();
        }

        async Task<CacheResponse<TKey, TValue>> WriteAsync(string cmd, TKey key, TValue value, CreatePolicy policy, string exclusive)
        {
            var t = new List<string> { cmd, App, Key(key), Wire.B64(Serialize(value)) };
            if (exclusive != null) t.Add(exclusive);
            t.AddRange(Policy(policy));
            return Response(key, await _conn.CallAsync(t.ToArray()).ConfigureAwait(false));
        }

        public CacheResponse<TKey, TValue> Update(TKey key, TValue value) =>
            Response(key, _conn.Call("UPDATE", App, Key(key), Wire.B64(Serialize(value)), "-", "0"));
        public async Task<CacheResponse<TKey, TValue>> UpdateAsync(TKey key, TValue value) =>
            Response(key, await _conn.CallAsync("UPDATE", App, Key(key), Wire.B64(Serialize(value)), "-", "0").ConfigureAwait(false));
        public CacheResponse<TKey, TValue> UpdateAndReleaseExclusive(TKey key, TValue value, LockToken lockToken) =>
            Response(key, _conn.Call("UPDATE", App, Key(key), Wire.B64(Serialize(value)), LockToken.Wire(lockToken), "1"));
        public async Task<CacheResponse<TKey, TValue>> UpdateAndReleaseExclusiveAsync(TKey key, TValue value, LockToken lockToken) =>
            Response(key, await _conn.CallAsync("UPDATE", App, Key(key), Wire.B64(Serialize(value)), LockToken.Wire(lockToken), "1").ConfigureAwait(false));

        public CacheResponse<TKey, TValue> ReleaseExclusiveLock(TKey key, LockToken lockToken) =>
            Response(key, _conn.Call("UNLOCK", App, Key(key), LockToken.Wire(lockToken)));
        public async Task<CacheResponse<TKey, TValue>> ReleaseExclusiveLockAsync(TKey key, LockToken lockToken) =>
            Response(key, await _conn.CallAsync("UNLOCK", App, Key(key), LockToken.Wire(lockToken)).ConfigureAwait(false));

        public CacheResponse<TKey, TValue> Remove(TKey key) => Response(key, _conn.Call("REMOVE", App, Key(key), "-"));
        public async Task<CacheResponse<TKey, TValue>> RemoveAsync(TKey key) =>
            Response(key, await _conn.CallAsync("REMOVE", App, Key(key), "-").ConfigureAwait(false));
        public async Task<CacheResponse<TKey, TValue>> RemoveLockedAsync(TKey key, LockToken lockToken) =>
            Response(key, await _conn.CallAsync("REMOVE", App, Key(key), LockToken.Wire(lockToken)).ConfigureAwait(false));

        /// <summary>The stand-in keeps no client-side copies, so there is nothing to drop.</summary>
        public void RemoveFromClientCache(TKey key) { }

        public async Task<CacheResponse<TKey, TValue>> ClearAsync()
        {
            string[] r = await _conn.CallAsync("CLEAR", App).ConfigureAwait(false);
            return new CacheResponse<TKey, TValue> { Result = (ServerResult)Enum.Parse(typeof(ServerResult), r[0]) };
        }

        #endregion

        #region Queries and partitions

        public int QueryObjectCount() => int.Parse(_conn.Call("COUNT", App)[1]);

        public ObjectQuery<TKey, TValue> QueryObjects() => new ObjectQuery<TKey, TValue>(this);

        internal IEnumerable<TKey> QueryKeys() => _conn.Call("KEYS", App).Skip(1).Select(DecodeKey).ToList();

        /// <summary>The keys this host holds (all of them: the stand-in is one host), as strings.</summary>
        public IEnumerable<string> ReadLocalKeys() => _conn.Call("KEYS", App).Skip(1).Select(KeyString).ToList();

        public int GetPartitionFor(TKey key) => _keys.GetPartition(key);

        #endregion

        #region Invokes and events

        public Task<InvokeResponse> SingleObjectInvokeAsync(TKey key, string operationId, byte[] payload) =>
            SingleObjectInvokeAsync(key, operationId, payload, TimeSpan.FromSeconds(30));

        public async Task<InvokeResponse> SingleObjectInvokeAsync(TKey key, string operationId, byte[] payload, TimeSpan timeout) =>
            InvokeResponse.From(await _conn.CallAsync("SMI", App, Key(key), Wire.B64(operationId), Wire.B64(payload),
                ((long)timeout.TotalMilliseconds).ToString()).ConfigureAwait(false));

        public Task<InvokeResponse> PostEventAsync(TKey key, string eventInfo, byte[] payload) =>
            PostEventAsync(key, eventInfo, payload, TimeSpan.FromSeconds(30));

        public async Task<InvokeResponse> PostEventAsync(TKey key, string eventInfo, byte[] payload, TimeSpan timeout) =>
            InvokeResponse.From(await _conn.CallAsync("POST", App, Key(key), Wire.B64(eventInfo), Wire.B64(payload),
                ((long)timeout.TotalMilliseconds).ToString()).ConfigureAwait(false));

        /// <summary>Runs an operation on the object on the server itself: Get reads it, Increment adds one to its 64-bit count.</summary>
        public async Task<InvokeResponse> SingleObjectServerInvokeAsync(TKey key, byte[] payload, ServerInvokeOpCode opCode, string invocationGridName) =>
            InvokeResponse.From(await _conn.CallAsync("SINVOKE", App, Key(key), opCode.ToString(), Wire.B64(payload)).ConfigureAwait(false));

        public void SetExpirationHandler(Func<TKey, ExpirationType, Task<ObjectDisposition>> handler) => ServiceEvents.SetExpirationHandler(this, handler);
        public void SetPostedEventHandler(Func<string, EventPayload, Task> handler) => ServiceEvents.SetPostedEventHandler(this, handler);
        public void SetStoreObjectHandler(Action<string, TValue> handler) => ServiceEvents.SetStoreObjectHandler(this, handler);

        public CreatePolicyBuilder GetPolicyBuilder() => new CreatePolicyBuilder
        {
            Timeout = _defaultPolicy.Timeout, TimeoutType = _defaultPolicy.TimeoutType,
            BackingStoreMode = _defaultPolicy.BackingStoreMode, BackingStoreEventInterval = _defaultPolicy.BackingStoreEventInterval
        };

        #endregion
    }

    /// <summary>What the grid holds about one object.</summary>
    public sealed class MetadataResponse
    {
        public ServerResult Result { get; internal set; }
        public ObjectMetadata Metadata { get; internal set; }

        internal static MetadataResponse From(string[] r)
        {
            var m = new MetadataResponse { Result = (ServerResult)Enum.Parse(typeof(ServerResult), r[0]) };
            if (m.Result == ServerResult.Retrieved) m.Metadata = ObjectMetadata.FromWire(r, 1);
            return m;
        }
    }
}

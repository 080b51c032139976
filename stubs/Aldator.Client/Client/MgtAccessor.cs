// Stand-in for the data grid client SDK's management accessor (object browser): reads an object's
// bytes and metadata by its raw key. Partial, so a browser can add the listing it needs beside it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GridWire;

namespace Aldator.Client
{
    /// <summary>An object's key as the grid stores it: its namespace (app id) and key bytes.</summary>
    public sealed class ObjectKey
    {
        public uint AppId { get; }
        public byte[] KeyBytes { get; }
        public bool IsSessionKey { get; set; }
        public ObjectKey(uint appId, byte[] keyBytes) { AppId = appId; KeyBytes = keyBytes; }
    }

    public sealed class DependencySpec
    {
        public ObjectKey ObjectKey { get; }
        public DependencySpec(ObjectKey objectKey) { ObjectKey = objectKey; }
    }

    public sealed class ObjectMetadata
    {
        /// <summary>The objects this one depends on (the stand-in keeps no dependencies).</summary>
        public IEnumerable<DependencySpec> Parents { get; internal set; } = new List<DependencySpec>();

        internal static ObjectMetadata FromWire(string[] reply, int start) => new ObjectMetadata();
    }

    /// <summary>One row of an object listing.</summary>
    public sealed class ObjectListItem
    {
        public string ID { get; set; }
        public ObjectKey ObjectKey { get; set; }
        public int Size { get; set; }
        public TimeSpan Timeout { get; set; }
        public TimeoutType TimeoutType { get; set; }
        public bool ReplAllowed { get; set; }
        public int PreemptionPriority { get; set; }
        public BackingStoreMode BackingStoreMode { get; set; }
        public TimeSpan BackingStoreInterval { get; set; }
        public GeoServerReadMode GeoServerPullPolicy { get; set; }
        public int GeoServerCoherencyPolicy { get; set; }
        public TimeSpan GeoServerCoherencyInterval { get; set; }
        public bool IsProxy { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }
        public long ReadCount { get; set; }
        public long UpdateCount { get; set; }
    }

    public sealed partial class MgtAccessor
    {
        readonly GridConnection _conn;

        public MgtAccessor(GridConnection conn) { _conn = conn ?? throw new ArgumentNullException(nameof(conn)); }

        public static string KeyBytesToHexString(ObjectKey key) =>
            string.Concat(key.KeyBytes.Select(b => b.ToString("X2")));

        public async Task<byte[]> ReadObjectAsync(ObjectKey key)
        {
            string[] r = await _conn.CallAsync("READ", key.AppId.ToString(), Wire.B64(key.KeyBytes), "0", "-1").ConfigureAwait(false);
            if (r[0] != nameof(ServerResult.Retrieved)) throw new ObjectNotFoundException("The object is no longer in the grid.");
            return Wire.Bytes(r[3]);
        }

        public async Task<ObjectMetadata> ReadObjectMetadataAsync(ObjectKey key)
        {
            var m = MetadataResponse.From(await _conn.CallAsync("META", key.AppId.ToString(), Wire.B64(key.KeyBytes)).ConfigureAwait(false));
            if (m.Result != ServerResult.Retrieved) throw new ObjectNotFoundException("The object is no longer in the grid.");
            return m.Metadata;
        }

        /// <summary>The key as text where its bytes are printable text, else as hex.</summary>
        public string GetFriendlyKey(ObjectKey key)
        {
            string text = Encoding.UTF8.GetString(key.KeyBytes);
            return text.All(c => !char.IsControl(c) && c != '\uFFFD') ? text : KeyBytesToHexString(key);
        }
    }
}

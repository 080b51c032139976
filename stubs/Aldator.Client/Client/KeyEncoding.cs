// Stand-in for the data grid client SDK's key encoding: names → app ids, keys → key bytes and partitions.
using System;
using System.Globalization;
using System.Text;
using GridWire;

namespace Aldator.Client.KeyEncoding
{
    public static class CacheNameExtensions
    {
        /// <summary>The namespace's app id: a 32-bit FNV-1a hash of the name's UTF-8 bytes.</summary>
        public static uint ToAppId(this string cacheName) => Fnv(Encoding.UTF8.GetBytes(cacheName ?? ""));

        internal static uint Fnv(byte[] bytes)
        {
            uint hash = 2166136261;
            foreach (byte b in bytes) { hash ^= b; hash *= 16777619; }
            return hash;
        }
    }

    /// <summary>Turns a cache's keys into the key bytes the grid stores and into a partition number.</summary>
    public abstract class KeyEncoder<TKey>
    {
        internal static readonly KeyEncoder<TKey> Default = new DefaultKeyEncoder<TKey>();

        internal abstract byte[] Encode(TKey key);
        internal abstract TKey Decode(byte[] bytes);
        internal virtual int GetPartition(TKey key) => (int)(CacheNameExtensions.Fnv(Encode(key)) % Wire.PartitionCount);
    }

    /// <summary>Keys are strings as UTF-8, GUIDs as their 16 bytes, anything else as its invariant text.</summary>
    sealed class DefaultKeyEncoder<TKey> : KeyEncoder<TKey>
    {
        internal override byte[] Encode(TKey key)
        {
            if (key is Guid g) return g.ToByteArray();
            return Encoding.UTF8.GetBytes(Convert.ToString(key, CultureInfo.InvariantCulture) ?? "");
        }

        internal override TKey Decode(byte[] bytes)
        {
            if (typeof(TKey) == typeof(Guid)) return (TKey)(object)new Guid(bytes);
            string text = Encoding.UTF8.GetString(bytes);
            if (typeof(TKey) == typeof(string)) return (TKey)(object)text;
            return (TKey)Convert.ChangeType(text, typeof(TKey), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// String keys that name their partition: a key that is a partition number ("0007") lands in that
    /// partition; any other key is placed by its hash.
    /// </summary>
    public sealed class PartitionObjectStringKeyEncoder : KeyEncoder<string>
    {
        internal override byte[] Encode(string key) => Encoding.UTF8.GetBytes(key);
        internal override string Decode(byte[] bytes) => Encoding.UTF8.GetString(bytes);
        internal override int GetPartition(string key) =>
            int.TryParse(key, NumberStyles.None, CultureInfo.InvariantCulture, out int p) && p < Wire.PartitionCount ? p : base.GetPartition(key);
    }
}

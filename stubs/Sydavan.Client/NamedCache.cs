// Stand-in for the grid's older managed client (Sydavan.Client): named caches. A NamedCache is
// the application namespace of its name, with its own serializer, a tag dictionary (kept in the
// namespace "TagDictionary <name>") and LINQ queries over its objects (Sydavan.Client.QuerySupport).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Sydavan.Client.QuerySupport;

namespace Sydavan.Client
{
    public static class CacheFactory
    {
        private static readonly Dictionary<string, NamedCache> s_caches = new Dictionary<string, NamedCache>();

        public static NamedCache GetCache(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            lock (s_caches)
            {
                NamedCache c;
                if (!s_caches.TryGetValue(name, out c)) s_caches[name] = c = new NamedCache(name);
                return c;
            }
        }
    }

    /// <summary>The identity of one object found by NamedCache.Query.</summary>
    public class CachedObjectId
    {
        internal CachedObjectId(StateServerKey key) { Key = key; }
        public StateServerKey Key { get; private set; }
        public string GetStringKey() { return Key.GetKeyString(); }
        public override string ToString() { return Key.ToString(); }
    }

    public class NamedCache
    {
        private readonly ApplicationNamespace _ns;
        private Action<Stream, object> _serialize;
        private Func<Stream, object> _deserialize;
        private ApplicationNamespace _tagNs;

        internal NamedCache(string name)
        {
            Name = name;
            _ns = ApplicationNamespace.GetNamespaceFor(name, false);
        }

        public string Name { get; private set; }
        public uint AppId { get { return _ns.AppId; } }

        public void SetCustomSerialization(Action<Stream, object> serializer, Func<Stream, object> deserializer)
        {
            _serialize = serializer;
            _deserialize = deserializer;
        }

        /// <summary>Identities of the objects matching the filter (all for null).</summary>
        public List<CachedObjectId> Query(IFilter filter)
        {
            return _ns.Query(filter).Select(k => new CachedObjectId(k)).ToList();
        }

        /// <summary>The cache's objects of type T, as a query whose tag conditions run in the store.</summary>
        public IQueryable<T> QueryObjects<T>()
        {
            return new GridQuery<T>(this);
        }

        internal List<T> Load<T>(IFilter filter)
        {
            var list = new List<T>();
            foreach (StateServerKey key in _ns.Query(filter))
            {
                ReadResult rr = new DataAccessor(key, false).Read(ReadOptions.ReadObject | ReadOptions.ObjectMayBeLocked);
                if (rr.Status != StateServerResult.Success) continue;
                object obj = _deserialize != null
                    ? _deserialize(new MemoryStream(rr.Bytes))
                    : new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new MemoryStream(rr.Bytes));
                if (obj is T) list.Add((T)obj);
            }
            return list;
        }

        /// <summary>The number standing for a tag in this cache (-1 if unknown and not to be made).</summary>
        internal int GetTagId(string tag, bool create)
        {
            if (_tagNs == null) _tagNs = ApplicationNamespace.GetNamespaceFor("TagDictionary " + Name, false);
            var da = new DataAccessor(_tagNs.CreateKey(tag), false);
            while (true)
            {
                ReadResult rr;
                object id = da.ReadObject(ReadOptions.ObjectMayBeLocked, out rr);
                if (id != null) return (int)id;
                if (!create) return -1;
                try
                {
                    da.Create(new CreateInfo(), NextTagId(), false);
                }
                catch (StateServerException e)
                {
                    if (e.StatusCode != StateServerResult.ObjectExists) throw;
                }
            }
        }

        private int NextTagId()
        {
            var counter = new DataAccessor(_tagNs.CreateKey("#counter"), false);
            try
            {
                counter.Create(new CreateInfo(), 0, true);
            }
            catch (StateServerException e)
            {
                if (e.StatusCode != StateServerResult.ObjectExists) throw;
                while (counter.AcquireOrUpdateLock(false) != StateServerResult.Success) Thread.Sleep(5);
            }
            ReadResult rr;
            int next = (int)counter.ReadObject(ReadOptions.LockWhenReading, out rr);
            var ms = new MemoryStream();
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, next + 1);
            counter.Update(next + 1, ms.GetBuffer(), 0, (int)ms.Length, true);
            return next;
        }
    }

    /// <summary>An object that carries tags (stored as the TagHolder index value).</summary>
    public interface ITaggable
    {
        SparseBitmap TagHolder { get; set; }
        NamedCache NamedCache { get; }
    }

    /// <summary>A set of small numbers (tag numbers of a NamedCache).</summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class SparseBitmap
    {
        [System.Runtime.Serialization.DataMember]
        private List<int> _bits = new List<int>();

        internal void Set(int bit)
        {
            int i = _bits.BinarySearch(bit);
            if (i < 0) _bits.Insert(~i, bit);
        }

        internal bool Get(int bit) { return _bits.BinarySearch(bit) >= 0; }

        /// <summary>The numbers, comma separated, as the store keeps them.</summary>
        public override string ToString() { return string.Join(",", _bits.Select(b => b.ToString()).ToArray()); }
    }
}

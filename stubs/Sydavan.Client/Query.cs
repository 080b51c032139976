// Stand-in for the grid's older managed client (Sydavan.Client): index values and queries. Index
// values travel with an object to the StateServer stand-in, which selects keys by them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Sydavan.Client
{
    /// <summary>A condition on objects' index values.</summary>
    public interface IFilter { }

    /// <summary>Named index values: stored with an object, or, as a filter, values an object must have.</summary>
    [Serializable]
    public class IndexCollection : IFilter, IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();
        private readonly List<string> _ops = new List<string>();

        /// <summary>A value (a SparseBitmap counts as the set of its numbers).</summary>
        public void Add(string name, object value)
        {
            AddCondition(name, "all", value == null ? "" : value.ToString());
        }

        /// <summary>As a filter: the object has "all" or "any" of the comma-separated values.</summary>
        internal void AddCondition(string name, string op, string values)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            _values.Add(new KeyValuePair<string, string>(name, values));
            _ops.Add(op);
        }

        public int Count { get { return _values.Count; } }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>The store keeps index values as tags "name=value" (base64).</summary>
        private static List<string> Tags(string name, string values)
        {
            var tags = new List<string>();
            foreach (string v in values.Split(','))
                tags.Add(Wire.B64(name + "=" + v));
            return tags;
        }

        /// <summary>The tags of an object, comma separated (- for none).</summary>
        internal static string EncodeTags(IndexCollection ic)
        {
            if (ic == null || ic.Count == 0) return "-";
            var tags = new List<string>();
            foreach (var kv in ic._values) tags.AddRange(Tags(kv.Key, kv.Value));
            return string.Join(",", tags.ToArray());
        }

        /// <summary>One query condition a value: all|tag|tag... or any|tag|tag...</summary>
        internal static string[] EncodeConditions(IFilter filter)
        {
            var ic = filter as IndexCollection;
            var conditions = new List<string>();
            if (ic != null)
                for (int i = 0; i < ic._values.Count; i++)
                    conditions.Add(ic._ops[i] + "|" + string.Join("|", Tags(ic._values[i].Key, ic._values[i].Value).ToArray()));
            return conditions.ToArray();
        }
    }

    /// <summary>Keys found by a query.</summary>
    public class QueryResult : IEnumerable<StateServerKey>
    {
        internal readonly List<StateServerKey> Keys = new List<StateServerKey>();
        public int Count { get { return Keys.Count; } }
        public IEnumerator<StateServerKey> GetEnumerator() { return Keys.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StateServerKeyList : QueryResult
    {
        internal void Add(StateServerKey key) { Keys.Add(key); }
        public StateServerKey this[int index] { get { return Keys[index]; } }
    }

    /// <summary>Marks a property whose value is stored as an index value of the object.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SydavanIndexAttribute : Attribute { }

    /// <summary>Reads the [SydavanIndex] properties of one type.</summary>
    public sealed class IndexedPropertiesManager
    {
        private static readonly Dictionary<Type, IndexedPropertiesManager> s_managers = new Dictionary<Type, IndexedPropertiesManager>();
        private readonly List<PropertyInfo> _props = new List<PropertyInfo>();

        private IndexedPropertiesManager(Type type)
        {
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (p.GetCustomAttributes(typeof(SydavanIndexAttribute), true).Length > 0 && p.CanRead) _props.Add(p);
        }

        public static IndexedPropertiesManager GetManager(Type type)
        {
            lock (s_managers)
            {
                IndexedPropertiesManager m;
                if (!s_managers.TryGetValue(type, out m)) s_managers[type] = m = new IndexedPropertiesManager(type);
                return m;
            }
        }

        /// <summary>Index name: the property's own name (without an interface prefix).</summary>
        internal static string IndexName(PropertyInfo p)
        {
            int dot = p.Name.LastIndexOf('.');
            return dot < 0 ? p.Name : p.Name.Substring(dot + 1);
        }

        public IndexCollection GetIndexedProperties(object obj)
        {
            var ic = new IndexCollection();
            foreach (PropertyInfo p in _props)
            {
                object v = p.GetValue(obj, null);
                if (v != null) ic.Add(IndexName(p), v);
            }
            return ic;
        }
    }
}

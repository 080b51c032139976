// Stand-in for the grid's older managed client (Sydavan.Client): application namespaces. A
// namespace is a named application ID registered in the StateServer stand-in; the global
// namespace spans every application.
using System;
using System.Collections.Concurrent;

namespace Sydavan.Client
{
    public class ApplicationNamespace
    {
        private const uint GlobalAppId = 0xFFFFFFFF;
        private static readonly ConcurrentDictionary<string, uint> s_ids = new ConcurrentDictionary<string, uint>();
        private static readonly ApplicationNamespace s_global = new ApplicationNamespace(GlobalAppId, null);

        private readonly uint _appId;
        private readonly string _name;

        private ApplicationNamespace(uint appId, string name)
        {
            _appId = appId;
            _name = name;
        }

        public uint AppId { get { return _appId; } }
        public string Name { get { return _name ?? StateServerKey.AppIdToName(_appId); } }

        /// <summary>The namespace of StateServerKey.DefaultAppId.</summary>
        public static ApplicationNamespace DefaultNamespace
        {
            get { return new ApplicationNamespace(StateServerKey.DefaultAppId, null); }
        }

        /// <summary>All objects of all applications (clear and query only).</summary>
        public static ApplicationNamespace GlobalNamespace { get { return s_global; } }

        public static ApplicationNamespace GetNamespaceFor(string appName)
        {
            return GetNamespaceFor(appName, true);
        }

        public static ApplicationNamespace GetNamespaceFor(string appName, bool registerForEvents)
        {
            if (appName == null) throw new ArgumentNullException("appName");
            return new ApplicationNamespace(StateServerKey.AppNameToId(appName, registerForEvents), appName);
        }

        public static ApplicationNamespace GetNamespaceFor(uint appId)
        {
            return new ApplicationNamespace(appId, null);
        }

        internal static uint LookupAppId(string appName)
        {
            return s_ids.GetOrAdd(appName, n => uint.Parse(Wire.Call("SYD.APPID", Wire.B64(n))[1]));
        }

        public StateServerKey CreateKey(string key)
        {
            if (key == null) throw new ArgumentNullException("key");
            CheckNotGlobal();
            return StateServerKey.FromString(_appId, key);
        }

        /// <summary>Key of an ASP.NET output-cache entry in this namespace.</summary>
        public StateServerKey CreateOutputCacheKey(string key)
        {
            return CreateKey("OutputCache:" + key);
        }

        /// <summary>Removes every object of this namespace (of all namespaces for the global one).</summary>
        public void Clear()
        {
            Wire.Call("SYD.CLEAR", _appId == GlobalAppId ? "*" : _appId.ToString());
        }

        /// <summary>Keys of the objects whose index values match the filter (all of them for null).</summary>
        public QueryResult Query(IFilter filter)
        {
            return DataAccessor.RunQuery(_appId == GlobalAppId ? "*" : _appId.ToString(), filter);
        }

        private void CheckNotGlobal()
        {
            if (_appId == GlobalAppId) throw new InvalidOperationException("The global namespace holds no keys of its own.");
        }
    }

    /// <summary>Client-wide settings of the global namespace.</summary>
    public static class GlobalNamespace
    {
        private static string s_logString;

        /// <summary>Text this client attaches to the store's log while it runs.</summary>
        public static void SetLogString(string value) { s_logString = value; }
        public static void ClearLogString() { s_logString = null; }
        internal static string LogString { get { return s_logString; } }
    }
}

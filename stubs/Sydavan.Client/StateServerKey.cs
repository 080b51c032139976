// Stand-in for the grid's older managed client (Sydavan.Client): object keys. A key is an
// application ID plus 32 key bytes (16 for session keys); string keys are hashed into the bytes and
// keep their text, which the StateServer stand-in stores beside the object.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Sydavan.Client
{
    /// <summary>Kind of value packed into a typed key (byte 4 of the key).</summary>
    public enum KeyType : byte
    {
        None = 0, Int8, UInt8, Int16, UInt16, Int32, UInt32, Int64, UInt64, Guid, StortString
    }

    /// <summary>Untyped handle on a key, as some DataAccessor constructors take it.</summary>
    public class Key
    {
        internal readonly StateServerKey Value;
        internal Key(StateServerKey value) { Value = value; }
    }

    /// <summary>Identifies one object in the store: application namespace and key bytes.</summary>
    [Serializable]
    public struct StateServerKey : IEquatable<StateServerKey>
    {
        internal const int ObjKeyLength = 40;
        private static uint s_defaultAppId;

        private readonly uint _appId;
        private readonly byte[] _key;
        private string _keyString;
        private readonly bool _isSession;

        public StateServerKey(byte[] key, string keyString) : this(DefaultAppId, key, keyString, false) { }

        public StateServerKey(uint appId, byte[] key, string keyString) : this(appId, key, keyString, false) { }

        public StateServerKey(string keyString, byte[] key, uint appId, bool isSessionKey) : this(appId, key, keyString, isSessionKey) { }

        public StateServerKey(uint appId, byte[] key, string keyString, bool isSessionKey)
        {
            if (key == null) throw new ArgumentNullException("key");
            if (key.Length != 16 && key.Length != 32) throw new ArgumentException("A key has 16 or 32 bytes.", "key");
            _appId = appId;
            _key = (byte[])key.Clone();
            _keyString = keyString;
            _isSession = isSessionKey;
        }

        /// <summary>Builds a key from its 40-byte wire form (see CopyTo); the key text is looked up when asked for.</summary>
        public StateServerKey(byte[] objKey, bool hasAppId)
        {
            if (objKey == null || objKey.Length < ObjKeyLength) throw new ArgumentException("An object key has 40 bytes.", "objKey");
            _appId = hasAppId ? BitConverter.ToUInt32(objKey, 0) : DefaultAppId;
            int len = BitConverter.ToInt32(objKey, 4) == 16 ? 16 : 32;
            _key = new byte[len];
            Array.Copy(objKey, 8, _key, 0, len);
            _keyString = null;
            _isSession = len == 16;
        }

        internal static StateServerKey FromString(uint appId, string keyString)
        {
            using (var sha = SHA256.Create())
                return new StateServerKey(appId, sha.ComputeHash(Encoding.UTF8.GetBytes(keyString)), keyString, false);
        }

        public uint AppId { get { return _appId; } }
        public bool IsSessionKey { get { return _isSession; } }
        public bool IsTypedKey { get { return false; } }
        public bool HasStringKey { get { return GetKeyString() != null; } }
        public bool IsChunkObject { get { return false; } }
        internal bool IsEmpty { get { return _key == null; } }
        internal string Wire64 { get { return Wire.B64(_key); } }

        public byte[] ToByteArray() { return _key == null ? new byte[0] : (byte[])_key.Clone(); }

        /// <summary>The form of the key that reads an object whatever kind of key made it.</summary>
        public StateServerKey ToManagementKey() { return this; }

        /// <summary>The text the key was made from, or null for a key made from bytes alone.</summary>
        public string GetKeyString()
        {
            if (_keyString == null && _key != null)
            {
                string[] r = Wire.Call("SYD.KEYNAME", _appId.ToString(), Wire64);
                if (r.Length > 1 && r[0] == "OK" && r[1] != "-") _keyString = Wire.Text(r[1]);
            }
            return _keyString;
        }

        public string GetUtf8KeyString() { return GetKeyString(); }

        internal string GetKeyStringIfKnown() { return _keyString; }

        /// <summary>Writes the 40-byte wire form: app ID, key length, key bytes.</summary>
        public void CopyTo(byte[] buffer)
        {
            Array.Clear(buffer, 0, ObjKeyLength);
            BitConverter.GetBytes(_appId).CopyTo(buffer, 0);
            BitConverter.GetBytes(_key.Length).CopyTo(buffer, 4);
            Array.Copy(_key, 0, buffer, 8, _key.Length);
        }

        public override string ToString()
        {
            if (_key == null) return string.Empty;
            if (_isSession && _key.Length == 16) return new Guid(_key).ToString();
            return _keyString ?? ToHex(_key);
        }

        public bool Equals(StateServerKey other)
        {
            if (_appId != other._appId || (_key == null) != (other._key == null)) return false;
            return _key == null || Wire64 == other.Wire64;
        }

        public override bool Equals(object obj) { return obj is StateServerKey && Equals((StateServerKey)obj); }
        public override int GetHashCode() { return (int)_appId ^ (_key == null ? 0 : BitConverter.ToInt32(_key, _key.Length - 4)); }

        public static explicit operator Key(StateServerKey key) { return new Key(key); }

        /// <summary>The application used for keys made without an explicit app ID.</summary>
        public static uint DefaultAppId
        {
            get { return s_defaultAppId; }
            set { s_defaultAppId = value; }
        }

        /// <summary>Returns the app ID registered for a name, registering it first if new.</summary>
        public static uint AppNameToId(string appName, bool registerForEvents)
        {
            uint id = ApplicationNamespace.LookupAppId(appName);
            if (registerForEvents) RegisterForEvents(id);
            return id;
        }

        public static string AppIdToName(uint appId)
        {
            string[] r = Wire.Call("SYD.APPNAME", appId.ToString());
            return r.Length > 1 && r[1].Length > 0 ? Wire.Text(r[1]) : null;
        }

        /// <summary>Asks the store to send this client the expiry events of an application.</summary>
        public static void RegisterForEvents(uint appId)
        {
            EventListener.Register(appId);
        }

        internal static string ToHex(byte[] bytes)
        {
            if (bytes == null) return null;
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}

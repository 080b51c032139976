using System;

namespace Sydavan.Client
{
    /// <summary>
    /// EventArgs for CachedDataAccessor.CachedObjectExpired event.
    /// </summary>
    public class CachedObjExpiredEventArgs : EventArgs
    {
        private CachedDataAccessor _cda;
        private uint _appId;
        private StateServerKey _key;
        private CachedObjectDisposition _disp = CachedObjectDisposition.Remove;
        private CachedObjectEventCode _code = CachedObjectEventCode.ObjectTimeout;
        internal CachedObjExpiredEventArgs(CachedDataAccessor cda, uint appId, StateServerKey key, StateServerEventCode code) {
            _cda = cda;
            _appId = appId;
            _key = key;
            switch (code) //convert from StateServerEventCode to CachedObjectEventCode
            {
                case StateServerEventCode.DependencyExpired: _code = CachedObjectEventCode.Dependency; break;
                case StateServerEventCode.LowMemoryObjectRemoved: _code = CachedObjectEventCode.LowMemory; break;
                case StateServerEventCode.ObjectTimeout: _code = CachedObjectEventCode.ObjectTimeout; break;
                default: throw new NotImplementedException("Unexpected event code returned from sydavan_svcdotnet.");
            }
        }
        /// <summary>
        /// CachedDataAccessor instance that removed the object. Use this to get the external (System.Object) key, 
        /// or to read the cached object.
        /// </summary>
        public CachedDataAccessor CachedDataAccessor { get { return _cda; } }
        /// <summary>
        /// Sets and returns the disposition of the removed object. Allows you to alter
        /// the default action of deleting the object on the server.
        /// </summary>
        public CachedObjectDisposition CachedObjectDisposition { get { return _disp; } set { _disp = value; } }
        /// <summary>
        /// Application namespace the object resided in.
        /// </summary>
        public uint AppId { get { return _appId; } }
        /// <summary>
        /// StateServerKey for the removed object.
        /// </summary>
        public StateServerKey Key { get { return _key; } }
        /// <summary>
        /// Returns the reason the object was removed.
        /// </summary>
        public CachedObjectEventCode CachedObjectEventCode { get { return _code; } }
    }
}

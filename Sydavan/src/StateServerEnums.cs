namespace Sydavan
{
    namespace Client
    {
        /// <summary>
        ///   States in which SYDAVAN caching objects will be placed by the Listener.
        /// </summary>
        public enum CachedObjectDisposition
        {
            /// <summary>
            ///   Save all changes.
            /// </summary>
            Save = 0,

            /// <summary>
            ///   Remove the object from the cache.
            /// </summary>
            Remove = 1,

            /// <summary>
            ///   Keep the object in the cache and start its timeout again.
            /// </summary>
            Renew = 2,
        }

        /// <summary>
        ///   Events sent by SYDAVAN caching to Listener objects.
        /// </summary>
        public enum CachedObjectEventCode
        {
            /// <summary>
            ///   An object needs to be removed because the cache is
            ///   running low on memory.
            /// </summary>
            LowMemory = 0,

            /// <summary>
            ///   An object needs to be removed because its maximum
            ///   lifetime has been exceeded.
            /// </summary>
            ObjectTimeout = 1,

            /// <summary>
            ///   An object needs to be removed because another cached
            ///   object, of which it is a dependent, has been altered.
            /// </summary>
            Dependency = 2,
        };

        /// <summary>
        ///  Priorities for caching objects in SYDAVAN.
        /// </summary>
        public enum CachedObjectPriority
        {
            /// <summary>
            ///  The object will be removed from the cache when necessary
            ///  to make room for new objects or meet parent timeout or
            ///  when ExpiredObject events cause cache cleanup.
            /// </summary>
            Normal = 0,

            /// <summary>
            ///  The object will be removed from the cache only if parent
            ///  dependencies time out and ExpiredObject events cause cache
            ///  cleanup (ignoring space limitations).
            /// </summary>
            NotRemovable = 1,
        }
    }
}

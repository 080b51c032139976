/*
 * Hands out one DataCache per cache name: GetCache builds a cache the first time a name is asked
 * for and keeps it in a name-keyed table, so later calls with that name return the same instance.
 * Both constructors run Initialize, which creates that table and must run before any GetCache
 * call. Lookup and creation happen under a per-factory lock. State server errors raised while
 * building a cache are rewrapped as DataCacheException. Each new cache receives the factory's
 * DefaultTTL when it is built.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Collections;
using Sydavan.Client;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// Distributed cache data cache factory object.
    /// Creates all default caches.
    /// </summary>
    public sealed class DataCacheFactory : IDisposable
    {
        #region Variables

        /// <summary>
        /// Maps cache name to the DataCache built for it; Hashtable compares string keys ordinally,
        /// so "Default" and "default" are different caches.
        /// </summary>
        Hashtable _namedCaches;
        string _myComponentName = "Sydavan.Compat.WSAF.DataCacheFactory";
        /// <summary>
        /// Shared by every factory in the process and changed only through Interlocked.Increment,
        /// so constructors running at the same time still get distinct numbers.
        /// </summary>
        static int _instanceCounter = 0;
        int _identifier;
        /// <summary>
        /// Guards _namedCaches so two threads asking for the same new name cannot both create a
        /// cache for it.
        /// </summary>
        object _lckObject = new object();
        /// <summary>
        /// Stays TimeSpan.Zero until DefaultTTL is set.
        /// </summary>
        TimeSpan _defaultTimeout = TimeSpan.Zero;

        #endregion Variables
        
        #region Constructors and Destructors

        /// <summary>
        /// Default constructor for this cache client.
        /// </summary>
        public DataCacheFactory()
        {
            Initialize();
        }

        /// <summary>
        /// Constructor for the DataCacheFactory class that takes a DataCacheFactoryConfiguration object.
        /// </summary>
        /// <param name="configuration">Sets the configuration values for this factory.</param>
        [Obsolete("The DataCacheFactory configuration parameter will be ignored. The DataCacheFactoryConfiguration class is not supported by WSAF Caching Compatibility Library.")]
        public DataCacheFactory(DataCacheFactoryConfiguration configuration)
        {
            // The configuration argument is never read, so this behaves exactly like the default
            // constructor.
            Initialize();
        }

        /// <summary>
        /// Disposes DataCacheFactory
        /// </summary>
        public void Dispose()
        {
            // Close does no work, and its result is discarded here; the caches in _namedCaches are
            // not touched.
            Close();
            GC.SuppressFinalize(this);
        }

        internal bool Close()
        {
            return true;
        }

        #endregion Constructors and Destructors

        #region Methods

        /// <summary>
        /// GetCache
        /// </summary>
        /// <param name="cacheName">Cache name</param>
        /// <returns>DataCache object</returns>
        public DataCache GetCache(string cacheName)
        {
            // Checked before the lock is taken; an empty string passes and is used as a cache name
            // like any other.
            if (cacheName == null)
            {
                throw new ArgumentNullException("cacheName");
            }

            DataCache cache;

            lock (this._lckObject)
            {
                try
                {
                    // The check and the insert sit inside one lock, so each name is created at
                    // most once per factory.
                    if (!this._namedCaches.ContainsKey(cacheName))
                    {
                        Logger.LogVerboseMsg(string.Format("Creating a new DataCache instance: '{0}'", cacheName));
                        // If CreateDataCache throws, nothing is stored, so a later call with the
                        // same name tries again.
                        cache = CreateDataCache(cacheName);
                        this._namedCaches[cacheName] = cache;
                    }
                    else
                    {
                        Logger.LogVerboseMsg(string.Format("The DataCache instance '{0}' already exists, returning it.", cacheName));
                        cache = (DataCache) this._namedCaches[cacheName];
                    }
                }
                catch (Sydavan.Client.StateServerException dce)
                {
                    // A timeout maps to error code 17 with a retry hint, and every other state
                    // server error maps to 17016; both keep the original as the inner exception.
                    // Exceptions of other types pass through unchanged.
                    if (dce.StatusCode == CephErrorCode.CEPH_TIMEOUT)
                    {
                        throw DataCache.NewException(17, "There is a temporary failure. Please retry later.", dce); // rethrow DataCacheException
                    }
                    throw DataCache.NewException(17016, // rethrow DataCacheException
                        "Internal exception occurred. Please see the inner exception for more details.", dce);
                }
            }

            return cache;
        }

        /// <summary>
        /// GetDefaultCache
        /// </summary>
        /// <returns>DataCache object</returns>
        public DataCache GetDefaultCache()
        {
            // Same as GetCache("default"), so it returns the same entry as an explicit request for
            // that name.
            return GetCache("default");
        }
        #endregion Methods

        /// <summary>
        /// Get or Set the default ttl.
        /// </summary>
        public TimeSpan DefaultTTL
        {
            get
            {
                return this._defaultTimeout;
            }
            set
            {
                // Any TimeSpan is accepted without validation, including zero and negative spans.
                this._defaultTimeout = value;
            }
        }

        #region Internal
        /// <summary>
        /// Creates a new DataCache instance for the given cache name.
        /// </summary>
        private DataCache CreateDataCache(String cacheName)
        {
            // The object initializer copies the factory's current DefaultTTL into the new client
            // right after it is constructed.
            return new SimpleCacheClient(cacheName, this) { DefaultTTL = this.DefaultTTL };
        }
        #endregion Internal

        #region Private
        private void Initialize()
        {
            // usefull for detecting mem leaks
            this._identifier = Interlocked.Increment(ref _instanceCounter);
            this._namedCaches = new Hashtable();
            // For example, the first factory in the process gets the suffix ".1", giving
            // "Sydavan.Compat.WSAF.DataCacheFactory.1"; the invariant format keeps the digits the
            // same under any culture.
            _myComponentName = _myComponentName + "." + this._identifier.ToString(NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Always throws; the message names the method that Utils.GetCurrentMethod reports.
        /// </summary>
        internal static void ThrowNotSupportedException()
        {
            throw new System.NotSupportedException(string.Format("The {0} method is not supported.", Utils.GetCurrentMethod()));
        }
        #endregion Private
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Diagnostics;
using Sydavan.Client;
using Sydavan.Client.QuerySupport;

namespace Sydavan.Compat.WSAF
{
    public abstract class DataCache
    {
        internal const string _className = "Sydavan.Compat.WSAF.DataCache";

        internal const bool ALLOW_REPLICATION = true;
        internal const bool ABSOLUTE_TIMEOUT = true;

        private const int INSERT_RETRY_COUNT = 10;

        internal const string REGION_NAMESPACE_PREFIX = "__WSAF_";

        // Class member variables
        internal string _cacheName = string.Empty;
        private readonly string _clientVersion;
        private TimeSpan _defaultTimeout = TimeSpan.Zero;
        internal DataCacheFactory _parentFactory;
        private ApplicationNamespace _ns;
        private bool _allowClientCaching = true;
        private bool _notificationsEnabled = false;
        private int _pollingNotificationInterval = 300;
        bool _postponePolling = false;
        NotificationManager _nm = null;

        internal abstract void SetCustomSerialization(Serializer serializer, Deserializer deserializer);

        // Constructor
        internal DataCache(string name, DataCacheFactory parentFactory)
        {
            Logger.LogVerboseMsg(
                    string.Format("GenericCache: Constructing Cache: {0}", name)
                    );
            _parentFactory = parentFactory;
            _cacheName = name;

            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            _clientVersion = versionInfo.FileVersion;

            _ns = ApplicationNamespace.GetNamespaceFor(name, false);
        }

        // Properties specific to the class as a whole
        internal bool PostponePolling
        {
            get { return _postponePolling; }
            set { _postponePolling = value; }
        }

        internal string ClientVersion
        {
            get { return _clientVersion; }
        }

        #region Public Class methods defined by the WSAF

        #region Cache Object Methods

        /// <summary>
        /// Indexer for DataCache. Does a Put if value is not null, and
        /// Remove if it is null.
        /// </summary>
        /// <param name="key">String containing the key to access the
        /// object.</param>
        public object this[string key]
        {
            get
            {
                return Get(key);
            }
            set
            {
                if (value == null)
                    Remove(key);
                else
                    Put(key, value);
            }
        }

        /// <summary>
        /// Adds a new object to the cache, failing if an object exists at the
        /// specified key.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>        
        public DataCacheItemVersion Add(string key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            return AddImpl(key, value, DefaultTTL, null, null);
        }

        /// <summary>
        /// Adds a new object to the cache, failing if an object exists at the
        /// specified key.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>        
        /// <param name="timeout">Timeout for the cached item</param>
        public DataCacheItemVersion Add(string key, object value,
                                                        TimeSpan timeout)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            return AddImpl(key, value, timeout, null, null);
        }

        /// <summary>
        /// Adds a new object to the cache, failing if an object exists at the
        /// specified key.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>        
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Add(string key, object value, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (region == null)
                throw new ArgumentNullException("region");

            return AddImpl(key, value, DefaultTTL, region, null);
        }

        /// <summary>
        /// Adds a new object to the cache, failing if an object exists at the
        /// specified key.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>        
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Add(string key, object value,
                                                TimeSpan timeout, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (region == null)
                throw new ArgumentNullException("region");

            return AddImpl(key, value, timeout, region, null);
        }

        /// <summary>
        /// Adds a new object to the cache, failing if an object exists at the
        /// specified key.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="tags">List of tags associated with cached item</param>
        public DataCacheItemVersion Add(string key, object value,
                                        IEnumerable<DataCacheTag> tags)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (tags == null)
                throw new ArgumentNullException("tags");

            return AddImpl(key, value, DefaultTTL, null, tags);
        }

        /// <summary>
        /// Adds a new object to the cache, failing if an object exists at the
        /// specified key.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="tags">List of tags associated with cached item</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Add(string key, object value,
                                        IEnumerable<DataCacheTag> tags, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (tags == null)
                throw new ArgumentNullException("tags");

            if (region == null)
                throw new ArgumentNullException("region");

            return AddImpl(key, value, DefaultTTL, region, tags);
        }

        /// <summary>
        /// Adds a new object to the cache, failing if an object exists at the
        /// specified key.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="tags">List of tags associated with cached item</param>
        public DataCacheItemVersion Add(string key, object value,
                                TimeSpan timeout, IEnumerable<DataCacheTag> tags)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (tags == null)
                throw new ArgumentNullException("tags");

            return AddImpl(key, value, timeout, null, tags);
        }

        /// <summary>
        /// Adds a new object to the cache, failing if an object exists at the
        /// specified key.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="tags">List of tags associated with cached item</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Add(string key, object value,
                                TimeSpan timeout, IEnumerable<DataCacheTag> tags, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (tags == null)
                throw new ArgumentNullException("tags");

            if (region == null)
                throw new ArgumentNullException("region");

            return AddImpl(key, value, timeout, region, tags);
        }

        protected DataCacheItemVersion AddImpl(string key, object value, TimeSpan timeout, string region, IEnumerable<DataCacheTag> tags)
        {

            CustomDataAccessor accessor = null;
            try
            {
                accessor = CustomDataAccessor.CreateDataAccessor(_ns, _cacheName, region, key);
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(
                                        17,
                                        "There is a temporary failure. Please retry later",
                                        ex
                                        );
                }
                else
                {
                    throw NewException(
                            17016,
                            "Internal exception occurred",
                            ex
                            );
                }
            }

            PutParams par = new PutParams();
            int retObjVersion = -1;

            // Create the PUT options
            par.PutOptions = PutOptions.ObjReplaceIfNotExist;
            if ((timeout != TimeSpan.Zero) &&
                (timeout.Days > Utils.MAX_SYDAVAN_TIMEOUT_VALUE_IN_DAYS))
            {
                throw new ArgumentException(string.Format(
                    "Timeout parameter's value must " +
                    "be either 0 or more than 0 but " +
                    "less than {0} days.",
                    Utils.MAX_SYDAVAN_TIMEOUT_VALUE_IN_DAYS
                    ));
            }

            // Set group membership as dictated by the API
            par.CreateInfo = new CreateInfo(timeout,
                                                ALLOW_REPLICATION,
                                                ObjectPreemptionPriority.AboveNormal,
                                                null,
                                                ABSOLUTE_TIMEOUT);
            try
            {
                if (tags == null)
                {
                    accessor.Put(par, value);
                }
                else
                {
                    TaggableObjectWrapper wrapper = WrapUserObjectWithTags(ref par, _cacheName, region, key, value, tags);
                    accessor.Put(par, wrapper);
                }

                retObjVersion = par.ObjectVersion;
            }
            catch (Sydavan.Client.TimeoutException ex)
            {
                throw NewException(
                        18,
                        "Communications with the cache cluster has experienced a delay past the timeout value",
                        ex
                        );
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.ObjectExists)
                {
                    // Key exists!
                    throw NewException(
                                8,
                                "Key referred already exists",
                                ex
                                );
                }
                else if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(
                                        17,
                                        "There is a temporary failure. Please retry later",
                                        ex
                                        );
                }
                else
                {
                    throw NewException(
                            17016,
                            "Internal exception occurred",
                            ex
                            );
                }
            }
            catch (Exception ex)
            {
                throw NewException(
                        4,
                        "Unexpected exception occurred",
                        ex
                        );
            }

            return new DataCacheItemVersion(retObjVersion);
        }

        /// <summary>
        /// Returns object with key if exists, executing a stateserver get
        /// that does allow cross-worker caching.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get
        /// </param>
        /// <returns>Requested object if found in cache.</returns>
        public object Get(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            DataCacheItemVersion ver;
            DataCacheLockHandle lh;

            bool lockOnRead = false;

            return GetImpl(key, lockOnRead, null, out ver, out lh);
        }

        /// <summary>
        /// Returns object with key if exists, executing a stateserver get
        /// that does allow cross-worker caching.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get
        /// </param>
        /// <param name="version">Uninitialized input parameter that upon return
        /// will be initialized with the object's version.</param>
        /// <returns>Requested object if found in cache.</returns>
        public object Get(string key, out DataCacheItemVersion version)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            version = null;
            DataCacheLockHandle lh;

            bool lockOnRead = false;
            return GetImpl(key, lockOnRead, null, out version, out lh);
        }

        /// <summary>
        /// Returns object with key in sub-region if exists, executing a
        /// stateserver get that does allow cross-worker caching.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get.
        /// </param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>Requested object if found in cache.</returns>
        public object Get(string key, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (region == null)
                throw new ArgumentNullException("region");

            DataCacheItemVersion ver = null;
            DataCacheLockHandle lh;

            bool lockOnRead = false;
            return GetImpl(key, lockOnRead, region, out ver, out lh);
        }


        /// <summary>
        /// Returns object with key in sub-region if exists, executing a
        /// stateserver get that does allow cross-worker caching.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get.
        /// </param>
        /// <param name="version">Uninitialized input parameter that upon return
        /// will be initialized with the object's version.</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>Requested object if found in cache.</returns>
        public object Get(string key, out DataCacheItemVersion version,
                                                                string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (region == null)
                throw new ArgumentNullException("region");

            version = null;
            DataCacheLockHandle lh;

            bool lockOnRead = false;
            return GetImpl(key, lockOnRead, region, out version, out lh);
        }


        /// <summary>
        /// Returns object with key and takes a lock on the object.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get.
        /// </param>
        /// <param name="lockHandle">LockHandle for use in <see cref="PutAndUnlock(string,object,DataCacheLockHandle)"/>
        /// and <see cref="Unlock(string,DataCacheLockHandle)"/>.</param>
        /// <returns>Requested object if found in cache.</returns>
        public object GetAndLock(string key, out DataCacheLockHandle lockHandle)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            // Lock handle (out parameter) must be initialized to null
            lockHandle = null;
            DataCacheItemVersion ignored;

            bool lockOnRead = true;

            return GetImpl(key, lockOnRead, null, out ignored, out lockHandle);
        }

        /// <summary>
        /// Returns object with key and takes a lock on the object.
        /// NOTE: This method override is NO LONGER SUPPORTED in the .NET 4 version of WSAF client.
        /// Please use the other GetAndLock overloads that do not take a lock timeout.
        /// Results are undefined if this method is called.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get.
        /// </param>
        /// <param name="timeout">Timespan specifying the amount of time to
        /// obtain the lock, before giving up and throwing an exception.</param>
        /// <param name="lockHandle">LockHandle for use in <see cref="PutAndUnlock(string,object,DataCacheLockHandle)"/>
        /// and <see cref="Unlock(string,DataCacheLockHandle)"/>.</param>
        /// <param name="forceLock">Boolean flag specifying that the cache should wait
        /// until it gets a lock, if set to true.</param>
        /// <returns>Requested object if found in cache.</returns>
        [Obsolete("Individual object lock timeouts are not supported. Please use the GetAndLock method signature that does not use the lock timeout.", true)]
        public object GetAndLock(string key, TimeSpan timeout, out DataCacheLockHandle lockHandle,
                                                                  bool forceLock)
        {
            lockHandle = null;
            // Return value is object
            return null;
        }

        /// <summary>
        /// Returns object with key in region and takes a lock on the object.
        /// NOTE: This method override is NO LONGER SUPPORTED in the .NET 4 version of WSAF client.
        /// Please use the other GetAndLock overloads that do not take a lock timeout.
        /// Results are undefined if this method is called.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get.
        /// </param>
        /// <param name="timeout">Timespan specifying the amount of time to
        /// obtain the lock, before giving up and throwing an exception.</param>
        /// <param name="lockHandle">LockHandle for use in <see cref="PutAndUnlock(string,object,DataCacheLockHandle)"/>
        /// and <see cref="Unlock(string,DataCacheLockHandle)"/>.</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <param name="forceLock">Boolean flag specifying that the cache should wait
        /// until it gets a lock, if set to true.</param>
        /// <returns>Requested object if found in cache.</returns>
        [Obsolete("Individual object lock timeouts are not supported. Please use the GetAndLock method signature that does not use the lock timeout.", true)]
        public object GetAndLock(string key, TimeSpan timeout,
                                            out DataCacheLockHandle lockHandle,
                                            string region, bool forceLock)
        {
            lockHandle = null;
            // Return value is object
            return null;
        }

        /// <summary>
        /// Returns object with key and takes a lock on the object.
        /// NOTE: This method override is DEPRECATED in the .NET 4 version of WSAF client.
        /// Please use the other GetAndLock overloads that do not take a lock timeout.
        /// Calling this method will result in the lock timeout being ignored.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get.
        /// </param>
        /// <param name="timeout">Timespan specifying the amount of time to
        /// obtain the lock, before giving up and throwing an exception.</param>
        /// <param name="lockHandle">LockHandle for use in <see cref="PutAndUnlock(string,object,DataCacheLockHandle)"/>
        /// and <see cref="Unlock(string,DataCacheLockHandle)"/>.</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>Requested object if found in cache.</returns>
        [Obsolete("Individual object lock timeouts are not supported. The timeout parameter of this GetAndLock method signature will be ignored.", false)]
        public object GetAndLock(string key, TimeSpan timeout,
                                            out DataCacheLockHandle lockHandle, string region)
        {

            if (key == null)
                throw new ArgumentNullException("key");

            if (region == null)
                throw new ArgumentNullException("region");

            // Lock handle (out parameter) must be initialized to null
            lockHandle = null;
            DataCacheItemVersion ignored;

            bool lockOnRead = true;

            return GetImpl(key, lockOnRead, region, out ignored, out lockHandle);

        }


        /// <summary>
        /// Returns an object with its tags and version, from the default 
        /// region
        /// </summary>
        /// <param name="key">String containing the object's key</param>
        /// <returns>Instance of DataCacheItem, containing object, tags
        /// and version. Returns null if not found</returns>
        public DataCacheItem GetCacheItem(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            DataCacheItemVersion version;
            DataCacheLockHandle lh;
            bool lockOnRead = false;
            TimeSpan timeSpan = TimeSpan.Zero;

            object retObj = GetImpl(key, lockOnRead, null,
                                                out version, out lh);
            ExtendedObjectMetadata mData = GetMetadataImpl(key, null);
            if (mData != null)
            {
                timeSpan = mData.TimeoutTimeSpan;
            }

            // Return it 
            return new DataCacheItem(key,
                                    retObj,
                                    version != null ? version.InternalVersion : 0,
                                    _cacheName,
                                    timeSpan);
        }


        /// <summary>
        /// Gets a cache item and its tags from a region
        /// </summary>
        /// <param name="key">String containing the object's key</param>
        /// <param name="region">String containing the region's name</param>
        /// <returns>The object and its version</returns>
        public DataCacheItem GetCacheItem(string key, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (key == null)
                throw new ArgumentNullException("region");

            DataCacheItemVersion version;
            DataCacheLockHandle lh;
            bool lockOnRead = false;
            TimeSpan timeSpan = TimeSpan.Zero;

            object retObject = GetImpl(key, lockOnRead, region,
                                                            out version, out lh);
            ExtendedObjectMetadata mData = GetMetadataImpl(key, region);
            if (mData != null)
            {
                timeSpan = mData.TimeoutTimeSpan;
            }

            // Return it 
            return new DataCacheItem(key,
                                  retObject,
                                  version != null ? version.InternalVersion : 0,
                                  _cacheName,
                                  timeSpan);
        }

        /// <summary>
        /// Returns object with key if newer than the passed-in version, 
        /// executing a stateserver get that does allow cross-worker caching.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get
        /// </param>
        /// <param name="version">Version with which to check for newer object
        /// </param>
        /// <returns>Requested object if found in cache and newer.</returns>
        public object GetIfNewer(string key,
                                    ref DataCacheItemVersion version)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (DataCacheItemVersion.IsEmpty(version))
                throw new ArgumentException("version");

            DataCacheItemVersion newVer;
            object ret = Get(key, out newVer);
            if (newVer != null && newVer.CompareTo(version) > 0)
            {
                version = newVer;
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Returns object with key if newer than the passed-in version, 
        /// executing a stateserver get that does allow cross-worker caching.
        /// </summary>
        /// <param name="key">String specifying the key of the object to get
        /// </param>
        /// <param name="version">Version with which to check for newer object
        /// </param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>Requested object if found in cache and newer.</returns>
        public object GetIfNewer(string key, ref DataCacheItemVersion version,
                                                            string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (DataCacheItemVersion.IsEmpty(version))
                throw new ArgumentException("version");

            if (region == null)
                throw new ArgumentNullException("region");

            DataCacheItemVersion newVer;
            object ret = Get(key, out newVer, region);
            if (newVer != null && newVer.CompareTo(version) > 0)
            {
                version = newVer;
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Updates the object at the specified key, if it already exists.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        public DataCacheItemVersion Put(string key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutImpl(key, value, null, DefaultTTL, null, null, par);
        }

        /// <summary>
        /// Updates the object at the specified key, if it already exists and the object's 
        /// version is the same as the version passed in
        /// </summary>
        /// <param name="key">String specifying the key whose object needs to be updated</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="oldVersion">Version of the object already cached</param>
        public DataCacheItemVersion Put(string key, object value, DataCacheItemVersion oldVersion)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if ((oldVersion == null) ||
                (DataCacheItemVersion.IsEmpty(oldVersion)))
                throw new ArgumentNullException("oldVersion");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutImpl(key, value, oldVersion, DefaultTTL, null, null, par);
        }


        /// <summary>
        /// Updates the object at the specified key, if it already exists.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        public DataCacheItemVersion Put(string key, object value, TimeSpan timeout)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutImpl(key, value, null, timeout, null, null, par);
        }

        /// <summary>
        /// Updates the object at the specified key, if it already exists and the object's 
        /// version is the same as the version passed in
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="oldVersion">Version of the object already cached</param>
        public DataCacheItemVersion Put(string key, object value, DataCacheItemVersion oldVersion, TimeSpan timeout)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if ((oldVersion == null) ||
                (DataCacheItemVersion.IsEmpty(oldVersion)))
                throw new ArgumentNullException("oldVersion");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutImpl(key, value, oldVersion, timeout, null, null, par);
        }

        /// <summary>
        /// Updates the object at the specified key, if it already exists.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Put(string key, object value, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutImpl(key, value, null, DefaultTTL, null, region, par);
        }

        /// <summary>
        /// Updates the object at the specified key, if it already exists and the object's 
        /// version is the same as the version passed in
        /// </summary>
        /// <param name="key">String specifying the key whose object needs to be updated</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="oldVersion">Version of the object already cached</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Put(string key, object value, DataCacheItemVersion oldVersion, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if ((oldVersion == null) ||
                (DataCacheItemVersion.IsEmpty(oldVersion)))
                throw new ArgumentNullException("oldVersion");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutImpl(key, value, oldVersion, DefaultTTL, null, region, par);
        }

        /// <summary>
        /// Updates the object at the specified key, if it already exists.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Put(string key, object value,
                                                    TimeSpan timeout, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutImpl(key, value, null, timeout, null, region, par);
        }

        /// <summary>
        /// Updates the object at the specified key with the tags provided, if it already exists.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        public DataCacheItemVersion Put(string key, object value,
                                                    IEnumerable<DataCacheTag> tags)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (tags == null)
                throw new ArgumentNullException("tags");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutImpl(key, value, null, DefaultTTL, tags, null, par);
        }

        /// <summary>
        /// Updates the object at the specified key with the tags provided, if it already exists.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Put(string key, object value,
                                                IEnumerable<DataCacheTag> tags,
                                                string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (tags == null)
                throw new ArgumentNullException("tags");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutImpl(key, value, null, DefaultTTL, tags, region, par);
        }

        /// <summary>
        /// Updates the object at the specified key with the tags provided, if it already exists and the object's 
        /// version is the same as the version passed in
        /// </summary>
        /// <param name="key">String specifying the key whose object needs to be updated</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="oldVersion">Version of the object already cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Put(string key, object value, DataCacheItemVersion oldVersion,
                                        TimeSpan timeout, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if ((oldVersion == null) ||
                (DataCacheItemVersion.IsEmpty(oldVersion)))
                throw new ArgumentNullException("oldVersion");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutImpl(key, value, oldVersion, timeout, null, region, par);
        }

        /// <summary>
        /// Updates the object at the specified key with the tags provided, if it already exists and the object's 
        /// version is the same as the version passed in
        /// </summary>
        /// <param name="key">String specifying the key whose object needs to be updated</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="oldVersion">Version of the object already cached</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        public DataCacheItemVersion Put(string key, object value, DataCacheItemVersion oldVersion,
                                            IEnumerable<DataCacheTag> tags)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if ((oldVersion == null) ||
                (DataCacheItemVersion.IsEmpty(oldVersion)))
                throw new ArgumentNullException("oldVersion");

            if (tags == null)
                throw new ArgumentNullException("tags");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutImpl(key, value, oldVersion, DefaultTTL, tags, null, par);
        }

        /// <summary>
        /// Updates the object at the specified key with the tags provided, if it already exists and the object's 
        /// version is the same as the version passed in
        /// </summary>
        /// <param name="key">String specifying the key whose object needs to be updated</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="oldVersion">Version of the object already cached</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Put(string key, object value, DataCacheItemVersion oldVersion,
                                            IEnumerable<DataCacheTag> tags, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if ((oldVersion == null) ||
                (DataCacheItemVersion.IsEmpty(oldVersion)))
                throw new ArgumentNullException("oldVersion");

            if (tags == null)
                throw new ArgumentNullException("tags");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutImpl(key, value, oldVersion, DefaultTTL, tags, region, par);
        }

        /// <summary>
        /// Updates the object at the specified key with the tags provided, if it already exists.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        public DataCacheItemVersion Put(string key, object value,
                                    TimeSpan timeout, IEnumerable<DataCacheTag> tags)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (tags == null)
                throw new ArgumentNullException("tags");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutImpl(key, value, null, timeout, tags, null, par);
        }

        /// <summary>
        /// Updates the object at the specified key with the tags provided, if it already exists.
        /// </summary>
        /// <param name="key">String specifying the key at which to add
        /// the object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Put(string key, object value,
                                TimeSpan timeout, IEnumerable<DataCacheTag> tags, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (tags == null)
                throw new ArgumentNullException("tags");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutImpl(key, value, null, timeout, tags, region, par);
        }

        /// <summary>
        /// Updates the object at the specified key with the tags provided, if it already exists and the object's 
        /// version is the same as the version passed in
        /// </summary>
        /// <param name="key">String specifying the key whose object needs to be updated</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="oldVersion">Version of the object already cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        public DataCacheItemVersion Put(string key, object value, DataCacheItemVersion oldVersion,
                                        TimeSpan timeout, IEnumerable<DataCacheTag> tags)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if ((oldVersion == null) ||
                (DataCacheItemVersion.IsEmpty(oldVersion)))
                throw new ArgumentNullException("oldVersion");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (tags == null)
                throw new ArgumentNullException("tags");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutImpl(key, value, oldVersion, timeout, tags, null, par);
        }

        /// <summary>
        /// Updates the object at the specified key with the tags provided, if it already exists and the object's 
        /// version is the same as the version passed in
        /// </summary>
        /// <param name="key">String specifying the key whose object needs to be updated</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="oldVersion">Version of the object already cached</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        /// <param name="region">String containing region name</param>
        public DataCacheItemVersion Put(string key, object value, DataCacheItemVersion oldVersion,
                                TimeSpan timeout, IEnumerable<DataCacheTag> tags, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if ((oldVersion == null) ||
                (DataCacheItemVersion.IsEmpty(oldVersion)))
                throw new ArgumentNullException("oldVersion");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (tags == null)
                throw new ArgumentNullException("tags");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutImpl(key, value, oldVersion, timeout, tags, region, par);
        }

        protected DataCacheItemVersion PutImpl(string key, object value, DataCacheItemVersion oldVersion, TimeSpan timeout, IEnumerable<DataCacheTag> tags, string region, PutParams par)
        {
            DataCacheItemVersion ver = null;

            if ((timeout != TimeSpan.Zero) &&
                (timeout.Days > Utils.MAX_SYDAVAN_TIMEOUT_VALUE_IN_DAYS))
            {
                throw new ArgumentException(string.Format(
                    "Timeout parameter's value must " +
                    "be either 0 or more than 0 but " +
                    "less than {0} days.",
                    Utils.MAX_SYDAVAN_TIMEOUT_VALUE_IN_DAYS
                    ));
            }

            par.CreateInfo = new CreateInfo(
                                             timeout,
                                             ALLOW_REPLICATION,
                                             ObjectPreemptionPriority.AboveNormal,
                                             null,
                                             ABSOLUTE_TIMEOUT
                                            );
            CustomDataAccessor accessor = null;
            try
            {
                accessor = CustomDataAccessor.CreateDataAccessor(_ns, _cacheName, region, key);

                if (oldVersion == null)
                {
                    if (tags == null)
                    {
                        accessor.Put(par, value);
                    }
                    else
                    {
                        TaggableObjectWrapper wrapper = WrapUserObjectWithTags(ref par, _cacheName, region, key, value, tags);
                        accessor.Put(par, wrapper);
                    }

                    ver = new DataCacheItemVersion(par.ObjectVersion);
                }
                else
                {
                    // Set the correct old version
                    par.ObjectVersion = oldVersion.InternalVersion;
                    // Versions need to match
                    par.PutOptions |= PutOptions.OldObjectVersionRequired;

                    try
                    {
                        if (tags == null)
                        {
                            accessor.Put(par, value);
                        }
                        else
                        {
                            TaggableObjectWrapper wrapper = WrapUserObjectWithTags(ref par, _cacheName, region, key, value, tags);
                            accessor.Put(par, wrapper);
                        }

                        ver = new DataCacheItemVersion(par.ObjectVersion);
                    }
                    // In case the version returned by client is invalid, a Version mismatch
                    // exception is returned. We need to symantically return failure 
                    // in that case
                    catch (Sydavan.Client.OptimisticLockException)
                    {
                        // Do nothing
                    }
                }
            }
            catch (Sydavan.Client.TimeoutException ex)
            {
                throw NewException(
                        18,
                        "Communications with the cache cluster has experienced a delay past the timeout value",
                        ex
                        );
            }
            catch (Sydavan.Client.ObjectNotFoundException ex)
            {
                // Key not found
                throw NewException(
                            6,
                            "Key referred to does not exist",
                            ex
                            );
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(17,
                                       "There is a temporary failure. Please retry later",
                                       ex
                                      );
                }
                else
                {
                    throw NewException(
                            17016,
                            "Internal exception occurred",
                            ex
                            );
                }
            }
            catch (Exception ex)
            {
                throw NewException(
                        4,
                        "Unexpected exception occurred",
                        ex
                        );
            }

            return ver;
        }


        /// <summary>
        /// Updates an existing object at the specified key, and if successful
        /// unlocks the object for access by other clients.
        /// </summary>
        /// <param name="key">String specifying the key of the object to put.
        /// </param>
        /// <param name="value">Object to be put.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <returns></returns>
        public DataCacheItemVersion PutAndUnlock(string key, object value,
                                        DataCacheLockHandle lockHandle)
        {
            return PutAndUnlock(key, value, lockHandle, DefaultTTL);
        }

        /// <summary>
        /// Updates an existing object at the specified key, and if successful
        /// unlocks the object for access by other clients.
        /// </summary>
        /// <param name="key">String specifying the key of the object to put.
        /// </param>
        /// <param name="value">Object to be put.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <returns></returns>
        public DataCacheItemVersion PutAndUnlock(string key, object value,
                            DataCacheLockHandle lockHandle, TimeSpan timeout)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutAndUnlockImpl(key, value, lockHandle, timeout, null,
                                                                    null, par);
        }

        /// <summary>
        /// Updates an existing object at the specified key, and if successful
        /// unlocks the object for access by other clients.
        /// </summary>
        /// <param name="key">String specifying the key of the object to put.
        /// </param>
        /// <param name="value">Object to be put.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns></returns>
        public DataCacheItemVersion PutAndUnlock(string key, object value,
                                    DataCacheLockHandle lockHandle, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutAndUnlockImpl(key, value, lockHandle, DefaultTTL, null,
                                                                    region, par);
        }

        /// <summary>
        /// Updates an existing object at the specified key, and if successful
        /// unlocks the object for access by other clients.
        /// </summary>
        /// <param name="key">String specifying the key of the object to put.
        /// </param>
        /// <param name="value">Object to be put.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns></returns>
        public DataCacheItemVersion PutAndUnlock(string key, object value,
                            DataCacheLockHandle lockHandle, TimeSpan timeout, 
                            string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;
            return PutAndUnlockImpl(key, value, lockHandle, timeout, null,
                                                                    region, par);
        }

        /// <summary>
        /// Updates an existing object at the specified key with the 
        /// tags provided, and if successful
        /// unlocks the object for access by other clients.
        /// </summary>
        /// <param name="key">String specifying the key of the object to put.
        /// </param>
        /// <param name="value">Object to be put.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        /// <returns></returns>
        public DataCacheItemVersion PutAndUnlock(string key, object value,
                                        DataCacheLockHandle lockHandle,
                                        IEnumerable<DataCacheTag> tags)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (tags == null)
                throw new ArgumentNullException("tags");

            // Setup the parameter object
            PutParams par = new PutParams();

            return PutAndUnlockImpl(key, value, lockHandle, DefaultTTL, tags,
                                                                        null, par);
        }

        /// <summary>
        /// Updates an existing object at the specified key with the 
        /// tags provided, and if successful
        /// unlocks the object for access by other clients.
        /// </summary>
        /// <param name="key">String specifying the key of the object to put.
        /// </param>
        /// <param name="value">Object to be put.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns></returns>
        public DataCacheItemVersion PutAndUnlock(string key, object value,
                                DataCacheLockHandle lockHandle,
                                IEnumerable<DataCacheTag> tags, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (tags == null)
                throw new ArgumentNullException("tags");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();
            return PutAndUnlockImpl(key, value, lockHandle, DefaultTTL, tags,
                                                                    region, par);
        }

        /// <summary>
        /// Updates an existing object at the specified key with the 
        /// tags provided, and if successful
        /// unlocks the object for access by other clients.
        /// </summary>
        /// <param name="key">String specifying the key of the object to put.
        /// </param>
        /// <param name="value">Object to be put.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        /// <returns></returns>
        public DataCacheItemVersion PutAndUnlock(string key, object value,
                                            DataCacheLockHandle lockHandle,
                                            TimeSpan timeout,
                                            IEnumerable<DataCacheTag> tags)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (tags == null)
                throw new ArgumentNullException("tags");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutAndUnlockImpl(key, value, lockHandle, timeout, tags, null,
                                                                        par);
        }

        /// <summary>
        /// Updates an existing object at the specified key with the 
        /// tags provided, and if successful
        /// unlocks the object for access by other clients.
        /// </summary>
        /// <param name="key">String specifying the key of the object to put.
        /// </param>
        /// <param name="value">Object to be put.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="tags">List of tags associated with this cached item</param>
        /// <param name="timeout">Timeout for the cached item</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns></returns>
        public DataCacheItemVersion PutAndUnlock(string key, object value,
                                DataCacheLockHandle lockHandle,
                                TimeSpan timeout,
                                IEnumerable<DataCacheTag> tags, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (tags == null)
                throw new ArgumentNullException("tags");

            if (region == null)
                throw new ArgumentNullException("region");

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            return PutAndUnlockImpl(key, value, lockHandle, timeout, tags, region, par);
        }

        protected DataCacheItemVersion PutAndUnlockImpl(string key, object value, DataCacheLockHandle lockHandle, TimeSpan timeout, IEnumerable<DataCacheTag> tags, string region, PutParams par)
        {
            DataCacheItemVersion ver = null;

            if ((lockHandle == null) ||
                (lockHandle.LockHandle == null))
            {
                throw NewException(
                            13,
                            "Invalid cache lock handle"
                        );
            }

            // Create the PUT options
            par.PutOptions |= PutOptions.ReleaseObjectLock;

            if ((timeout != TimeSpan.Zero) &&
                (timeout.Days > Utils.MAX_SYDAVAN_TIMEOUT_VALUE_IN_DAYS))
            {
                throw new ArgumentException(string.Format(
                    "Timeout parameter's value must " +
                    "be either 0 or more than 0 but " +
                    "less than {0} days.",
                    Utils.MAX_SYDAVAN_TIMEOUT_VALUE_IN_DAYS
                    ));
            }

            par.CreateInfo = new CreateInfo(
                                         timeout,
                                         ALLOW_REPLICATION,
                                         ObjectPreemptionPriority.AboveNormal,
                                         null,
                                         ABSOLUTE_TIMEOUT
                                        );

            try
            {
                CustomDataAccessor accessor = lockHandle.LockHandle;

                if (tags == null)
                {
                    accessor.Put(par, value);
                }
                else
                {
                    TaggableObjectWrapper wrapper = WrapUserObjectWithTags(ref par, _cacheName, region, key, value, tags);
                    accessor.Put(par, wrapper);
                }

                ver = new DataCacheItemVersion(par.ObjectVersion);
            }
            catch (Sydavan.Client.TimeoutException ex)
            {
                throw NewException(18,
                                "Communications with the cache cluster has experienced a delay past the timeout value",
                                ex
                             );
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(17,
                                       "There is a temporary failure. Please retry later",
                                       ex
                                      );
                }
                else if (ex.StatusCode == StateServerResult.ObjectNotFound)
                {
                    // Unknown key
                    throw NewException(
                            6,
                            "Key referred to does not exist",
                            ex
                            );
                }
                else
                {
                    // Invalid lock handle
                    throw NewException(
                            13,
                            "Invalid cache lock handle",
                            ex
                            );
                }
            }
            catch (Exception ex)
            {
                throw NewException(
                        4,
                        "Unexpected exception occurred",
                        ex
                        );
            }

            return ver;
        }


        #region Delete Methods

        /// <summary>
        /// Removes the object from the cache, returning true if object
        /// successfully removed.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove</param>
        /// <returns>True if remove successful</returns>
        public bool Remove(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            return RemoveImpl(key, null, null, null);
        }

        /// <summary>
        /// Removes the object, if it exists in a version that matches the
        /// passed in version, from the cache, returning true if object
        /// successfully removed.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove</param>
        /// <param name="version">Version with which to check for newer object
        /// </param>
        /// <returns>True if remove successful</returns>
        public bool Remove(string key, DataCacheItemVersion version)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (version == null)
                throw new ArgumentNullException("version");

            return RemoveImpl(key, version, null, null);
        }

        /// <summary>
        /// Removes the object and unlocks it, returning true if object
        /// successfully removed.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <returns>True if remove successful</returns>
        public bool Remove(string key, DataCacheLockHandle lockHandle)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (lockHandle == null)
                throw new ArgumentNullException("lockHandle");

            return RemoveImpl(key, null, lockHandle, null);
        }

        /// <summary>
        /// Removes the object from the subregion in cache, returning true
        /// if object successfully removed.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>True if remove successful</returns>
        public bool Remove(string key, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (region == null)
                throw new ArgumentNullException("region");

            return RemoveImpl(key, null, null, region);
        }

        /// <summary>
        /// Removes the object, if it exists in a version that matches the
        /// passed in version, from the cache, returning true if object
        /// successfully removed.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove</param>
        /// <param name="version">Version with which to check for newer object
        /// </param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>True if remove successful</returns>
        public bool Remove(string key, DataCacheItemVersion version,
                                                                string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (version == null)
                throw new ArgumentNullException("version");

            if (region == null)
                throw new ArgumentNullException("region");

            return RemoveImpl(key, version, null, region);
        }

        /// <summary>
        /// Removes the object from the sub-region and unlocks it, returning true if object
        /// successfully removed.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>True if remove successful</returns>
        public bool Remove(string key, DataCacheLockHandle lockHandle, 
                                                                string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (lockHandle == null)
                throw new ArgumentNullException("lockHandle");

            if (region == null)
                throw new ArgumentNullException("region");

            return RemoveImpl(key, null, lockHandle, region);
        }

        protected bool RemoveImpl(string key, DataCacheItemVersion version, DataCacheLockHandle lockHandle, string region)
        {
            bool ret = false;
            CustomDataAccessor accessor = null;

            try
            {
                if (lockHandle != null)
                {
                    accessor = lockHandle.LockHandle;
                }
                else
                {
                    accessor = CustomDataAccessor.CreateDataAccessor(_ns, _cacheName, region, key);
                }

                DeleteResult deleteResult;

                if (version != null)
                {
                    // Version option
                    deleteResult = accessor.Delete(DeleteOptions.DeleteObject |
                                                          DeleteOptions.ReadCompareVersionRequired,
                                                          version.InternalVersion);
                }
                else
                {
                    deleteResult = accessor.Delete(DeleteOptions.DeleteObject);
                }

                if (deleteResult == Sydavan.Client.DeleteResult.Success ||
                    deleteResult == Sydavan.Client.DeleteResult.ObjectDeleted)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            catch (Sydavan.Client.OptimisticLockException)
            {
                ret = false;
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(17,
                                       "There is a temporary failure. Please retry later",
                                       ex
                                      );
                }
                else
                {
                    throw NewException(
                            17016,
                            "Internal exception occurred",
                            ex
                            );
                }
            }
            catch (Exception ex)
            {
                throw NewException(
                        4,
                        "Unexpected exception occurred",
                        ex
                        );
            }

            return ret;
        }

        #endregion Delete Methods

        /// <summary>
        /// Releases the cache lock on the specified key.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        public void Unlock(string key, DataCacheLockHandle lockHandle)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (lockHandle == null)
                throw new ArgumentNullException("lockHandle");


            UnlockImpl(key, lockHandle, null);
        }

        /// <summary>
        /// Releases the cache lock on the specified key, from a specified sub-region.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        public void Unlock(string key, DataCacheLockHandle lockHandle, 
                                                                string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (lockHandle == null)
                throw new ArgumentNullException("lockHandle");

            if (region == null)
                throw new ArgumentNullException("region");

            UnlockImpl(key, lockHandle, region);
        }

        protected void UnlockImpl(string key, DataCacheLockHandle lockHandle, string region)
        {
            CustomDataAccessor accessor = null;
            try
            {
                if (lockHandle != null)
                {
                    accessor = lockHandle.LockHandle;
                }
                else
                {
                    accessor = CustomDataAccessor.CreateDataAccessor(
                                                                    _ns,
                                                                    _cacheName,
                                                                    region,
                                                                    key
                                                                    );
                }

                accessor.ReleaseLock();
            }
            catch (ObjectLockedException)
            {
                // This indicates that the object was locked by someone else.
            }
            catch (ObjectNotFoundException)
            {
                // The cached object must have expired.
                // There is nothing to do here.
            }
            catch (Exception ex)
            {
                throw NewException(
                        4,
                        "Unexpected exception occurred",
                        ex
                        );
            }
        }

        /// <summary>
        /// Release the cache lock on the specified key by putting the last known object for the key's state held remotely.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="timeout">Timeout for the cached item</param>
        public void Unlock(string key, DataCacheLockHandle lockHandle,
                                                                TimeSpan timeout)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            object lastValue = Get(key);

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            PutAndUnlockImpl(key, lastValue, lockHandle, timeout, null, null, par);
        }
        
        /// <summary>
        /// Release the cache lock on the specified key by putting the last known object for the key's state held remotely.
        /// </summary>
        /// <param name="key">String specifying the key of the object to
        /// remove.</param>
        /// <param name="lockHandle">LockHandle for a object locked
        /// via <see cref="GetAndLock(string,out DataCacheLockHandle)"/>.</param>
        /// <param name="region">String containing Region's name</param>
        /// <param name="timeout">Timeout for the cached item</param>
        public void Unlock(string key, DataCacheLockHandle lockHandle,
                                                TimeSpan timeout, string region)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (timeout < TimeSpan.Zero)
                throw new ArgumentException(
                        "Timeout parameter's value must be a non-negative number");

            if (region == null)
                throw new ArgumentNullException("region");

            object lastValue = Get(key, region);

            // Setup the parameter object
            PutParams par = new PutParams();
            // Create the PUT options
            par.PutOptions = PutOptions.AbsoluteObjectTimeout;

            PutAndUnlockImpl(key, lastValue, lockHandle, timeout, null, region, par);
        }

        #endregion Cache Object Methods

        #region Tag methods

        /// <summary>
        /// Returns all the objects that have all the tags that are passed in
        /// and are in the region passed in.
        /// </summary>
        /// <param name="tags">List of tags. All objects returned will have all the tags
        /// that are passed in. The query semantics is AND.</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>List of key-value pairs having objects as value for a specific key</returns>
        /// 
        public IEnumerable<KeyValuePair<string, object>> GetObjectsByAllTags(
                                            IEnumerable<DataCacheTag> tags,
                                            string region)
        {
            bool retVal = false;
            List<KeyValuePair<string, object>> retObjs = null;
            if (region == null)
                throw new ArgumentNullException("region");

            NamedCache cache = CacheFactory.GetCache(
                    Utils.GetInternalRegionName(_cacheName, region));
            List<String> tagsList = tags.Select((x) => {
                return new string(x.ToString().ToCharArray());
            }).ToList();

            IQueryable<TaggableObjectWrapper> tagCol = cache.QueryObjects<TaggableObjectWrapper>();

            IQueryable<TaggableObjectWrapper> wrappedObjects = (from TaggableObjectWrapper tow in
                                                                    tagCol
                                                                where
                                                                    tow.HasAllTags(tagsList)
                                                                select tow);

            if (wrappedObjects != null)
            {
                retObjs = new List<KeyValuePair<string, object>>();
                foreach (TaggableObjectWrapper w in wrappedObjects)
                {
                    retObjs.Add(new KeyValuePair<string, object>(
                                    w.ObjectKey,
                                    w.UserObject
                                    )
                               );
                    if (retVal == false)
                    {
                        retVal = true;
                    }
                }
            }
            if (retVal == false)
                return null;
            return retObjs;
        }

        /// <summary>
        /// Returns all the objects that have any of the tags that are passed in
        /// and are in the region passed in.
        /// </summary>
        /// <param name="tags">List of tags. All objects returned will have atleast one of the tags
        /// that are passed in. The query semantics is OR.</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>List of key-value pairs having objects as value for a specific key</returns>
        /// 
        public IEnumerable<KeyValuePair<string, object>> GetObjectsByAnyTag(
                                            IEnumerable<DataCacheTag> tags,
                                            string region)
        {
            bool retVal = false;
            List<KeyValuePair<string, object>> retObjs = null;

            if (region == null)
                throw new ArgumentNullException("region");

            NamedCache cache = CacheFactory.GetCache(
                    Utils.GetInternalRegionName(_cacheName, region));
            List<String> tagsList = tags.Select((x) => {
                return new string(x.ToString().ToCharArray());
            }).ToList();

            IQueryable<TaggableObjectWrapper> tagCol = cache.QueryObjects<TaggableObjectWrapper>();

            IQueryable<TaggableObjectWrapper> wrappedObjects = (from TaggableObjectWrapper tow in
                                                                    tagCol
                                                                where
                                                                    tow.HasAnyTag(tagsList)
                                                                select tow);

            if (wrappedObjects != null)
            {
                retObjs = new List<KeyValuePair<string, object>>();
                foreach (TaggableObjectWrapper w in wrappedObjects)
                {
                    retObjs.Add(new KeyValuePair<string, object>(
                                        w.ObjectKey,
                                        w.UserObject
                                        )
                               );
                    if (retVal == false)
                    {
                        retVal = true;
                    }
                }
            }
            if (retVal == false)
                return null;
            return retObjs;
        }

        /// <summary>
        /// Returns all the objects that have the tag that is passed in
        /// and are in the region passed in.
        /// </summary>
        /// <param name="tags">Tag. All objects returned will have the tag
        /// specified.</param>
        /// <param name="region">String containing region name where the target
        /// object exists.</param>
        /// <returns>List of key-value pairs having objects as value for a specific key</returns>
        /// 
        public IEnumerable<KeyValuePair<string, object>> GetObjectsByTag(
                                                        DataCacheTag tag,
                                                        string region)
        {
            bool retVal = false;
            List<KeyValuePair<string, object>> retObjs = null;

            if (region == null)
                throw new ArgumentNullException("region");

            NamedCache cache = CacheFactory.GetCache(
                    Utils.GetInternalRegionName(_cacheName, region));

            IQueryable<TaggableObjectWrapper> tagCol = cache.QueryObjects<TaggableObjectWrapper>();
            IQueryable<TaggableObjectWrapper> wrappedObjects = (from TaggableObjectWrapper tow in
                                                                    tagCol
                                                                where
                                                                    tow.HasAnyTag(tag.ToString())
                                                                select tow);
            if (wrappedObjects != null)
            {
                retObjs = new List<KeyValuePair<string, object>>();
                foreach (TaggableObjectWrapper w in wrappedObjects)
                {
                    retObjs.Add(new KeyValuePair<string, object>(
                                    w.ObjectKey,
                                    w.UserObject
                                    )
                               );
                    if (retVal == false)
                    {
                        retVal = true;
                    }
                }
            }
            if (retVal == false)
                return null;
            return retObjs;
        }

        /// <summary>
        /// Private  method that wraps an object with Tag information.
        /// </summary>
        /// <param name="par">PutParams object used in the put operations. 
        ///                   Indexed properties are set on this object</param>
        /// <param name="parentNamespace">String containing region name where the target
        /// object exists</param>
        /// <param name="region">String containing region name where the target
        /// object exists</param>
        /// <param name="key">String containing key of the cached object</param>
        /// <param name="value">Object to be cached</param>
        /// <param name="tags">List of tags on the object</param>
        /// <returns>Wrapped object</returns>
        private TaggableObjectWrapper WrapUserObjectWithTags (
                                                        ref PutParams par,
                                                        string parentNamespace,
                                                        string region,
                                                        string key,
                                                        object value,
                                                        IEnumerable<DataCacheTag> tags)
        {
            TaggableObjectWrapper wrapper = new TaggableObjectWrapper(
                                                            parentNamespace,
                                                            region,
                                                            key,
                                                            value);

            List<String> tagsList = tags.Select((x) => {
                return new string(x.ToString().ToCharArray());
            }).ToList();

            wrapper.AddTags(tagsList);
            IndexedPropertiesManager mgr = IndexedPropertiesManager.GetManager(wrapper.GetType());
            par.PropertyCollection = mgr.GetIndexedProperties(wrapper);

            return wrapper;
        }

        #endregion Tag methods

        #region Named Region Methods

        /// <summary>
        /// Removes all objects in the region. Unless the cache client was configured
        /// at instantiation to allow client caching and the objects are in the 
        /// client cache, get operation would still find objects in the client
        /// cache until the cache client is reset or it's timeout expires.
        /// </summary>
        /// <param name="region">String containing region name whose objects are to be removed.</param>
        public void ClearRegion(string region)
        {
            if (region == null)
                throw new ArgumentNullException("region");

            // Get the App ID and parition needed to talk to remote Cache Server.
            short regionPartition = 0;
            ApplicationNamespace regionNs = CustomDataAccessor.GetAppIdAndPartitionForRegionEvent(
                                                        _cacheName, 
                                                        region, 
                                                        out regionPartition);
            uint regionAppId = regionNs.AppId;

            // Send a Notification Region Event to the remote cache server 
            // before clearing the region to mimic the behaviour from Velocity.
            if (NotificationsEnabled)
            {
                StateServerKey notificationChannelKey = CustomDataAccessor.CreateRegionNotificationKey(
                                                        _ns.AppId,
                                                        regionAppId,
                                                        regionPartition,
                                                        DataCacheOperations.ClearRegion);
                AddRegionEventImpl(notificationChannelKey);
            }

            // Remove (clear) the CMap application that the region maps internally to.
            regionNs.Clear();
        }

        /// <summary>
        /// Creates a new named region, but does nothing in this implementation.
        /// </summary>
        /// <param name="region">Region name to be created.</param>
        /// <returns>true</returns>
        /// <remarks> This implementation instantiates the corresponding CMaps
        /// only when cache manipulation operations are invoked, hence 
        /// a "passive" call to the Admin for creating a new region without
        /// any cache operations is not supported.</remarks>
        public bool CreateRegion(string region)
        {
            if (region == null)
                throw new ArgumentNullException("region");

            if (NotificationsEnabled)
            {
                // Get the App ID and parition needed to talk to remote Cache Server.
                short regionPartition = 0;
                uint regionAppId = CustomDataAccessor.GetAppIdAndPartitionForRegionEvent(
                                                        _cacheName,
                                                        region,
                                                        out regionPartition).AppId;
                StateServerKey notificationChannelKey = CustomDataAccessor.CreateRegionNotificationKey(
                                                        _ns.AppId,
                                                        regionAppId,
                                                        regionPartition,
                                                        DataCacheOperations.CreateRegion);
                AddRegionEventImpl(notificationChannelKey);
            }

            // This is a behaviour that is not supported in this wsa-compatibility implementation.
            // We simulate success here even though the CMap region application is created the 
            // first time cache manipulation operations are invoked on the region.
            return true;
        }

        /// <summary>
        /// Removes a named region.
        /// </summary>
        /// <param name="region">Region name to be removed.</param>
        /// <returns>true if the region was successfully removed</returns>
        /// <remarks> This implementation destroys the corresponding CMaps
        /// of the named region and destroys all cached items in the region, so
        /// any subsequent cache manipulation operations on the specified 
        /// named region will mimic the behaviour of the first call to a
        /// cache manipulation operation because CMap creates the CMap
        /// if it's missing.</remarks>
        public bool RemoveRegion(string region)
        {
            if (region == null)
                throw new ArgumentNullException("region");

            // Get the App ID and parition needed to talk to remote Cache Server.
            short regionPartition = 0;
            ApplicationNamespace regionNs = CustomDataAccessor.GetAppIdAndPartitionForRegionEvent(
                                                        _cacheName,
                                                        region,
                                                        out regionPartition);
            uint regionAppId = regionNs.AppId;

            // Send a Notification Region Event to the remote cache server 
            // before removing the region to mimic the behaviour from Velocity.
            if (NotificationsEnabled)
            {
                StateServerKey notificationChannelKey = CustomDataAccessor.CreateRegionNotificationKey(
                                                        _ns.AppId,
                                                        regionAppId,
                                                        regionPartition,
                                                        DataCacheOperations.RemoveRegion);
                AddRegionEventImpl(notificationChannelKey);
            }

            // Remove (clear) the CMap application that the region maps internally to.
            regionNs.Clear();

            return true;
        }

        /// <summary>
        /// Retrieves a specific named region's objects
        /// </summary>
        /// <param name="region">Region name whose objects are to be retrieved.</param>
        /// <returns>List of objects</returns>
        /// <remarks> This implementation gathers the ObjectId field from the 
        /// corresponding CMap region query and returns the object 
        /// corresponding to the ObjectId.</remarks>
        public IEnumerable<KeyValuePair<string, object>> GetObjectsInRegion(string region)
        {
            bool retVal = false;
            string key = string.Empty;
            object temp = null;
            List<KeyValuePair<string, object>> retObjs = null;

            if (region == null)
                throw new ArgumentNullException("region");

            NamedCache cache = null;
            if (IsSystemRegion(region))
            {
                cache = CacheFactory.GetCache(_cacheName);
            }
            else
            {
                cache = CacheFactory.GetCache(
                    Utils.GetInternalRegionName(_cacheName, region));
            }
            ICollection objs = cache.Query(null);

            if (objs.Count > 0)
            {
                retObjs = new List<KeyValuePair<string, object>>();
            }

            foreach (object cachedObjId in objs)
            {
                key = (cachedObjId as CachedObjectId).GetStringKey();
                if (IsSystemRegion(region))
                {
                    temp = Get(key);
                }
                else
                {
                    temp = Get(key, region);
                }

                retObjs.Add(new KeyValuePair<string, object>(
                                 key,
                                 temp)
                            );

                if (retVal == false)
                {
                    retVal = true;
                }

            }

            if (retVal == false)
                return null;
            return retObjs;

        }

        public virtual string GetSystemRegionName(string key)
        {
            return string.Format("Default_Region_{0}", _cacheName);
        }

        public virtual IEnumerable<string> GetSystemRegions()
        {
            List<string> regionList = new List<string>(1);
            regionList.Add(string.Format(
                    "Default_Region_{0}",
                    _cacheName)
                );

            return regionList;
        }


        internal static bool IsSystemRegion(string regionName)
        {
            return regionName.StartsWith("Default_Region_", StringComparison.Ordinal);
        }
        #endregion Named Region Methods


        #region Notifications

        /// <summary>
        /// Registers a cache level callback. This method allows user applications to be notified of cache level operations like delete, eviction etc.
        /// </summary>
        /// <param name="filter">
        /// Filter based on which callbacks will occur.
        /// If filter contains DataCacheOperations.AddItem | DataCacheOperations.ReplaceItem | DataCacheOperations.RemoveItem,
        /// callback occurs when any of these operations is performed on the cache.
        /// </param>
        /// <param name="clientCallback">Instance of DataCacheNotificationCallback delegate</param>
        /// <returns>An instance of DataCacheNotificationDescriptor</returns> 
        public DataCacheNotificationDescriptor AddCacheLevelCallback(
                DataCacheOperations filter,
                DataCacheNotificationCallback clientCallback)
        {
            if (!this.NotificationsEnabled)
                throw new NotSupportedException("Notifications are disabled for this DataCache instance. Set the DataCache.NotificationsEnabled property to true before calling this method.");

            DataCacheNotificationDescriptor notificationDescriptor =
                new DataCacheNotificationDescriptor(_cacheName, 0L);
            _nm.AddRegistration(
                    NotificationScope.CacheLevelNotification,
                    filter,
                    _cacheName,
                    null,
                    _ns.AppId,
                    clientCallback,
                    null,
                    -1,
                    ref notificationDescriptor);
            return notificationDescriptor;
        }

        /// <summary>
        /// Registers a failure notification callback. This method allows client applications to be notified when connection between the cache client and the Caches becomes unusable.
        /// </summary>
        /// <param name="failureCallback">Instance of DataCacheFailureNotificationCallback delegate</param>
        /// <returns>An instance of DataCacheNotificationDescriptor</returns>
        public DataCacheNotificationDescriptor AddFailureNotificationCallback(
                DataCacheFailureNotificationCallback failureCallback)
        {
            if (!this.NotificationsEnabled)
                throw new NotSupportedException("Notifications are disabled for this DataCache instance. Set the DataCache.NotificationsEnabled property to true before calling this method.");

            DataCacheNotificationDescriptor notificationDescriptor =
                new DataCacheNotificationDescriptor(_cacheName, Utils.FAILURE_CALLBACK_REGID);
            _nm.RegisterFailureCallback(_cacheName, failureCallback, notificationDescriptor);
            return notificationDescriptor;
        }

        /// <summary>
        /// Registers a callback for a specific item in the cache. This method 
        /// allows user applications to be notified of item operations like 
        /// Add, Replace, Delete etc for key of interest.
        /// </summary>
        /// <param name="key">Key of the object which is the target of callbacks.</param>
        /// <param name="filter">
        /// Filter based on which callbacks will occur.
        /// If filter contains DataCacheOperations.AddItem | DataCacheOperations.ReplaceItem | DataCacheOperations.RemoveItem,
        /// a callback occurs when any of these operations is performed on the key of interest.
        /// </param>
        /// <param name="clientCallback">Instance of DataCacheNotificationCallback delegate</param>
        /// <returns>An instance of DataCacheNotificationDescriptor</returns>
        public DataCacheNotificationDescriptor AddItemLevelCallback(
                string key,
                DataCacheOperations filter,
                DataCacheNotificationCallback clientCallback)
        {
            if (!this.NotificationsEnabled)
                throw new NotSupportedException("Notifications are disabled for this DataCache instance. Set the DataCache.NotificationsEnabled property to true before calling this method.");

            DataCacheNotificationDescriptor notificationDescriptor =
                new DataCacheNotificationDescriptor(_cacheName, 0L);
            _nm.AddRegistration(
                    NotificationScope.ItemLevelNotification,
                    filter,
                    _cacheName,
                    null,
                    _ns.AppId,
                    clientCallback,
                    key,
                    -1,
                    ref notificationDescriptor);
            return notificationDescriptor;
        }

        /// <summary>
        /// Registers a callback for a specific item in the specific partition. 
        /// This method allows user applications to be notified of item operations like Add, 
        /// Replace, Delete etc for key and region of interest.
        /// </summary>
        /// <param name="key">Name of an object</param>
        /// <param name="filter">
        /// Filter based on which callbacks will occur.
        /// If filter contains DataCacheOperations.AddItem | DataCacheOperations.ReplaceItem | DataCacheOperations.RemoveItem,
        /// a callback occurs when any of these operations is performed on the key of interest.
        /// </param>
        /// <param name="clientCallback">Instance of DataCacheNotificationCallback delegate</param>
        /// <param name="region">Region name where the key exists</param>
        /// <returns>An instance of DataCacheNotificationDescriptor</returns>
        public DataCacheNotificationDescriptor AddItemLevelCallback(
                string key,
                DataCacheOperations filter,
                DataCacheNotificationCallback clientCallback, 
                string region)
        {
            if (!this.NotificationsEnabled)
                throw new NotSupportedException("Notifications are disabled for this DataCache instance. Set the DataCache.NotificationsEnabled property to true before calling this method.");

            short regionPart = CustomDataAccessor.GetRegionPartition(region);
            uint regionAppId = Sydavan.Client.CMapKVAccessor.ConvertAppNameToAppId(
                                    Utils.GetInternalRegionName(_cacheName, region)
                                    );
            DataCacheNotificationDescriptor notificationDescriptor =
                new DataCacheNotificationDescriptor(_cacheName, 0L);
            _nm.AddRegistration(
                    NotificationScope.ItemLevelNotification,
                    filter,
                    _cacheName,
                    null,
                    regionAppId,
                    clientCallback,
                    key, 
                    regionPart, 
                    ref notificationDescriptor);
            return notificationDescriptor;
        }

        /// <summary>
        /// Registers a callback for a named region.
        /// This method allows user applications to be notified of item operations like Add, 
        /// Replace, etc. for the the region of interest.
        /// </summary>
        /// <param name="region">Region name where the key exists</param>
        /// <param name="filter">
        /// Filter based on which callbacks will occur.
        /// If filter contains DataCacheOperations.AddItem | DataCacheOperations.ReplaceItem | DataCacheOperations.RemoveItem,
        /// a callback occurs when any of these operations is performed on the key of interest.
        /// </param>
        /// <param name="clientCallback">Instance of DataCacheNotificationCallback delegate</param>
        /// <returns>An instance of DataCacheNotificationDescriptor</returns>
        public DataCacheNotificationDescriptor AddRegionLevelCallback(
                string region,
                DataCacheOperations filter,
                DataCacheNotificationCallback clientCallback)
        {
            if (!this.NotificationsEnabled)
                throw new NotSupportedException("Notifications are disabled for this DataCache instance. Set the DataCache.NotificationsEnabled property to true before calling this method.");

            short regionPart = CustomDataAccessor.GetRegionPartition(region);
            uint regionAppId = Sydavan.Client.CMapKVAccessor.ConvertAppNameToAppId(
                                    Utils.GetInternalRegionName(_cacheName, region)
                                    );
            DataCacheNotificationDescriptor notificationDescriptor =
                new DataCacheNotificationDescriptor(_cacheName, 0L);
            _nm.AddRegistration(
                    NotificationScope.RegionLevelNotification,
                    filter,
                    _cacheName,
                    region,
                    regionAppId,
                    clientCallback,
                    null,
                    regionPart,
                    ref notificationDescriptor);
            return notificationDescriptor;
        }

        /// <summary>
        /// Removes the given DataCacheNotificationCallback on a Cache instance
        /// </summary>
        /// <param name="nd">
        /// A DataCacheNotificationDescriptor instance obtained 
        /// on a successful call to either RegisterCacheCallback or 
        /// RegisterItemCallback. </param>
        public void RemoveCallback(DataCacheNotificationDescriptor nd)
        {
            if (!this.NotificationsEnabled)
                throw new NotSupportedException("Notifications are disabled for this DataCache instance. Set the DataCache.NotificationsEnabled property to true before calling this method.");

            long delId = nd.DelegateId;
            string cacheName = nd.CacheName;
            _nm.RemoveRegistration(cacheName, delId);
        }
        #endregion Notifications

        public void ResetObjectTimeout(string key, TimeSpan newTimeout)
        {
            CustomDataAccessor accessor = null;

            // Create the data access object
            try
            {
                accessor = CustomDataAccessor.CreateDataAccessor(_ns.CreateKey(key));
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(
                                        17,
                                        "There is a temporary failure. Please retry later",
                                        ex
                                        );
                }
                else
                {
                    throw NewException(
                                       17016,
                                       "Internal exception occurred",
                                       ex
                                    );
                }
            }
            accessor.ResetObjectTimeout(newTimeout);
        }


        public void ResetObjectTimeout(string key, TimeSpan newTimeout, string region)
        {
            CustomDataAccessor accessor = null;

            // Create the data access object
            try
            {
                accessor = CustomDataAccessor.CreateDataAccessor(_ns, _cacheName, region, key);
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(
                                        17,
                                        "There is a temporary failure. Please retry later",
                                        ex
                                        );
                }
                else
                {
                    throw NewException(
                            17016,
                            "Internal exception occurred",
                            ex
                            );
                }
            }
            accessor.ResetObjectTimeout(newTimeout);
        }

        /// <summary>
        /// Operates like a batch get of objects in a table for a given list of Ids.
        /// </summary>
        /// <param name="keys">List of following type : IEnumerable&lt;string&gt;</param>
        /// <param name="region">Region which will be target for bulk get operation</param>
        /// <returns>List of Key-Value pairs where some values may be null if not available in the cache.</returns>
        public IEnumerable<KeyValuePair<string, object>> BulkGet(
                                                        IEnumerable<string> keys,
                                                        string region)
        {
            bool retVal = false;
            object temp = null;
            List<KeyValuePair<string, object>> retObjs = 
                new List<KeyValuePair<string,object>>();

            if (keys == null)
                throw new ArgumentNullException("keys");

            if ((region == null) ||
                (DataCache.IsSystemRegion(region)))
                throw new ArgumentNullException("region");

            foreach (string key in keys)
            {
                temp = this.Get(key, region);
                if (temp != null && retVal == false)
                {
                    retVal = true;
                }
                retObjs.Add(new KeyValuePair<string,object>(
                                        key,
                                        temp)
                                    );
            }
            if (retVal == false)
                return null;

            return retObjs;
        }
        
        /// <summary>
        /// Operates like a batch get of objects in a table for a given list of Ids.
        /// </summary>
        /// <param name="keys">List of following type : IEnumerable&lt;string&gt;</param>
        /// <returns>List of Key-Value pairs where some values may be null if not available in the cache.</returns>
        public IEnumerable<KeyValuePair<string, object>> BulkGet(IEnumerable<string> keys)
        {
            bool retVal = false;
            object temp = null;
            List<KeyValuePair<string, object>> retObjs =
                new List<KeyValuePair<string, object>>();

            if (keys == null)
                throw new ArgumentNullException("keys");

            foreach (string key in keys)
            {
                temp = this.Get(key);
                if (temp != null && retVal == false)
                {
                    retVal = true;
                }
                retObjs.Add(new KeyValuePair<string, object>(
                                        key,
                                        temp)
                            );
            }
            if (retVal == false)
                return null;

            return retObjs;
        }

        public void Clear()
        {
            _ns.Clear();
        }

        #endregion Public Class methods defined by the WSAF

        #region Public properties
        public TimeSpan DefaultTTL
        {
            get { return _defaultTimeout; }
            set { _defaultTimeout = value; }
        }

        public string Name
        {
            get { return _cacheName; }
        }

        /// <summary>
        /// Enables/disables running the polling notification thread.
        /// When After this property is set to false, even the cache level and item
        /// level callbacks will not be received.
        /// </summary>
        public bool NotificationsEnabled
        {
            get { return _notificationsEnabled; }  
            set 
            {
                // Subsequent calls to the setter after the first call are 
                // defined to cause a reinstatation of polling of notifications.
                bool FIRST_SET = true;
                
                // Remember the flag
                _notificationsEnabled = value;

                if (value)
                {
                    // Setting to true
                    if (value == FIRST_SET)
                    {
                        if (_nm == null)
                        {
                            NotificationManager.TurnOnEventTracking(_ns.AppId);
                            _nm = NotificationManager.GetInstance();
                        }

                        // Kickstart polling notification at first set if
                        // polling was not postponed
                        if (!_postponePolling && !_nm.IsPollingActive)
                        {
                            _nm.StartPolling(_pollingNotificationInterval);
                        }
                    }
                }
                else
                {
                    // Setting to false: 
                    // If not initialized, do nothing.
                    if (_nm != null)
                    {
                        _nm.Shutdown();
                    }
                }
            }
        }

        /// <summary>
        /// Get or set the notification polling interval in milliseconds.
        /// This is NON-DEFAULT API.
        /// </summary>
        public int PollInterval
        {
            get { return _pollingNotificationInterval; }
            set
            {
                _pollingNotificationInterval = value;
                if (NotificationsEnabled)
                {
                    _nm.Shutdown();
                    _nm = NotificationManager.GetInstance();
                    // Restart polling only if polling is not postponed
                    if (!_postponePolling)
                    {
                        _nm.StartPolling(_pollingNotificationInterval);
                    }
                }
            }
        }
        #endregion Public properties

        #region Error handling

        internal static DataCacheException NewException(
                                                int errCode)
        {
            return new DataCacheException(
                        _className,
                        errCode,
                        ""
                        );
        }

        internal static DataCacheException NewException(
                                                int errCode,
                                                string message)
        {
            return new DataCacheException(
                        _className,
                        errCode,
                        message
                        );
        }

        internal static DataCacheException NewException(
                                                int errCode,
                                                string message,
                                                Exception innerException)
        {
            return new DataCacheException(
                            _className,
                            errCode,
                            message,
                            innerException
                            );
        }

        internal static DataCacheException NewException(
                                                int errCode,
                                                string message,
                                                Exception innerException,
                                                IDictionary exceptionData)
        {
            return NewException(errCode, message, innerException);
        }

        internal static DataCacheException NewExceptionWithLogMessage(
                                                        int errCode,
                                                        string errMsg)
        {
            return new DataCacheException(_className, errCode, errMsg, true);
        }

        #endregion Error handling

        #region Non-Interface Methods
        /// <summary>
        /// Only here for API completeness relative to WSAF ("Classic"). This is no longer supported in the
        /// .NET 4 version of the DataCache class (and is flagged as deprecated as such).
        /// Registers a bulk cache level callback. This method allows user applications
        /// to be notified of multiple operations batched and wrapped up in a 
        /// BulkNotificationArgs object.
        /// </summary>
        /// <param name="clientCallback">An instance of DataCacheBulkNotificationCallback delegate</param>
        /// <returns>An instance of DataCacheNotificationDescriptor</returns>
        [Obsolete("The AddCacheLevelBulkCallback method is not supported by this implementation.", true)]
        public DataCacheNotificationDescriptor AddCacheLevelBulkCallback(
                                    DataCacheBulkNotificationCallback clientCallback)
        {
            throw new NotSupportedException("The AddCacheLevelBulkCallback method is not supported by this implementation.");
        }

        protected DataCacheItemVersion AddRegionEventImpl(StateServerKey ssk)
        {
            DataCacheItemVersion ver = null;

            // Setup the parameter object
            PutParams par = new PutParams();

            // Add the expiry time 
            TimeSpan timeout = DefaultTTL;
            par.CreateInfo = new CreateInfo(
                                timeout,
                                ALLOW_REPLICATION,
                                ObjectPreemptionPriority.AboveNormal,
                                null,
                                ABSOLUTE_TIMEOUT
                               );
            CustomDataAccessor accessor = null;

            try
            {
                accessor = CustomDataAccessor.CreateDataAccessor(ssk);
                accessor.Put(par, "");
                ver = new DataCacheItemVersion(par.ObjectVersion);
            }
            catch (Sydavan.Client.TimeoutException ex)
            {
                throw NewException(
                        18,
                        "Communications with the cache cluster has experienced a delay past the timeout value",
                        ex
                        );
            }
            catch (Sydavan.Client.ObjectNotFoundException ex)
            {
                throw NewException(
                            6,
                            "Key referred to does not exist",
                            ex
                            );
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(
                                        17,
                                        "There is a temporary failure. Please retry later",
                                        ex
                                        );
                }
                else
                {
                    throw NewException(
                            17016,
                            "Internal exception occurred",
                            ex
                            );
                }
            }
            catch (Exception ex)
            {
                throw NewException(
                        4,
                        "Unexpected exception occurred",
                        ex
                        );
            }

            return ver;
        }

        protected object GetImpl(string key, bool lockOnRead,
                                        string region,
                                        out DataCacheItemVersion version,
                                        out DataCacheLockHandle lockHandle)
        {
            // Assign output parameters (already initialized by caller!)
            version = null;
            lockHandle = null;

            CustomDataAccessor accessor = null;
            // Create the data access object
            try
            {
                accessor = CustomDataAccessor.CreateDataAccessor(_ns, _cacheName, region, key);
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(
                                        17,
                                        "There is a temporary failure. Please retry later",
                                        ex
                                        );
                }
                else
                {
                    throw NewException(
                            17016,
                            "Internal exception occurred",
                            ex
                            );
                }
            }

            // Local read if client caching is allowed
            ReadOptions readOptions = ReadOptions.ForceReadFromCacheServer;

            if (_allowClientCaching)
            {
                readOptions |= ReadOptions.ReadMayBeFromClientCache;
            }

            // Lock on read if requested
            if (lockOnRead == true)
            {
                readOptions |= ReadOptions.LockOnRead;
            }
            else
            {
                accessor.LockWhenReading = false;
            }

            ReadResult result = new ReadResult();

            try
            {
                object retVal = accessor.ReadObject(readOptions, out result);

                if (retVal == null)
                {
                    return null;
                }

                version = new DataCacheItemVersion(result.ObjectVersion);

                if (lockOnRead)
                {
                    lockHandle = new DataCacheLockHandle(accessor, result.ObjectVersion);
                }

                return retVal;
            }
            catch (Sydavan.Client.TimeoutException ex)
            {
                throw NewException(
                        18,
                        "Communications with the cache cluster has experienced a delay past the timeout value",
                        ex
                        );
            }
            catch (Sydavan.Client.ObjectNotFoundException ex)
            {
                // Key not found
                throw NewException(
                            6,
                            "Key referred to does not exist",
                            ex
                            );
            }
            catch (Sydavan.Client.ObjectLockedException ex)
            {
                // Already locked
                throw NewException(
                            11,
                            "Object locked",
                            ex
                            );
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(
                                        17,
                                        "There is a temporary failure. Please retry later",
                                        ex
                                        );
                }
                else
                {
                    throw NewException(
                            17016,
                            "Internal exception occurred",
                            ex
                            );
                }
            }
            catch (Exception ex)
            {
                throw NewException(
                        4,
                        "Unexpected exception occurred",
                        ex
                        );
            }
        }

        protected ExtendedObjectMetadata GetMetadataImpl(string key, string region)
        {
            CustomDataAccessor accessor = null;
            // Create the data access object
            try
            {
                accessor = CustomDataAccessor.CreateDataAccessor(_ns, _cacheName, region, key);
            }
            catch (StateServerException ex)
            {
                if (ex.StatusCode == StateServerResult.TemporaryFailure)
                {
                    throw NewException(
                                        17,
                                        "There is a temporary failure. Please retry later",
                                        ex
                                        );
                }
                else
                {
                    throw NewException(
                            17016,
                            "Internal exception occurred",
                            ex
                            );
                }
            }
            
            // Local read if client caching is allowed
            ReadOptions readOptions = ReadOptions.ForceReadFromCacheServer;

            // Client should never lock on a metadata read 
            // for a local reuslts extension
            accessor.LockWhenReading = false;

            if (_allowClientCaching)
            {
                readOptions |= ReadOptions.ReadMayBeFromClientCache;
            }

            try
            {
                ReadMetadataResult result = accessor.ReadMetadata(readOptions);
                if (result.Status == Sydavan.Client.StateServerResult.ObjectNotFound)
                {
                    // Key does not exist
                    return null;
                }

                return result.Metadata;
            }
            catch (Sydavan.Client.TimeoutException ex)
            {
                throw NewException(
                        18,
                        "Communications with the cache cluster has experienced a delay past the timeout value",
                        ex
                        );
            }
            catch (Sydavan.Client.ObjectNotFoundException ex)
            {
                // Key not found
                throw NewException(
                            6,
                            "Key referred to does not exist",
                            ex
                            );
            }
            catch (Sydavan.Client.ObjectLockedException ex)
            {
                // Already locked
                throw NewException(
                            11,
                            "Object locked",
                            ex
                            );
            }
            catch (Exception ex)
            {
                throw NewException(
                        4,
                        "Unexpected exception occurred",
                        ex
                        );
            }
        }

        #endregion Non-Interface Methods
    }
}

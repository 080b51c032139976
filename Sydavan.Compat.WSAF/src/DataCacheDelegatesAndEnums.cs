namespace Sydavan.Compat.WSAF
{
    using System;

    /// <summary>Callback invoked when a bulk notification is received.</summary>
    /// <remarks>
    /// Parameters: cacheName (the name of the cache associated with the operations),
    /// operations (an enumerable list of cache operations), and nd (an auxiliary
    /// structure containing info for the callback consumer).</remarks>
    public delegate void DataCacheBulkNotificationCallback(string cacheName, System.Collections.Generic.IEnumerable<Sydavan.Compat.WSAF.DataCacheOperationDescriptor> operations, DataCacheNotificationDescriptor nd);

    /// <summary>Callback invoked when a failure notification is received.</summary>
    /// <remarks>
    /// Parameters: cacheName (the name of the cache); nd (an auxiliary
    /// structure containing info for the callback consumer).</remarks>
    public delegate void DataCacheFailureNotificationCallback(string cacheName, Sydavan.Compat.WSAF.DataCacheNotificationDescriptor nd);

    /// <summary>
    /// Local Cache Invalidation Policies.
    /// Please note, if your cache was created with the notification based LCI policy then calling
    /// DataCache operations like CreateRegion, RemoveRegion and ClearRegion may not be
    /// non-blocking operations. This is due to the fact that the API locks a
    /// region during these operations to ensurethat no more NotificationCallback are 
    /// fired.
    /// </summary>
    public enum DataCacheLocalCacheInvalidationPolicy
    {
        /// <summary>Local cache items will be invalidated based on notifications from the caching service.</summary>
        NotificationBased,

        /// <summary>Local cache items will be invalidated based on arbitrary timeout specified by the user by LocalCacheProperties.LocalCacheStaleness. </summary>
        TimeoutBased,
    };

    /// <summary>Callback invoked when certain operations are performed.</summary>
    /// <remarks>
    /// Parameters: cacheName (the name of the cache associated with the operation),
    /// regionName (the name of the region associated with the operation),
    /// key (the cache key of the object on which the operation was performed),
    /// version (the new version number of the object, where applicable),
    /// cacheOperation (the operation which generated the callback),
    /// and nd (an auxiliary structure containing info for the callback consumer).</remarks>
    public delegate void DataCacheNotificationCallback(string cacheName, string regionName, string key, Sydavan.Compat.WSAF.DataCacheItemVersion version, Sydavan.Compat.WSAF.DataCacheOperations cacheOperation, Sydavan.Compat.WSAF.DataCacheNotificationDescriptor nd);

    /// <summary>
    /// The set of cache operations.
    /// </summary>
    [Flags]
    public enum DataCacheOperations : byte
    {
        /// <summary>Add an item to the cache.</summary>
        AddItem = 1,
        /// <summary>Replace an item in the cache.</summary>
        ReplaceItem = 2,
        /// <summary>Remove an item from the cache.</summary>
        RemoveItem = 4,
        /// <summary>Create a region in the cache.</summary>
        CreateRegion = 8,
        /// <summary>Remove a region from the cache.</summary>
        RemoveRegion = 16,
        /// <summary>Remove all items in a cache region.</summary>
        ClearRegion = 32
    };

    /// <summary>The protection level of this cache.</summary>
    /// <remarks>Note: WSAF currently applies a uniform protection level to all caches.</remarks>
    public enum DataCacheProtectionLevel
    {
        /// <summary>None</summary>
        None,
        /// <summary>Sign</summary>
        Sign,
        /// <summary>EncryptAndSign</summary>
        EncryptAndSign,
    }

    /// <summary>
    /// The security mode that the client should use for communicating with the server.
    /// </summary>
    public enum DataCacheSecurityMode
    {
        /// <summary>No security.</summary>
        None,
        /// <summary>Security guaranteed by the transport layer.</summary>
        Transport,
        /// <summary>Security guaranteed by the message layer.</summary>
        Message,
    }

    /// <summary>The type of service account.</summary>
    /// <remarks>Note: this functionality is not currently used in Sydavan or WSAF.</remarks>
    public enum DataCacheServiceAccountType
    {
        /// <summary>SystemAccount</summary>
        SystemAccount,

        /// <summary>DomainAccount</summary>
        DomainAccount,
    }

    /// <summary>An optional notification scope.</summary>
    /// <remarks>Note: this functionality is not currently used in Sydavan or WSAF.</remarks>
    public enum NotificationScope : byte
    {
        /// <summary>CacheLevelNotification</summary>
        CacheLevelNotification = 1,

        /// <summary>RegionLevelNotification</summary>
        RegionLevelNotification = 2,

        /// <summary>ItemLevelNotification</summary>
        ItemLevelNotification = 3
    }
}

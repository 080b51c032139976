using Sydavan.Client;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// Customize the security builder, serializer and deserializer.
    /// </summary>
    internal class CustomDataAccessor : DataAccessor
    {
        #region Constructs

        /// <summary>
        ///  Protected constructor for the derived classes.
        /// </summary>
        /// <param name="key">Key object which the data accessor will use to access the data.</param>
        protected CustomDataAccessor(StateServerKey key)
            : base(key, false)
        {
        }

        #endregion Constructs

        #region Methods

        /// <summary>
        /// Create an instance of DataAccessor which will communicate with state servers using the specified key.
        /// </summary>
        /// <param name="key">key used to access the data</param>
        /// <returns>dataAccessor instance</returns>
        public static CustomDataAccessor CreateDataAccessor(StateServerKey key)
        {
            return new CustomDataAccessor(key);
        }

        /// <summary>
        /// Create a custom data accessor. If the region is specified the returned key will be region based.
        /// Otherwise the key will be derived using the application namespace.
        /// </summary>
        /// <param name="ns">Application namespace.</param>
        /// <param name="cacheName">Cache name.</param>
        /// <param name="region">Region for the key.</param>
        /// <param name="key">Item key.</param>
        /// <returns>CustomDataAccessor instance.</returns>
        public static CustomDataAccessor CreateDataAccessor(ApplicationNamespace ns, string cacheName, string region, string key)
        {
            CustomDataAccessor da;
            if (!string.IsNullOrEmpty(region))
            {
                da = CreateDataAccessor(CreateRegionKey(cacheName, region, key));
            }
            else
            {
                da = CreateDataAccessor(ns.CreateKey(key));
            }
            return da;
        }

        /// <summary>
        /// Create a region key from the current state.
        /// </summary>
        /// <param name="parentNamespace">Parent namespace.</param>
        /// <param name="region">Region name.</param>
        /// <param name="stringKey">Unique string key within the region.</param>
        /// <returns>StateServerKey instance.</returns>
        public static StateServerKey CreateRegionKey(string parentNamespace, string region, string stringKey)
        {
            short partitionKey = GetRegionPartition(region);
            var appId = CMapKVAccessor.ConvertAppNameToAppId(Utils.GetInternalRegionName(parentNamespace, region));
            var bytes = Encoding.Unicode.GetBytes(stringKey);
            var sha1 = new SHA1Managed();
            var hash = sha1.ComputeHash(bytes);      // 20 S H A 1 bytes
            var b = new byte[32];                    // Full display hash 32 bytes
            
            // Copy the 20 pseudo random bytes of the 
            // SHA - 1 hash to offset 12 of the target arr
            System.Array.Copy(hash, 0, b, 12, 20);
            // Copy the 2 bytes of the partition to offset 0
            System.Array.Copy(System.BitConverter.GetBytes(partitionKey), 0, b, 0, 2);
            
            return new StateServerKey(stringKey, b, appId, false);
        }

        /// <summary>
        /// Creates a notification request key.
        /// </summary>
        /// <param name="partition">Paritition for key.</param>
        /// <param name="appId">Application Id.</param>
        /// <returns>StateServerKey object.</returns>
        public static StateServerKey CreateNotificationRequestKey(short partition, uint appId)
        {
            const string dummyKey = "NC_NOTIF_REQ_KEY";
            var bytes = Encoding.Unicode.GetBytes(dummyKey);
            var sha1 = new SHA1Managed();
            var hash = sha1.ComputeHash(bytes);      // 20 S H A 1 bytes
            var b = new byte[32];                    // Full display hash 32 bytes
            
            // Copy the 20 pseudo random bytes of the 
            // SHA - 1 hash to offset 12 of the target arr
            System.Array.Copy(hash, 0, b, 12, 20);
            // Copy the 2 bytes of the partition to offset 0
            System.Array.Copy(System.BitConverter.GetBytes(partition), 0, b, 0, 2);

            return new StateServerKey(dummyKey, b, appId, false);
        }

        /// <summary>
        /// Get application Id and key for region event notification.
        /// </summary>
        /// <param name="cacheName">Cache name of the region.</param>
        /// <param name="region">Region name.</param>
        /// <param name="partNumber">Partition number will be set here on return.</param>
        /// <returns>Application namespace object.</returns>
        public static ApplicationNamespace GetAppIdAndPartitionForRegionEvent(string cacheName, string region, out short partNumber)
        {
            partNumber = GetRegionPartition(region);
            return ApplicationNamespace.GetNamespaceFor(Utils.GetInternalRegionName(cacheName, region), false);
        }

        /// <summary>
        /// Creates a key for region notification.
        /// </summary>
        /// <param name="cacheAppId">Cache application id.</param>
        /// <param name="regionAppId">Region application id.</param>
        /// <param name="regionPartNum">Region partition.</param>
        /// <param name="regionEventOpcode">Event opcode</param>
        /// <returns>StateServerKey object.</returns>
        public static StateServerKey CreateRegionNotificationKey(uint cacheAppId, uint regionAppId, short regionPartNum, DataCacheOperations regionEventOpcode)
        {
            const string dummyKey = "REG_EV_NOTIF_KEY";
            var bytes = Encoding.Unicode.GetBytes(dummyKey);
            var sha1 = new SHA1Managed();
            var hash = sha1.ComputeHash(bytes);          // 20 S H A 1 bytes
            var b = new byte[32];                        // Full display hash 32 bytes

            // Copy the 16 bytes of the SHA-1 hash to offset 16
            System.Array.Copy(hash, 0, b, 16, 16);
            // Copy the 2 bytes of the region partition
            System.Array.Copy(System.BitConverter.GetBytes(regionPartNum), 0, b, 0, 2);
            // Copy the 4 bytes of cache app id (This is the app used for signalling item events)
            System.Array.Copy(System.BitConverter.GetBytes(cacheAppId), 0, b, 4, 4);
            // Copy the 1 byte of Operation code that represents the event
            System.Array.Copy(System.BitConverter.GetBytes((short)((byte)regionEventOpcode)), 0, b, 8, 1);
            // App id of the region and partition are used as keys
            System.Array.Copy(System.BitConverter.GetBytes(regionAppId), 0, b, 12, 4);

            return new StateServerKey(Structures.MGTI_APPID_SYSTEM_REGOPS, b, dummyKey, false);
        }

        /// <summary>
        /// Creates a user data key using the application ID.
        /// </summary>
        /// <param name="appId">Application Id</param>
        /// <param name="stringKey">Item key.</param>
        /// <returns>StateServerKey object.</returns>
        public static StateServerKey CreateSYDAVANObjectKey(uint appId, string stringKey)
        {
            return ApplicationNamespace.GetNamespaceFor(appId).CreateKey(stringKey);
        }

        /// <summary>
        /// Override the serializer base implementation and use NetDataContractSerializer instead.
        /// </summary>
        /// <param name="stream">Stream for serialization.</param>
        /// <param name="obj">Object to be serialized.</param>
        protected override void Serialize(Stream stream, object obj)
        {
            NetDataContractSerializer serializer = new NetDataContractSerializer();
            serializer.WriteObject(stream, obj);
        }

        /// <summary>
        ///  Override the deserializer base implementation and use NetDataContractSerializer instead.
        /// </summary>
        /// <param name="stream">Stream for deserialization.</param>
        /// <returns>Deserialized Object.</returns>
        protected override object Deserialize(Stream stream)
        {
            NetDataContractSerializer serializer = new NetDataContractSerializer();
            return serializer.ReadObject(stream);
        }

        public static short GetRegionPartition(string region)
        {
            return (short)(Hash.GetHash(Encoding.UTF8.GetBytes(region)) % Utils.PART_NUM);
        }

        #endregion Methods
    }
}

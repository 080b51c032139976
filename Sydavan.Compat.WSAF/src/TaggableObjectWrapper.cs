namespace Sydavan.Compat.WSAF
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using Sydavan.Client;

    /// <summary>
    /// A wrapper class for user objects. This allows us to store the items in wsaf
    /// while still providing the convenience of recognizing the objects that TaggableSydavanCollection
    /// returns as being of the same type as wsaf's class (whichever one the user might have requested)
    /// </summary>
    [Serializable]
    [DataContract(Name = "TaggableObjectWrapper")]
    internal class TaggableObjectWrapper : ITaggable
    {
        [DataMember]
        private string _regionName = string.Empty;
        [DataMember]
        private string _key = string.Empty;
        [DataMember]
        private object _userObject = null; // This can't be readonly, or serialization engines won't work properly
        [NonSerialized]
        [IgnoreDataMember]
        private NamedCache _nc = null;

        /// <summary>
        /// Constructor taking information about the parent namespace, object region,
        /// object key, and the desired user object to store as the value for the key.
        /// </summary>
        /// <param name="parentNamespace">Namespace of the parent container</param>
        /// <param name="regionNameNoPrefix">The (userland) name of the region where this object is stored</param>
        /// <param name="key">Key used to store the object in the region</param>
        /// <param name="userObject">Object to store in the cache</param>
        public TaggableObjectWrapper(string parentNamespace, string regionNameNoPrefix, string key, object userObject)
        {
            _regionName = Utils.GetInternalRegionName(parentNamespace, regionNameNoPrefix);
            _key = key;
            _userObject = userObject;
            _nc = CacheFactory.GetCache(_regionName);
            _nc.SetCustomSerialization(Serialize, Deserialize);
        }

        /// <summary>Returns the user object stored by this wrapper</summary>
        public object UserObject
        {
            get
            {
                return _userObject;
            }
        }

        /// <summary>
        /// Returns the object's "ID" -- its SYDAVAN object key, in fact. The [SydavanIndex] tells
        /// the API that the property is tagged and an index should be built to support querying against it.
        /// </summary>
        [SydavanIndex]
        public string ObjectKey
        {
            get
            {
                return _key;
            }
        }

        /// <summary>
        /// [ITaggable.TagHolder] Holds the tags associated with the object. The [SydavanIndex] indicates to SYDAVAN
        /// that the object needs to be indexed with any tag-related metadata so it can be queried against.
        /// </summary>
        [SydavanIndex]
        SparseBitmap ITaggable.TagHolder { get; set; }

        /// <summary>[ITaggable.NamedCache] Return the NamedCache instance associated with this object.</summary>
        NamedCache ITaggable.NamedCache
        {
            get
            {
                if (null == _nc)
                {
                    _nc = CacheFactory.GetCache(_regionName);
                    _nc.SetCustomSerialization(Serialize, Deserialize);
                }
                return _nc;
            }
        }

        /// <summary>Serialization function used by the wrapper's named cache.</summary>
        protected static void Serialize(Stream stream, object obj)
        {
            new NetDataContractSerializer().WriteObject(stream, obj);
        }

        /// <summary>Deserialization function used by the wrapper's named cache.</summary>
        protected static object Deserialize(Stream stream)
        {
            return new NetDataContractSerializer().ReadObject(stream);
        }
    }
} // namespace Sydavan.Compat.WSAF

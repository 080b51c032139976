using System;
namespace Sydavan.Client
{
    /// <summary>
    /// DataAccessor class that uses Byte[] for Keys.
    /// </summary>
    internal class ByteKeyDataAccessor : DataAccessor
    {
        /// <summary>
        /// Encapsulates byte[] key for this object.
        /// </summary>
        /// <param name="key">Byte[] key.</param>
        /// <param name="lockWhenReading">True, if reading this from cache should aquire a write lock to prevent other writes.</param>
        internal ByteKeyDataAccessor(byte[] key, bool lockWhenReading) : base( new StateServerKey(key, null), lockWhenReading) {}
        /// <summary>
        /// Encapsulates byte[] key for this object
        /// </summary>
        /// <param name="key">Byte[] key.</param>
        /// <param name="appId">Application Namespace to use for this key.</param>
        /// <param name="lockWhenReading">True, if reading this from cache should aquire a write lock to prevent other writes.</param>
        internal ByteKeyDataAccessor(byte[] key, uint appId, bool lockWhenReading) : base(new StateServerKey(appId, key, null), lockWhenReading) {}
    }
}

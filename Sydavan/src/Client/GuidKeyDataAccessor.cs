using System;
namespace Sydavan.Client
{
    /// <summary>
    /// Uses System.Guid type for Keys.
    /// </summary>
    internal class GuidKeyDataAccessor : DataAccessor
    {
        /// <summary>
        /// Genarate internal key for SYDAVAN for specified System.Guid key. Application Namespace must be specified for System.Guid keys.
        /// </summary>
        /// <param name="key">Key to use.</param>
        /// <param name="appId">Application Namespace namespace to use for the Key.</param>
        /// <param name="lockWhenReading">True, if reading this from cache should aquire a write lock to prevent other writes.</param>
        internal GuidKeyDataAccessor(Guid key, uint appId, bool lockWhenReading) : base(new StateServerKey(appId, key.ToByteArray(), key.ToString()), lockWhenReading) {}
    }
}

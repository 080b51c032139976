using System.Security;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// DataCacheSecurity
    /// </summary>
    public class DataCacheSecurity
    {
        /// <summary>
        /// DataCacheSecurity.
        /// </summary>
        public DataCacheSecurity()
        {
        }

        /// <summary>
        /// DataCacheSecurity.
        /// </summary>
        /// <param name="authorizationToken">authorizationToken.</param>
        public DataCacheSecurity(SecureString authorizationToken)
        {
        }

        /// <summary>
        /// DataCacheSecurity.
        /// </summary>
        /// <param name="securityMode">securityMode.</param>
        /// <param name="protectionLevel">protectionLevel.</param>
        public DataCacheSecurity(DataCacheSecurityMode securityMode, DataCacheProtectionLevel protectionLevel)
        {
        }

        /// <summary>
        /// DataCacheSecurity.
        /// </summary>
        /// <param name="authorizationToken">authorizationToken.</param>
        /// <param name="sslEnabled">sslEnabled.</param>
        public DataCacheSecurity(SecureString authorizationToken, bool sslEnabled)
        {
        }

        /// <summary>
        /// ProtectionLevel.
        /// </summary>
        public DataCacheProtectionLevel ProtectionLevel
        {
            get { return DataCacheProtectionLevel.None; }
        }

        /// <summary>
        /// SecurityMode.
        /// </summary>
        public DataCacheSecurityMode SecurityMode
        {
            get { return DataCacheSecurityMode.None; }
        }
    }
}

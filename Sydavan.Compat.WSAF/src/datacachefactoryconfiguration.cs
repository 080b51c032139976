/*
 * Holds client configuration as plain auto-properties with no validation. Neither constructor
 * stores anything, so a new instance starts with zero timeouts and counts, false flags and null
 * references. Clone returns a copy whose transport settings are independent of the original.
 */
using System;
using System.Collections.Generic;
using Sydavan;

namespace Sydavan.Compat.WSAF
{
    public class DataCacheFactoryConfiguration : ICloneable
    {
        /// <summary>
        /// The clientName argument of the other constructor is not stored either.
        /// </summary>
        public DataCacheFactoryConfiguration()
        {
        }

        /// <param name="clientName">clientName.</param>
        public DataCacheFactoryConfiguration(string clientName)
        {
        }

        public TimeSpan ChannelOpenTimeout { get; set; }

        public DataCacheServiceAccountType DataCacheServiceAccountType { get; set; }

        public bool IsCompressionEnabled { get; set; }

        public DataCacheLocalCacheProperties LocalCacheProperties { get; set; }

        public int MaxConnectionsToServer { get; set; }

        public DataCacheNotificationProperties NotificationProperties { get; set; }

        public TimeSpan RequestTimeout { get; set; }

        public DataCacheSecurity SecurityProperties { get; set; }

        public IEnumerable<DataCacheServerEndpoint> Servers { get; set; }

        public DataCacheTransportProperties TransportProperties { get; set; }

        public object Clone()
        {
            // MemberwiseClone copies references, so LocalCacheProperties, SecurityProperties,
            // NotificationProperties and Servers stay shared with the original.
            DataCacheFactoryConfiguration clone = (DataCacheFactoryConfiguration)this.MemberwiseClone();
            if (clone.TransportProperties != null)
            {
                // Only TransportProperties is cloned again, so changing its values on the copy
                // leaves the original's unchanged; a null value stays null.
                clone.TransportProperties = (DataCacheTransportProperties)clone.TransportProperties.Clone();
            }

            return clone;
        }
    }
}

using System;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// Distributed cache notification parameters.
    /// </summary>
    public class DataCacheNotificationProperties
    {
        /// <summary>
        /// DataCacheNotificationProperties.
        /// </summary>
        /// <param name="maxQueueLength">MaxQueueLength.</param>
        /// <param name="pollInterval">PollInterval.</param>
        public DataCacheNotificationProperties(long maxQueueLength, TimeSpan pollInterval)
        {
        }

        /// <summary>
        /// MaxQueueLength.
        /// </summary>
        public long MaxQueueLength
        {
            get { return -1; }
        }

        /// <summary>
        /// PollInterval
        /// </summary>
        public TimeSpan PollInterval
        {
            get { return TimeSpan.MinValue; }
        }
    }
}

/*
 * Holds transport settings as plain auto-properties with no validation, each starting at zero.
 */
using System;

namespace Sydavan.Compat.WSAF
{
    public class DataCacheTransportProperties : ICloneable
    {
        public DataCacheTransportProperties()
        {
        }
        public TimeSpan ChannelInitializationTimeout { get; set; }
        public Int32 ConnectionBufferSize { get; set; }
        public Int64 MaxBufferPoolSize { get; set; }
        public Int32 MaxBufferSize { get; set; }
        public TimeSpan MaxOutputDelay { get; set; }
        public TimeSpan ReceiveTimeout { get; set; }

        public object Clone()
        {
            // Every property is a value type, so this shallow copy is fully independent of the
            // original.
            return this.MemberwiseClone();
        }
    }
}

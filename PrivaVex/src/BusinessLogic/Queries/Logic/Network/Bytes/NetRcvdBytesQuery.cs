/*
 * Reports received network traffic as one value: the Int64 count is divided by 1024d, keeping
 * fractions through double division, and the speed base then divides by the interval's seconds
 * part.
 */
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic.Network.Bytes
{
    [Query("netrcvdbytes")]
    internal class NetRcvdBytesQuery : ScalarSpeedMetricsQueryBase
    {
        public NetRcvdBytesQuery(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected override string MetricsName => "compute.googleapis.com/instance/network/received_bytes_count";

        protected override double GetDeltaValue(Metric metric)
        {
            return metric.Value.Int64Value / 1024d;
        }
    }
}

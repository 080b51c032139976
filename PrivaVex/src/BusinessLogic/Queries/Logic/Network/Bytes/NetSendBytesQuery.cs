/*
 * Reports sent network traffic as one value: the Int64 count of the first sample is divided by
 * 1024d, keeping fractions through double division, and the speed base then divides by the
 * interval's seconds part.
 */
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Queries.Logic;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic.Network.Bytes
{
    [Query("netsendbytes")]
    internal class NetSendBytesQuery : ScalarSpeedMetricsQueryBase
    {
        public NetSendBytesQuery(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected override string MetricsName => "compute.googleapis.com/instance/network/sent_bytes_count";

        protected override double GetDeltaValue(Metric metric)
        {
            return metric.Value.Int64Value / 1024d;
        }
    }
}

/*
 * Reports received packets as one value: the raw Int64 count of the first sample is passed
 * unscaled, and the speed base divides it by the seconds part of that sample's interval.
 */
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Queries.Logic;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic.Network.Packets
{
    [Query("netrcvdpackets")]
    internal class NetRcvdPacketsQuery : ScalarSpeedMetricsQueryBase
    {
        public NetRcvdPacketsQuery(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected override string MetricsName => "compute.googleapis.com/instance/network/received_packets_count";

        protected override double GetDeltaValue(Metric metric)
        {
            return metric.Value.Int64Value;
        }
    }
}

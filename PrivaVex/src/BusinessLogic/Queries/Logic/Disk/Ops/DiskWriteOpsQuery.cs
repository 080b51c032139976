/*
 * Reads the disk write-operations metric per device, naming entries by the device_name label; the
 * raw Int64 count goes to the speed base, which divides it by the seconds part of the sample
 * interval to give a rate.
 */
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Queries.Logic;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic.Disk.Ops
{
    [Query("diskwriteops")]
    internal class DiskWriteOpsQuery : DevicesSpeedMetricQueryBase
    {
        public DiskWriteOpsQuery(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }


        protected override string GetDeviceName(Metric metric)
        {
            return metric.Labels["device_name"];
        }

        protected override double GetDelta(Metric metric)
        {
            return metric.Value.Int64Value;
        }

        protected override string MetricsName => "compute.googleapis.com/instance/disk/write_ops_count";
    }
}

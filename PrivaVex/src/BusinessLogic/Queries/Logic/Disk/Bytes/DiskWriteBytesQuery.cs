/*
 * Reads the disk write-bytes metric per device, naming each entry by its device_name label and
 * passing the raw Int64 count to the kilo base, which divides by 1024, so 1048576 bytes becomes
 * 1024.
 */
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Queries.Logic;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic.Disk.Bytes
{
    [Query("diskwritebytes")]
    internal class DiskWriteBytesQuery : DevicesKiloSpeedMetricQueryBase
    {
        public DiskWriteBytesQuery(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected override string GetDeviceName(Metric metric)
        {
            return metric.Labels["device_name"];
        }

        protected override double GetDeltaValue(Metric metric)
        {
            return metric.Value.Int64Value;
        }

        protected override string MetricsName => "compute.googleapis.com/instance/disk/write_bytes_count";
    }
}

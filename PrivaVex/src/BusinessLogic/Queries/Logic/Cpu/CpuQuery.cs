/*
 * Reads the instance CPU utilization metric; the double base scales the first sample by 100, so a
 * fraction of 0.25 is reported as 25.
 */
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Queries.Logic;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic.Cpu
{
    [Query("cpu")]
    internal class CpuQuery : DoubleMetricsQueryBase
    {
        public CpuQuery(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected override string MetricsName => "compute.googleapis.com/instance/cpu/utilization";
    }
}

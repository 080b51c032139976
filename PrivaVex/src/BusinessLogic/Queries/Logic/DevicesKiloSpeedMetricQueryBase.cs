/*
 * Reports each device's raw delta from a sample divided by 1024, so 2048 becomes 2; unlike the
 * speed base, it does not divide by the interval length.
 */
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic
{
    internal abstract class DevicesKiloSpeedMetricQueryBase : DevicesMetricQueryBase
    {
        protected DevicesKiloSpeedMetricQueryBase(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected abstract double GetDeltaValue(Metric metric);

        protected override double GetValue(Metric metric)
        {
            return GetDeltaValue(metric) / 1024;
        }
    }
}

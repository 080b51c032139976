/*
 * Derives a per-device rate by dividing the subclass's delta by the seconds part of the sample
 * interval's length, EndTime minus StartTime. Subclasses supply only the delta and the device
 * name.
 */
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic
{
    internal abstract class DevicesSpeedMetricQueryBase : DevicesMetricQueryBase
    {
        protected DevicesSpeedMetricQueryBase(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected abstract double GetDelta(Metric metric);

        protected override double GetValue(Metric metric)
        {
            var timeDifferenceInSeconds = (metric.Interval.EndTime - metric.Interval.StartTime).Seconds;
            return GetDelta(metric) / timeDifferenceInSeconds;
        }
    }
}

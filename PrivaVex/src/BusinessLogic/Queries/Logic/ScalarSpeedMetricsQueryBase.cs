/*
 * Divides a subclass's delta for the sample by the seconds part of its interval length, EndTime
 * minus StartTime, giving the single value the scalar base reports.
 */
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic
{
    internal abstract class ScalarSpeedMetricsQueryBase : ScalarMetricsQueryBase<double>
    {
        protected ScalarSpeedMetricsQueryBase(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }
        
        protected abstract double GetDeltaValue(Metric metric);

        protected override double GetValue(Metric metric)
        {
            var timeDifferenceInSeconds = (metric.Interval.EndTime - metric.Interval.StartTime).Seconds;
            return GetDeltaValue(metric) / timeDifferenceInSeconds;
        }
    }
}

/*
 * Scales a metric's double value by 100, turning a fraction such as 0.4 into 40 for the single
 * reported value.
 */
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic
{
    internal abstract class DoubleMetricsQueryBase : ScalarMetricsQueryBase<double>
    {
        protected DoubleMetricsQueryBase(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected override double GetValue(Metric metric)
        {
            return metric.Value.DoubleValue * 100;
        }
    }
}

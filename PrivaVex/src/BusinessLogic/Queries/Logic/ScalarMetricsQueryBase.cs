/*
 * Produces a one-element array from the first metric sample only; later samples are ignored.
 * Because Select is lazy, GetValue runs just for that first sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic
{
    internal abstract class ScalarMetricsQueryBase<T> : MetricsQueryBase
    {
        protected ScalarMetricsQueryBase(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected abstract T GetValue(Metric metric);

        protected override Array GetData(List<Metric> metrics)
        {
            return new[] { metrics.Select(GetValue).FirstOrDefault() };
        }
    }
}

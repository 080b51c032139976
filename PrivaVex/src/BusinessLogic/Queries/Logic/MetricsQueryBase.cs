/*
 * Fetches the time series named by a subclass for one VM through a MetricsService and hands the
 * returned samples to the subclass's GetData, whose array becomes the result data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrivaVex.BusinessLogic.Queries.Contracts;
using PrivaVex.BusinessLogic.Services;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic
{
    internal abstract class MetricsQueryBase : ParamQueryBase
    {
        private readonly MetricsService _metricsService;

        protected MetricsQueryBase(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
            // Each query object gets its own service, built from the connection properties the
            // base constructor has already stored.
            _metricsService = new MetricsService(ConnectionProperties);
        }

        protected override async Task PerformQuery(string vmName, Result result, CancellationToken ctsToken)
        {
            List<Metric> metrics = await _metricsService.GetMetrics(vmName, MetricsName, ctsToken);
            // A null or empty list leaves Data null, which the base Execute reports as a failed No
            // Data result rather than an empty array.
            if (metrics != null && metrics.Any())
            {
                result.Data = GetData(metrics);
            }
        }

        protected abstract Array GetData(List<Metric> metrics);

        protected abstract string MetricsName { get; }
    }
}

/*
 * Reads Cloud Monitoring time series for one instance and one metric type over the last five
 * minutes and reduces each series to its newest point plus its labels and kind. The series are
 * read fully into memory and the enumerator is disposed in finally even when reading fails.
 */
using Google.Api.Gax.ResourceNames;
using Google.Cloud.Monitoring.V3;
using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Services.ClientFactories;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Services
{
  internal class MetricsService : ServiceBase<MetricServiceClient, MetricServiceClientFactory>
  {
    public MetricsService(ConnectionProperties connectionProperties) : base(connectionProperties) {}
    internal async Task<List<Metric>> GetMetrics(string instance, string metrics, CancellationToken cancellationToken)
    {
      // Matches the metric type exactly and the instance through its instance_name label, so each
      // returned series is one label combination of that metric for that instance.
      var timeSeriesFilter = $@"metric.type = ""{metrics}"" AND metric.labels.instance_name = ""{instance}""";
      // The window starts five minutes before now and ends now; the Full view is requested so the
      // series carry their points.
      var timeSeriesAsyncList = Client.ListTimeSeriesAsync(new ListTimeSeriesRequest
                                                           {
                                                             ProjectName = new ProjectName(Project)
                                                             , Filter      = timeSeriesFilter
                                                             , Interval    = new TimeInterval
                                                                             {
                                                                               StartTime =
                                                                                 Timestamp.FromDateTimeOffset(DateTimeOffset.Now.AddMinutes(-5)),
                                                                               EndTime =
                                                                                 Timestamp.FromDateTimeOffset(DateTimeOffset.Now)
                                                                             }
                                                             , View = ListTimeSeriesRequest.Types.TimeSeriesView.Full
                                                           }).GetAsyncEnumerator(cancellationToken);
      try
      {
        // Points are ordered by interval end and the latest kept; with points ending 1, 3 and 2
        // minutes ago the one ending 1 minute ago wins. A series with no points gives null Value
        // and Interval.
        return (await timeSeriesAsyncList.ToListAsync())
              .Select(s => new
                           {
                             Value = s.Points
                                      .OrderByDescending(p => p.Interval.EndTime)
                                      .FirstOrDefault(),
                             s.Metric.Labels,
                             Kind = s.MetricKind
                           })
              .Select(s => new Metric
                           {
                             Value = s.Value?.Value,
                             Interval = s.Value?.Interval,
                             Labels = s.Labels.ToDictionary(l => l.Key, l => l.Value),
                             Type = s.Kind
                           }).ToList();
      }
      finally
      {
        await timeSeriesAsyncList.DisposeAsync();
      }
    }
  }
}

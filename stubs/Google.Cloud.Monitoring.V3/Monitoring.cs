// Stand-in for Google Cloud Monitoring (Google.Cloud.Monitoring.V3, not served): the members PrivaVex calls.
// Each project's time series are kept in memory: CreateTimeSeries writes points (as the monitoring
// agent on a VM would), ListTimeSeries reads the series that match a filter of
// `field = "value"` terms joined by AND (metric.type, metric.labels.*, resource.type, resource.labels.*)
// with their points inside the interval, newest first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Google.Api;
using Google.Api.Gax;
using Google.Api.Gax.ResourceNames;
using Google.Protobuf.WellKnownTypes;

namespace Google.Cloud.Monitoring.V3
{
    public class TimeInterval
    {
        public Timestamp StartTime { get; set; }
        public Timestamp EndTime { get; set; }
    }

    public class TypedValue
    {
        public double DoubleValue { get; set; }
        public long Int64Value { get; set; }
    }

    public class Point
    {
        public TimeInterval Interval { get; set; }
        public TypedValue Value { get; set; }
    }

    public class TimeSeries
    {
        public Metric Metric { get; set; } = new Metric();
        public MonitoredResource Resource { get; set; } = new MonitoredResource();
        public MetricDescriptor.Types.MetricKind MetricKind { get; set; }
        public MetricDescriptor.Types.ValueType ValueType { get; set; }
        public List<Point> Points { get; set; } = new List<Point>();
    }

    public class ListTimeSeriesResponse
    {
        public List<TimeSeries> TimeSeries { get; set; } = new List<TimeSeries>();
    }

    public class ListTimeSeriesRequest
    {
        public ProjectName ProjectName { get; set; }
        public string Filter { get; set; }
        public TimeInterval Interval { get; set; }
        public Types.TimeSeriesView View { get; set; }

        public static class Types
        {
            public enum TimeSeriesView
            {
                Full = 0,
                Headers = 1,
            }
        }
    }

    public sealed class MetricServiceClientBuilder
    {
        public string CredentialsPath { get; set; }
        public string JsonCredentials { get; set; }

        /// <summary>
        /// Build ignores CredentialsPath and JsonCredentials, while the library's builder loads
        /// credentials from them.
        /// </summary>
        public MetricServiceClient Build() => new MetricServiceClient();
    }

    public class MetricServiceClient
    {
        private static readonly Dictionary<string, List<TimeSeries>> Projects = new Dictionary<string, List<TimeSeries>>();
        private static readonly Regex Term = new Regex("^\\s*([\\w.]+)\\s*=\\s*\"([^\"]*)\"\\s*$");

        /// <summary>Adds points to the project's series with the same metric and resource, or starts new series.</summary>
        public virtual void CreateTimeSeries(ProjectName name, IEnumerable<TimeSeries> timeSeries)
        {
            lock (Projects)
            {
                if (!Projects.TryGetValue(name.ProjectId, out var series))
                {
                    Projects[name.ProjectId] = series = new List<TimeSeries>();
                }
                // Every point of each written series is appended, while Cloud Monitoring accepts
                // exactly one point per series in a request.
                foreach (var written in timeSeries)
                {
                    var existing = series.FirstOrDefault(s => s.Metric.Equals(written.Metric) && s.Resource.Equals(written.Resource));
                    if (existing == null)
                    {
                        series.Add(existing = new TimeSeries { Metric = written.Metric.Clone(), Resource = written.Resource.Clone(), MetricKind = written.MetricKind, ValueType = written.ValueType });
                    }
                    existing.Points.AddRange(written.Points);
                }
            }
        }

        public virtual PagedAsyncEnumerable<ListTimeSeriesResponse, TimeSeries> ListTimeSeriesAsync(ListTimeSeriesRequest request)
        {
            // request.View is not read, so a Headers request still gets points, whereas the
            // service then returns the series without their points.
            var terms = (request.Filter ?? "").Split(new[] { " AND " }, StringSplitOptions.RemoveEmptyEntries).Select(t => Term.Match(t)).ToList();
            if (terms.Any(t => !t.Success))
            {
                throw new Grpc.Core.RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.InvalidArgument, $"Could not parse filter: {request.Filter}"));
            }
            List<TimeSeries> result;
            lock (Projects)
            {
                Projects.TryGetValue(request.ProjectName.ProjectId, out var series);
                result = (series ?? new List<TimeSeries>())
                    .Where(s => terms.All(t => Field(s, t.Groups[1].Value) == t.Groups[2].Value))
                    .Select(s => new TimeSeries
                    {
                        Metric = s.Metric, Resource = s.Resource, MetricKind = s.MetricKind, ValueType = s.ValueType,
                        Points = s.Points.Where(p => p.Interval.EndTime > request.Interval.StartTime && p.Interval.EndTime <= request.Interval.EndTime)
                                         .OrderByDescending(p => p.Interval.EndTime).ToList(),
                    })
                    .Where(s => s.Points.Count > 0)
                    .ToList();
            }
            return new Pages(result);
        }

        private static string Field(TimeSeries series, string field)
        {
            if (field == "metric.type") return series.Metric.Type;
            if (field == "resource.type") return series.Resource.Type;
            if (field.StartsWith("metric.labels.")) return series.Metric.Labels.TryGetValue(field.Substring(14), out var m) ? m : null;
            if (field.StartsWith("resource.labels.")) return series.Resource.Labels.TryGetValue(field.Substring(16), out var r) ? r : null;
            return null;
        }

        private sealed class Pages : PagedAsyncEnumerable<ListTimeSeriesResponse, TimeSeries>
        {
            private readonly List<TimeSeries> items;

            internal Pages(List<TimeSeries> items) => this.items = items;

            public override IAsyncEnumerator<TimeSeries> GetAsyncEnumerator(CancellationToken cancellationToken = default) => new Enumerator(items.GetEnumerator());

            /// <summary>
            /// Each call returns the first pageSize series with no next-page token, so later pages
            /// are never reached, while the library follows page tokens to the end.
            /// </summary>
            public override Task<Page<TimeSeries>> ReadPageAsync(int pageSize, CancellationToken cancellationToken = default) =>
                Task.FromResult(new Page<TimeSeries>(items.Take(pageSize), null));
        }

        private sealed class Enumerator : IAsyncEnumerator<TimeSeries>
        {
            private List<TimeSeries>.Enumerator inner;

            internal Enumerator(List<TimeSeries>.Enumerator inner) => this.inner = inner;

            public TimeSeries Current => inner.Current;

            public ValueTask<bool> MoveNextAsync() => new ValueTask<bool>(inner.MoveNext());

            public ValueTask DisposeAsync() => default;
        }
    }
}

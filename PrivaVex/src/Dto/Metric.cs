using System.Collections.Generic;
using Google.Api;
using Google.Cloud.Monitoring.V3;

namespace PrivaVex.Dto
{
  internal class Metric
  {
    /// <summary>Latest value of the metric</summary>
    public TypedValue Value { get; set; }

    /// <summary>Interval of the latest value</summary>
    public TimeInterval Interval { get; set; }

    /// <summary>Metric's labels</summary>
    public Dictionary<string, string> Labels { get; set; }

    /// <summary>Metric's kind</summary>
    public MetricDescriptor.Types.MetricKind Type { get; set; }
  }
}

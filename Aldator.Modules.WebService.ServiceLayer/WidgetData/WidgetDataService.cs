/*
 * Builds a widget's current value from its model's objects in the grid and keeps a rolling window
 * of values for each widget. GetAsync takes the datum, appends it to the stored data, trims the
 * data, writes it back and passes the datum to exporters. It then appends the datum to the history
 * when the interval allows and saves the new capture time. TakeDatum filters the objects, groups
 * them by the group-by property and folds each group with Aggregate.
 */
using System.Globalization;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Aldator.Modules.WebService.ServiceLayer.Grid;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.Widget;
using Aldator.Modules.WebService.ServiceLayer.WidgetHistoricalData;
using WidgetDataModel = Aldator.Modules.WebService.DataLayer.GridModels.WidgetData;

namespace Aldator.Modules.WebService.ServiceLayer.WidgetData
{
    public interface IWidgetDataService
    {
        Task<WidgetDataModel?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string widgetName);
    }

    /// <summary>
    /// Each read takes a new datum of the widget from the module's objects in the grid (the state
    /// property of the objects that match the where clause, aggregated per group), adds it to the
    /// widget's recent data in the grid, keeps it in the widget's history when anomaly detection
    /// asks for it, and hands it to the data exporters the widget feeds.
    /// </summary>
    public class WidgetDataService : NamedGridObjectService<WidgetDataModel>, IWidgetDataService
    {
        /// <summary>How many recent data a widget keeps for its chart.</summary>
        internal const int RecentDataPoints = 60;

        private readonly DataContext _context;
        private readonly IWidgetHistoricalDataService _history;

        public WidgetDataService(DataContext context, IWidgetHistoricalDataService history) : base(context, "__aldator_widget_data")
        {
            _context = context;
            _history = history;
        }

        /// <summary>
        /// new hides the base GetAsync, which this method calls to read the stored data.
        /// </summary>
        public new async Task<WidgetDataModel?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string widgetName)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            var entity = _context.Widgets.SingleOrDefault(w => w.DeploymentId == deployment.DeploymentId && w.WidgetName == widgetName)
                ?? throw new KeyNotFoundException($"No widget named {widgetName} exists.");
            var widget = WidgetService.ToDetails(entity);
            var conn = DeploymentGrid.Connect(deployment);
            var datum = TakeDatum(DeploymentGrid.ReadModuleObjects(conn, widget.ModelName).Select(o => o.Value), widget);

            // When nothing is stored yet, an empty data set is started under the widget name.
            var data = await base.GetAsync(userId, deploymentKey, widgetName) ?? new WidgetDataModel { Name = widgetName };
            data.Data.Add(datum);
            // Keeps the newest 60 entries: at 61 entries, RemoveRange(0, 1) drops the oldest.
            if (data.Data.Count > RecentDataPoints) data.Data.RemoveRange(0, data.Data.Count - RecentDataPoints);
            await SetAsync(userId, deploymentKey, widgetName, data);
            await DataExporter.DataExporterService.ExportAsync(_context, deployment.DeploymentId, entity.WidgetId, widgetName, conn, datum);

            // Compares Unix seconds. With a last capture at 1000 and an interval of 30, a datum at
            // 1029 is not kept, and one at 1030 is.
            if (widget.AnomalyDetectionEnabled && datum.Timestamp - entity.LastAnomalyCaptureTime >= widget.SaveAnomalyDataIntervalSec)
            {
                await _history.AppendAsync(userId, deploymentKey, widget, datum);
                // The capture time is saved only after the history append has returned.
                entity.LastAnomalyCaptureTime = datum.Timestamp;
                await _context.SaveChangesAsync();
            }
            return data;
        }

        internal static WidgetDatum TakeDatum(IEnumerable<System.Text.Json.JsonElement> objects, WidgetDetails widget)
        {
            var where = new WhereClause(widget.WhereClause);
            // Ordinal keys in a sorted dictionary, so groups always come out in the same order.
            var groups = new SortedDictionary<string, List<decimal>>(StringComparer.Ordinal);
            foreach (var obj in objects.Where(where.Matches))
            {
                // Without a group-by field, all matching objects fall into one group named after
                // the state field.
                string group = widget.StateField;
                if (!string.IsNullOrEmpty(widget.GroupByField))
                {
                    // An object without the group-by property goes to the group (none).
                    group = DeploymentGrid.TryGetProperty(obj, widget.GroupByField, out var g)
                        ? Convert.ToString(DeploymentGrid.ToPlainValue(g), CultureInfo.InvariantCulture) ?? "(none)"
                        : "(none)";
                }
                // The group is created before the state is checked, so a group whose objects have
                // no numeric state still appears with a value.
                if (!groups.TryGetValue(group, out var values)) groups[group] = values = new List<decimal>();
                // Only decimal values are collected, except that under Count a 0 is added so the
                // object is still counted. For example, a group of three objects with two numeric
                // states gives Count 3 and the Average of the two.
                if (DeploymentGrid.TryGetProperty(obj, widget.StateField, out var state) && DeploymentGrid.ToPlainValue(state) is decimal d)
                {
                    values.Add(d);
                }
                else if (widget.AggregateFunctionType == AggregateFunctionType.Count)
                {
                    values.Add(0);
                }
            }
            return new WidgetDatum
            {
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                Values = groups.Select(g => new WidgetDatumValue { Group = g.Key, Value = Aggregate(widget.AggregateFunctionType, g.Value) }).ToList()
            };
        }

        /// <summary>
        /// An empty group gives 0 for Average, Min and Max instead of throwing, and its Sum is also
        /// 0. Any value not matched above is treated as Max.
        /// </summary>
        private static decimal Aggregate(AggregateFunctionType function, List<decimal> values) => function switch
        {
            AggregateFunctionType.Count => values.Count,
            AggregateFunctionType.Sum => values.Sum(),
            AggregateFunctionType.Average => values.Count == 0 ? 0 : values.Average(),
            AggregateFunctionType.Min => values.Count == 0 ? 0 : values.Min(),
            _ => values.Count == 0 ? 0 : values.Max()
        };
    }
}

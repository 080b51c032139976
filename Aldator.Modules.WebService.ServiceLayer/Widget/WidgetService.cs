/*
 * Keeps a deployment's dashboard widgets as database rows and mirrors each widget's spec into the
 * grid through IWidgetGridService, keyed by widget name. Each write saves the database first and
 * then writes or removes the grid copy, so if the grid step fails, the saved row has no matching
 * grid copy. SynchronizeDatagridAsync writes grid copies from the details it is given.
 * CopyToEntity and ToDetails convert between the two shapes and store the aggregate function as
 * its int value.
 */
using System.Data;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Query;
using WidgetEntity = Aldator.Modules.WebService.DataLayer.EfClasses.Widget;

namespace Aldator.Modules.WebService.ServiceLayer.Widget
{
    /// <summary>How a widget folds the state property of the objects in one group into one value.</summary>
    public enum AggregateFunctionType { Count, Sum, Average, Min, Max }

    /// <summary>A dashboard chart: a model's state property, aggregated per group, drawn as a chart type.</summary>
    public class WidgetDetails
    {
        public string WidgetName { get; set; } = string.Empty;
        public string ModelName { get; set; } = string.Empty;
        public string StateField { get; set; } = string.Empty;
        public string? GroupByField { get; set; }
        public AggregateFunctionType AggregateFunctionType { get; set; }
        /// <summary>
        /// Defaults to line, but ToDetails turns a null stored chart type into an empty string, not
        /// back into line.
        /// </summary>
        public string ChartType { get; set; } = "line";
        /// <summary>
        /// Parsed by WhereClause when WidgetDataService takes a datum.
        /// </summary>
        public string? WhereClause { get; set; }
        public int? DisplayIndex { get; set; }
        public int? DisplayRow { get; set; }
        public int? DisplayWidth { get; set; }
        public int? RowSize { get; set; }
        public bool AIGenerated { get; set; }
        public bool AnomalyDetectionEnabled { get; set; }
        public string? AnomalyPrompt { get; set; }
        /// <summary>
        /// Unix seconds of the last datum kept in the widget's history. WidgetDataService compares
        /// it with SaveAnomalyDataIntervalSec.
        /// </summary>
        public long LastAnomalyCaptureTime { get; set; }
        public int MaxAnomalyDataPoints { get; set; }
        /// <summary>
        /// The least number of seconds between two history entries. A value of 0 keeps every datum
        /// taken while anomaly detection is on.
        /// </summary>
        public int SaveAnomalyDataIntervalSec { get; set; }
        public bool RelatesToDigitalTwin { get; set; }
    }

    public interface IWidgetService
    {
        void AddNewWidget(string userId, ExternalDeploymentKey deploymentKey, WidgetDetails widget);
        Task DeleteWidget(string userId, ExternalDeploymentKey deploymentKey, string widgetName);
        WidgetDetails? GetWidget(string userId, ExternalDeploymentKey deploymentKey, string widgetName);
        IEnumerable<WidgetDetails> GetAllWidgets(string userId, ExternalDeploymentKey deploymentKey);
        Task SynchronizeDatagridAsync(string userId, ExternalDeploymentKey deploymentKey, IEnumerable<WidgetDetails> widgets);
        Task UpdateWidget(string userId, ExternalDeploymentKey deploymentKey, WidgetDetails widget);
    }

    /// <summary>The widgets of a deployment, in the database, with their specs mirrored in the grid.</summary>
    public class WidgetService : IWidgetService
    {
        private readonly DataContext _context;
        private readonly IWidgetGridService _grid;

        public WidgetService(DataContext context, IWidgetGridService grid)
        {
            _context = context;
            _grid = grid;
        }

        /// <summary>
        /// The interface makes this method synchronous, so the grid write is blocked on with
        /// GetAwaiter().GetResult(). That throws the task's own exception, not an
        /// AggregateException.
        /// </summary>
        public void AddNewWidget(string userId, ExternalDeploymentKey deploymentKey, WidgetDetails widget)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            // Names are unique per deployment, and the grid copy is keyed by the same name.
            if (_context.Widgets.Any(w => w.DeploymentId == deployment.DeploymentId && w.WidgetName == widget.WidgetName))
            {
                throw new DuplicateNameException($"A widget named {widget.WidgetName} already exists.");
            }
            var entity = new WidgetEntity { DeploymentId = deployment.DeploymentId };
            CopyToEntity(widget, entity);
            _context.Widgets.Add(entity);
            _context.SaveChanges();
            _grid.AddAsync(userId: userId, deploymentKey: deploymentKey, widgetDetails: widget).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Exporters that point at the widget are detached by setting WidgetId to null, not
        /// deleted. Both changes are saved in one SaveChangesAsync before the grid copy is removed.
        /// </summary>
        public async Task DeleteWidget(string userId, ExternalDeploymentKey deploymentKey, string widgetName)
        {
            var entity = WidgetsOf(userId, deploymentKey).SingleOrDefault(w => w.WidgetName == widgetName)
                ?? throw new KeyNotFoundException($"No widget named {widgetName} exists.");
            foreach (var exporter in _context.DataExporters.Where(e => e.WidgetId == entity.WidgetId))
            {
                exporter.WidgetId = null;
            }
            _context.Widgets.Remove(entity);
            await _context.SaveChangesAsync();
            await _grid.RemoveAsync(userId, deploymentKey, widgetName);
        }

        public WidgetDetails? GetWidget(string userId, ExternalDeploymentKey deploymentKey, string widgetName)
        {
            var entity = WidgetsOf(userId, deploymentKey).SingleOrDefault(w => w.WidgetName == widgetName);
            return entity == null ? null : ToDetails(entity);
        }

        /// <summary>
        /// Ordered by DisplayIndex, with ties broken by name.
        /// </summary>
        public IEnumerable<WidgetDetails> GetAllWidgets(string userId, ExternalDeploymentKey deploymentKey) =>
            WidgetsOf(userId, deploymentKey).OrderBy(w => w.DisplayIndex).ThenBy(w => w.WidgetName).AsEnumerable().Select(ToDetails).ToList();

        /// <summary>Puts the specs of these widgets into the grid, so that the grid holds every widget the database holds.</summary>
        public async Task SynchronizeDatagridAsync(string userId, ExternalDeploymentKey deploymentKey, IEnumerable<WidgetDetails> widgets)
        {
            // Each widget is written in turn and awaited. Nothing is removed, so grid entries
            // missing from the list stay.
            foreach (var widget in widgets)
            {
                await _grid.AddAsync(userId: userId, deploymentKey: deploymentKey, widgetDetails: widget);
            }
        }

        /// <summary>
        /// The widget is found by WidgetName, so the name itself cannot be changed here. Every
        /// field is overwritten from the details, LastAnomalyCaptureTime included.
        /// </summary>
        public async Task UpdateWidget(string userId, ExternalDeploymentKey deploymentKey, WidgetDetails widget)
        {
            var entity = WidgetsOf(userId, deploymentKey).SingleOrDefault(w => w.WidgetName == widget.WidgetName)
                ?? throw new KeyNotFoundException($"No widget named {widget.WidgetName} exists.");
            CopyToEntity(widget, entity);
            await _context.SaveChangesAsync();
            await _grid.AddAsync(userId: userId, deploymentKey: deploymentKey, widgetDetails: widget);
        }

        /// <summary>
        /// Resolves the deployment once and returns a query that has not run yet, filtered to that
        /// deployment, so callers can add filters before it executes.
        /// </summary>
        internal IQueryable<WidgetEntity> WidgetsOf(string userId, ExternalDeploymentKey deploymentKey)
        {
            int deploymentId = _context.GetDeployment(userId, deploymentKey).DeploymentId;
            return _context.Widgets.Where(w => w.DeploymentId == deploymentId);
        }

        /// <summary>
        /// Copies every stored field, while DeploymentId and WidgetId are left as they are.
        /// </summary>
        private static void CopyToEntity(WidgetDetails d, WidgetEntity e)
        {
            e.WidgetName = d.WidgetName;
            e.ModelName = d.ModelName;
            e.StateField = d.StateField;
            e.GroupByField = d.GroupByField;
            e.AggregateFunctionType = (int)d.AggregateFunctionType;
            e.ChartType = d.ChartType;
            e.WhereClause = d.WhereClause;
            e.DisplayIndex = d.DisplayIndex;
            e.DisplayRow = d.DisplayRow;
            e.DisplayWidth = d.DisplayWidth;
            e.RowSize = d.RowSize;
            e.AIGenerated = d.AIGenerated;
            e.AnomalyDetectionEnabled = d.AnomalyDetectionEnabled;
            e.AnomalyPrompt = d.AnomalyPrompt;
            e.LastAnomalyCaptureTime = d.LastAnomalyCaptureTime;
            e.MaxAnomalyDataPoints = d.MaxAnomalyDataPoints;
            e.SaveAnomalyDataIntervalSec = d.SaveAnomalyDataIntervalSec;
            e.RelatesToDigitalTwin = d.RelatesToDigitalTwin;
        }

        /// <summary>
        /// Also used by WidgetDataService to turn a widget row into details.
        /// </summary>
        internal static WidgetDetails ToDetails(WidgetEntity e) => new()
        {
            WidgetName = e.WidgetName,
            ModelName = e.ModelName,
            StateField = e.StateField,
            GroupByField = e.GroupByField,
            AggregateFunctionType = (AggregateFunctionType)e.AggregateFunctionType,
            ChartType = e.ChartType ?? string.Empty,
            WhereClause = e.WhereClause,
            DisplayIndex = e.DisplayIndex,
            DisplayRow = e.DisplayRow,
            DisplayWidth = e.DisplayWidth,
            RowSize = e.RowSize,
            AIGenerated = e.AIGenerated,
            AnomalyDetectionEnabled = e.AnomalyDetectionEnabled,
            AnomalyPrompt = e.AnomalyPrompt,
            LastAnomalyCaptureTime = e.LastAnomalyCaptureTime,
            MaxAnomalyDataPoints = e.MaxAnomalyDataPoints,
            SaveAnomalyDataIntervalSec = e.SaveAnomalyDataIntervalSec,
            RelatesToDigitalTwin = e.RelatesToDigitalTwin
        };
    }

    /// <summary>The widget specs a deployment's grid holds, by widget name.</summary>
    public interface IWidgetGridService
    {
        Task AddAsync(string userId, ExternalDeploymentKey deploymentKey, WidgetDetails widgetDetails);
        Task<WidgetDetails?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string widgetName);
        Task RemoveAsync(string userId, ExternalDeploymentKey deploymentKey, string widgetName);
    }

    public class WidgetGridService : NamedGridObjectService<WidgetDetails>, IWidgetGridService
    {
        /// <summary>
        /// Widget specs are kept under the store name passed to the base class, one entry per
        /// widget name.
        /// </summary>
        public WidgetGridService(DataContext context) : base(context, "__aldator_widgets") { }

        /// <summary>
        /// Used for both adding and updating, keyed by WidgetName.
        /// </summary>
        public Task AddAsync(string userId, ExternalDeploymentKey deploymentKey, WidgetDetails widgetDetails) =>
            SetAsync(userId, deploymentKey, widgetDetails.WidgetName, widgetDetails);
    }
}

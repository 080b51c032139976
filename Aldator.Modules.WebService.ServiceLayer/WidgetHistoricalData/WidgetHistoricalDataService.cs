/*
 * Appends one widget datum to the history stored for a user, deployment and widget, then trims the
 * history to the widget's limit. The class implements GetAsync and RemoveAsync through the
 * NamedGridObjectService base, because its own body declares neither. AppendAsync reads the
 * current history with GetAsync, or starts a new one with the widget's name and model. It adds the
 * datum, drops the oldest entries, and writes the history back with SetAsync under the same widget
 * name.
 */
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.Widget;
using HistoricalData = Aldator.Modules.WebService.DataLayer.GridModels.WidgetHistoricalData;

namespace Aldator.Modules.WebService.ServiceLayer.WidgetHistoricalData
{
    public interface IWidgetHistoricalDataService
    {
        Task<HistoricalData?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string widgetName);
        Task AppendAsync(string userId, ExternalDeploymentKey deploymentKey, WidgetDetails widget, WidgetDatum datum);
        Task RemoveAsync(string userId, ExternalDeploymentKey deploymentKey, string widgetName);
    }

    /// <summary>Keeps each widget's data over time in the deployment's grid, the newest MaxAnomalyDataPoints (all when 0).</summary>
    public class WidgetHistoricalDataService : NamedGridObjectService<HistoricalData>, IWidgetHistoricalDataService
    {
        /// <summary>
        /// The base class gets this fixed name along with the data context. The class never uses
        /// the name itself.
        /// </summary>
        public WidgetHistoricalDataService(DataContext context) : base(context, "__aldator_widget_historical_data") { }

        public async Task AppendAsync(string userId, ExternalDeploymentKey deploymentKey, WidgetDetails widget, WidgetDatum datum)
        {
            // When nothing is stored yet, a new history takes the widget's name and model name, so
            // the first append creates the record.
            var history = await GetAsync(userId, deploymentKey, widget.WidgetName)
                ?? new HistoricalData { Name = widget.WidgetName, ModelName = widget.ModelName };
            history.Data.Add(datum);
            // The datum is added before trimming, so the newest one always stays. For example,
            // with MaxAnomalyDataPoints 5 and 7 entries after the add, RemoveRange(0, 2) drops the
            // two oldest and keeps the newest 5. A limit of 0 or below never trims.
            if (widget.MaxAnomalyDataPoints > 0 && history.Data.Count > widget.MaxAnomalyDataPoints)
            {
                history.Data.RemoveRange(0, history.Data.Count - widget.MaxAnomalyDataPoints);
            }
            await SetAsync(userId, deploymentKey, widget.WidgetName, history);
        }
    }
}

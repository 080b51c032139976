/*
 * Stores data exporters as database rows tied to one deployment and runs their workers in that
 * deployment's grid through the exporter client. Every method that takes a user and a deployment
 * key resolves the deployment through GetDeployment first, directly or via Find. A user outside
 * the deployment's organization therefore gets InvalidOperationException before any row or worker
 * is touched. Start and stop call the client before they write the new Status, so a call that
 * fails leaves the stored status as it was. ExportAsync relies on that stored Status: only
 * exporters marked Running are handed a widget's new datum.
 */
using System.Data;
using Aldator.Connectors.Common;
using Aldator.Modules.Common;
using Aldator.Modules.DataExporter;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Aldator.Modules.WebService.ServiceLayer.Grid;
using Microsoft.EntityFrameworkCore;
using ExporterManager = Aldator.Modules.DataExporter.Client.DataExporterManager;
using ExporterEntity = Aldator.Modules.WebService.DataLayer.EfClasses.DataExporter;
using ParameterEntity = Aldator.Modules.WebService.DataLayer.EfClasses.DataExporterParameter;

namespace Aldator.Modules.WebService.ServiceLayer.DataExporter
{
    /// <summary>Whether a data exporter's worker runs in the grid (the value of DataExporter.Status).</summary>
    public enum DataExporterStatus { Stopped, Running }

    /// <summary>A data exporter: its name, its type (an exporter definition's name) and its settings.</summary>
    public class DataExporterDetails
    {
        public string DataExporterName { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        /// <summary>
        /// AddNewDataExporter trims each key before storing it but stores each value unchanged.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; } = new();
        /// <summary>
        /// AddNewDataExporter ignores this value and always stores Stopped. Reads fill it by
        /// casting the stored int back to the enum.
        /// </summary>
        public DataExporterStatus Status { get; set; }
    }

    public interface IDataExporterService
    {
        IEnumerable<DataExporterParameterDetails> GetDataExporterParameters(string type);
        IEnumerable<string> GetAvailableExporterTypes();
        Task AddNewDataExporter(string userId, ExternalDeploymentKey deploymentKey, DataExporterDetails dataExporter);
        Task DeleteDataExporter(string userId, ExternalDeploymentKey deploymentKey, string dataExporterName);
        DataExporterDetails GetDataExporter(string userId, ExternalDeploymentKey deploymentKey, string dataExporterName);
        IEnumerable<string> GetDataExporterNames(string userId, ExternalDeploymentKey deploymentKey);
        Task StartDataExporter(string userId, ExternalDeploymentKey deploymentKey, string dataExporterName);
        Task StopDataExporter(string userId, ExternalDeploymentKey deploymentKey, string dataExporterName);
    }

    /// <summary>
    /// Data exporters are kept in the database; starting one has the data exporter client (Aldator.Modules.DataExporter)
    /// start its worker in the deployment's grid under the exporter's name, and stopping it stops
    /// that worker. A running exporter receives the data of the deployment's widgets
    /// (of its own widget, when it names one) in its export namespace.
    /// </summary>
    public class DataExporterService : IDataExporterService
    {
        private readonly DataContext _context;

        public DataExporterService(DataContext context) { _context = context; }

        /// <summary>
        /// An unknown type yields an empty sequence rather than null, so callers can enumerate the
        /// result without a check.
        /// </summary>
        public IEnumerable<DataExporterParameterDetails> GetDataExporterParameters(string type) =>
            ExporterManager.GetDataExporterDefinitions().FirstOrDefault(d => d.Name == type)?.ParameterDetails
            ?? Enumerable.Empty<DataExporterParameterDetails>();

        public IEnumerable<string> GetAvailableExporterTypes() =>
            ExporterManager.GetDataExporterDefinitions().Select(d => d.Name).ToList();

        public async Task AddNewDataExporter(string userId, ExternalDeploymentKey deploymentKey, DataExporterDetails dataExporter)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            // Names must be unique only within one deployment; the same name may be used in
            // another deployment.
            if (_context.DataExporters.Any(e => e.DeploymentId == deployment.DeploymentId && e.DataExporterName == dataExporter.DataExporterName))
            {
                throw new DuplicateNameException($"A data exporter named {dataExporter.DataExporterName} already exists.");
            }
            // A new exporter is always stored as Stopped, whatever the caller's Status says. Its
            // worker starts only through StartDataExporter.
            var entity = new ExporterEntity
            {
                DeploymentId = deployment.DeploymentId,
                DataExporterName = dataExporter.DataExporterName,
                Type = dataExporter.Type,
                Status = (int)DataExporterStatus.Stopped
            };
            foreach (var parameter in dataExporter.Parameters)
            {
                entity.DataExporterParameters.Add(new ParameterEntity { ParameterName = parameter.Key.Trim(), Argument = parameter.Value });
            }
            _context.DataExporters.Add(entity);
            await _context.SaveChangesAsync();
        }

        public async Task DeleteDataExporter(string userId, ExternalDeploymentKey deploymentKey, string dataExporterName)
        {
            var entity = Find(userId, deploymentKey, dataExporterName);
            // A running exporter's worker is stopped first. That call saves Stopped on its own, so
            // if it throws, the row is not removed.
            if (entity.Status == (int)DataExporterStatus.Running)
            {
                await StopDataExporter(userId, deploymentKey, dataExporterName);
            }
            _context.DataExporters.Remove(entity);
            await _context.SaveChangesAsync();
        }

        public DataExporterDetails GetDataExporter(string userId, ExternalDeploymentKey deploymentKey, string dataExporterName)
        {
            var entity = Find(userId, deploymentKey, dataExporterName);
            // A null Type or Argument becomes an empty string, so callers never see null in the
            // details.
            return new DataExporterDetails
            {
                DataExporterName = entity.DataExporterName,
                Type = entity.Type ?? string.Empty,
                Status = (DataExporterStatus)entity.Status,
                Parameters = entity.DataExporterParameters.ToDictionary(p => p.ParameterName, p => p.Argument ?? string.Empty)
            };
        }

        public IEnumerable<string> GetDataExporterNames(string userId, ExternalDeploymentKey deploymentKey)
        {
            int deploymentId = _context.GetDeployment(userId, deploymentKey).DeploymentId;
            // The names are sorted alphabetically and materialized, so the query runs here and not
            // later in the caller.
            return _context.DataExporters.Where(e => e.DeploymentId == deploymentId).OrderBy(e => e.DataExporterName).Select(e => e.DataExporterName).ToList();
        }

        public async Task StartDataExporter(string userId, ExternalDeploymentKey deploymentKey, string dataExporterName)
        {
            var entity = Find(userId, deploymentKey, dataExporterName);
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            try
            {
                // The stored parameters are passed as a dictionary keyed by parameter name, with a
                // null argument sent as an empty string.
                await ExporterManager.StartExporterAsync(conn, entity.Type ?? string.Empty, entity.DataExporterName,
                    entity.DataExporterParameters.ToDictionary(p => p.ParameterName, p => p.Argument ?? string.Empty));
            }
            catch (ArgumentException ex)
            {
                // An ArgumentException from the client is rethrown as InvalidOperationException
                // with the same message. It is thrown before Status changes, so the exporter stays
                // Stopped.
                throw new InvalidOperationException(ex.Message, ex);
            }
            // The status becomes Running only after the client's start call has returned without
            // error.
            entity.Status = (int)DataExporterStatus.Running;
            await _context.SaveChangesAsync();
        }

        public async Task StopDataExporter(string userId, ExternalDeploymentKey deploymentKey, string dataExporterName)
        {
            var entity = Find(userId, deploymentKey, dataExporterName);
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            try
            {
                // A missing worker surfaces as ObjectNotFoundException and is swallowed. The row
                // can still be marked Stopped, and DeleteDataExporter can still remove it.
                await ExporterManager.StopExporterAsync(conn, entity.Type ?? string.Empty, entity.DataExporterName);
            }
            catch (Aldator.Client.ObjectNotFoundException)
            {
                // The worker is gone already.
            }
            catch (ArgumentException ex)
            {
                throw new InvalidOperationException(ex.Message, ex);
            }
            entity.Status = (int)DataExporterStatus.Stopped;
            await _context.SaveChangesAsync();
        }

        /// <summary>How soon a written row reaches the exporter's worker.</summary>
        internal static readonly TimeSpan ExportEventInterval = TimeSpan.FromSeconds(1);

        /// <summary>Hands a widget's new datum to the running exporters of the deployment that take it.</summary>
        internal static async Task ExportAsync(DataContext context, int deploymentId, int widgetId, string widgetName,
            Aldator.Client.GridConnection conn, WidgetDatum datum)
        {
            // Only exporters of this deployment that are marked Running are chosen, and only if
            // they name no widget or name this one. For example, an exporter with WidgetId 7 gets
            // data from widget 7 only, while one with a null WidgetId gets data from every widget.
            var exporters = context.DataExporters
                .Where(e => e.DeploymentId == deploymentId && e.Status == (int)DataExporterStatus.Running && (e.WidgetId == null || e.WidgetId == widgetId))
                .Select(e => e.DataExporterName).ToList();
            foreach (string name in exporters)
            {
                // The exporter's worker takes each row from its store event, so the row is written behind.
                var cache = DeploymentGrid.NamedObjects<object>(conn, "__aldator_export_data_" + Helper.RemoveWhitespaces(name));
                // Each exporter gets its own named cache. A write-behind policy with
                // ExportEventInterval is set on that cache before the add.
                var policy = cache.GetPolicyBuilder();
                policy.BackingStoreMode = Aldator.Client.BackingStoreMode.WriteBehind;
                policy.BackingStoreEventInterval = ExportEventInterval;
                // The entry is keyed by widget name, so a newer datum from the same widget
                // replaces the earlier one in that exporter's cache. If two values share a Group,
                // ToDictionary throws ArgumentException.
                await cache.AddOrUpdateAsync(widgetName, new
                {
                    Timestamp = datum.Timestamp,
                    Values = datum.Values.ToDictionary(v => v.Group, v => v.Value)
                }, policy.Build());
            }
        }

        private ExporterEntity Find(string userId, ExternalDeploymentKey deploymentKey, string dataExporterName)
        {
            int deploymentId = _context.GetDeployment(userId, deploymentKey).DeploymentId;
            // The parameters are loaded with the row because GetDataExporter and StartDataExporter
            // read them. A name that this deployment does not have raises KeyNotFoundException.
            return _context.DataExporters.Include(e => e.DataExporterParameters)
                .SingleOrDefault(e => e.DeploymentId == deploymentId && e.DataExporterName == dataExporterName)
                ?? throw new KeyNotFoundException($"No data exporter named {dataExporterName} exists.");
        }
    }
}

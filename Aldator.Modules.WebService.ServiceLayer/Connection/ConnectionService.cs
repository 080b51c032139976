/*
 * Manages a deployment's connections. Each is a row with its parameters in the web service's
 * database; a deployed one also has a connector worker in its own invocation grid and a state
 * entry in the grid's connector metadata cache. Every per-connection operation looks up the
 * deployment for the user and key, finds the row by name, acts on the grid and only then saves the
 * new status, so a grid failure leaves the stored status unchanged. Deploy and restart stop any
 * running worker before starting a new one, while enable and disable only rewrite the state entry.
 * The batch operations run the single ones over messaging connections only.
 */
using System.Data;
using System.Text.Json;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Connectors.Common;
using Aldator.Modules.Common;
using Aldator.Modules.Common.AlertProviderDefinitions;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Module;
using Microsoft.EntityFrameworkCore;
using ConnectionEntity = Aldator.Modules.WebService.DataLayer.EfClasses.Connection;

namespace Aldator.Modules.WebService.ServiceLayer.Connection
{
    public class ConnectionDetails
    {
        public string ConnectionName { get; set; } = string.Empty;
        public Dictionary<string, string> Parameters { get; set; } = new();
        public ConnectionStatus Status { get; set; }
        public string Type { get; set; } = string.Empty;
    }

    public class ConnectionSummaryItem
    {
        public string ConnectionName { get; set; } = string.Empty;
        public string? Type { get; set; }
        public ConnectionStatus Status { get; set; }
    }

    /// <summary>
    /// Each connection lands in exactly one list, chosen by its type in GetConnectionsSummary.
    /// </summary>
    public class ConnectionsSummary
    {
        public List<ConnectionSummaryItem> PersistenceConnections { get; set; } = new();
        public List<ConnectionSummaryItem> MessagingConnections { get; set; } = new();
        public List<ConnectionSummaryItem> AlertConnections { get; set; } = new();
    }

    public interface IConnectionService
    {
        ConnectionsSummary? GetConnectionsSummary(string userId, ExternalDeploymentKey deploymentKey);
        Task AddNewConnection(string userId, ExternalDeploymentKey deploymentKey, ConnectionDetails connection);
        Task AddNewConnection(DataLayer.EfClasses.Deployment deployment, ConnectionDetails connection);
        ConnectionDetails GetConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName);
        Task DeleteConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName);
        Task<IEnumerable<string>> DeployAllConnections(string userId, ExternalDeploymentKey deploymentKey);
        Task<IEnumerable<string>> DisableAllConnections(string userId, ExternalDeploymentKey deploymentKey);
        Task<IEnumerable<string>> EnableAllConnections(string userId, ExternalDeploymentKey deploymentKey);
        Task<IEnumerable<string>> RestartAllConnections(string userId, ExternalDeploymentKey deploymentKey);
        Task DeployConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName);
        Task DisableConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName);
        Task EnableConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName);
        Task RestartConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName);
        IEnumerable<string> GetConnectionNames(string userId, ExternalDeploymentKey deploymentKey);
        DataLayer.EfClasses.Deployment GetDeploymentWithConnectionEntities(string userId, ExternalDeploymentKey deploymentKey);
    }

    /// <summary>Registered by Startup; connector state is read and changed through IConnectionService.</summary>
    public interface IConnectionMetadataService { }

    public class ConnectionMetadataService : IConnectionMetadataService { }

    /// <summary>
    /// Messaging connections: kept with the deployment; deploying one has the grid run its connector's worker
    /// (preinstalled as Aldator.Connectors.{type}) in the invocation grid named after the connector, with the
    /// connection's parameters as its startup parameters. Enabling and disabling set the connector's state object,
    /// which the connector reads.
    /// </summary>
    public class ConnectionService : IConnectionService
    {
        private readonly DataContext _context;

        public ConnectionService(DataContext context)
        {
            _context = context;
        }

        public ConnectionsSummary? GetConnectionsSummary(string userId, ExternalDeploymentKey deploymentKey)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            // Rows are sorted by name, so each list of the summary is in name order.
            var connections = _context.Connections.Where(c => c.DeploymentId == deployment.DeploymentId).OrderBy(c => c.ConnectionName).ToList();
            // A deployment with no connections yields null rather than an empty summary.
            if (connections.Count == 0) return null;
            var summary = new ConnectionsSummary();
            foreach (var c in connections)
            {
                // Persistence types are tested first, then alert types. Any other type, including
                // one neither check recognises, counts as messaging.
                var item = new ConnectionSummaryItem { ConnectionName = c.ConnectionName, Type = c.Type, Status = c.Status };
                (PersistenceProviderStatics.IsPersistenceProvider(c.Type!) ? summary.PersistenceConnections
                    : AlertProviderStatics.IsAlertProvider(c.Type!) ? summary.AlertConnections : summary.MessagingConnections).Add(item);
            }
            return summary;
        }

        public Task AddNewConnection(string userId, ExternalDeploymentKey deploymentKey, ConnectionDetails connection) =>
            AddNewConnection(_context.GetDeployment(userId, deploymentKey), connection);

        public async Task AddNewConnection(DataLayer.EfClasses.Deployment deployment, ConnectionDetails connection)
        {
            // Names are unique per deployment; a clash throws DuplicateNameException before
            // anything is written.
            if (_context.Connections.Any(c => c.DeploymentId == deployment.DeploymentId && c.ConnectionName == connection.ConnectionName))
                throw new DuplicateNameException($"A connection named {connection.ConnectionName} already exists.");
            var entity = new ConnectionEntity
            {
                DeploymentId = deployment.DeploymentId, ConnectionName = connection.ConnectionName, Type = connection.Type, Status = ConnectionStatus.Disabled,
                ConnectionParameters = connection.Parameters.Select(p => new ConnectionParameter { ParameterName = p.Key, Argument = p.Value }).ToList()
            };
            // The row is saved as Disabled first and switched to Deployed only after the worker
            // has started, so a failed start leaves a disabled row behind.
            _context.Connections.Add(entity);
            _context.SaveChanges();
            if (connection.Status == ConnectionStatus.Deployed)
            {
                await StartAsync(GridAccess.Connect(deployment), entity);
                entity.Status = ConnectionStatus.Deployed;
                _context.SaveChanges();
            }
        }

        public ConnectionDetails GetConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName)
        {
            // Find throws KeyNotFoundException for an unknown name. A null stored argument is
            // returned as an empty string, and so is a null type.
            var c = Find(_context.GetDeployment(userId, deploymentKey), connectionName);
            return new ConnectionDetails
            {
                ConnectionName = c.ConnectionName, Type = c.Type ?? string.Empty, Status = c.Status,
                Parameters = c.ConnectionParameters.ToDictionary(p => p.ParameterName, p => p.Argument ?? string.Empty)
            };
        }

        public async Task DeleteConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName)
        {
            // The worker is stopped and its state entry removed before the row is deleted, so a
            // failure in the grid leaves the row in place for another attempt.
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var c = Find(deployment, connectionName);
            ModuleService.StopIG(grid, IgName(c));
            await StateCache(grid).RemoveAsync(IgName(c));
            _context.Connections.Remove(c);
            _context.SaveChanges();
        }

        public async Task DeployConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var c = Find(deployment, connectionName);
            // Stopping first lets deploy also act as redeploy. StartAsync then writes a fresh
            // Enabled state, so deploying a disabled connection also enables it.
            ModuleService.StopIG(grid, IgName(c));
            await StartAsync(grid, c);
            c.Status = ConnectionStatus.Deployed;
            _context.SaveChanges();
        }

        public async Task RestartConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var c = Find(deployment, connectionName);
            // Only deployed connections restart. The restart rewrites the state entry as Enabled,
            // while the stored status stays Deployed.
            if (c.Status != ConnectionStatus.Deployed) throw new InvalidOperationException($"The connection {connectionName} is not deployed.");
            ModuleService.StopIG(grid, IgName(c));
            await StartAsync(grid, c);
        }

        /// <summary>
        /// Disable and enable differ only in the command applied to the state entry and the status
        /// stored afterwards.
        /// </summary>
        public Task DisableConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName) =>
            SetStateAsync(userId, deploymentKey, connectionName, ConnectorControlCommand.Suspend, ConnectionStatus.Disabled);

        public Task EnableConnection(string userId, ExternalDeploymentKey deploymentKey, string connectionName) =>
            SetStateAsync(userId, deploymentKey, connectionName, ConnectorControlCommand.Resume, ConnectionStatus.Deployed);

        /// <summary>
        /// Only messaging connections are included, and ModuleBatch's result is returned as is.
        /// </summary>
        public Task<IEnumerable<string>> DeployAllConnections(string userId, ExternalDeploymentKey deploymentKey) =>
            ModuleBatch.RunAsync(MessagingNames(userId, deploymentKey), name => DeployConnection(userId, deploymentKey, name));

        public Task<IEnumerable<string>> DisableAllConnections(string userId, ExternalDeploymentKey deploymentKey) =>
            ModuleBatch.RunAsync(MessagingNames(userId, deploymentKey), name => DisableConnection(userId, deploymentKey, name));

        public Task<IEnumerable<string>> EnableAllConnections(string userId, ExternalDeploymentKey deploymentKey) =>
            ModuleBatch.RunAsync(MessagingNames(userId, deploymentKey), name => EnableConnection(userId, deploymentKey, name));

        /// <summary>
        /// The names are filtered to connections stored as Deployed before the batch starts, since
        /// RestartConnection would throw for the others.
        /// </summary>
        public Task<IEnumerable<string>> RestartAllConnections(string userId, ExternalDeploymentKey deploymentKey) =>
            ModuleBatch.RunAsync(MessagingNames(userId, deploymentKey).Where(n => GetConnection(userId, deploymentKey, n).Status == ConnectionStatus.Deployed).ToList(),
                name => RestartConnection(userId, deploymentKey, name));

        public IEnumerable<string> GetConnectionNames(string userId, ExternalDeploymentKey deploymentKey)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            return _context.Connections.Where(c => c.DeploymentId == deployment.DeploymentId).OrderBy(c => c.ConnectionName).Select(c => c.ConnectionName).ToList();
        }

        public DataLayer.EfClasses.Deployment GetDeploymentWithConnectionEntities(string userId, ExternalDeploymentKey deploymentKey)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            // Loads the deployment's connections and their parameters into the tracked deployment,
            // so the returned object carries them.
            _context.Entry(deployment).Collection(d => d.Connections).Query().Include(c => c.ConnectionParameters).Load();
            return deployment;
        }

        /// <summary>
        /// Each name costs a separate GetConnection call, which looks up the deployment and the
        /// connection again.
        /// </summary>
        private List<string> MessagingNames(string userId, ExternalDeploymentKey deploymentKey) =>
            GetConnectionNames(userId, deploymentKey).Where(n =>
            {
                var type = GetConnection(userId, deploymentKey, n).Type;
                return !PersistenceProviderStatics.IsPersistenceProvider(type) && !AlertProviderStatics.IsAlertProvider(type);
            }).ToList();

        private ConnectionEntity Find(DataLayer.EfClasses.Deployment deployment, string name) =>
            _context.Connections.Include(c => c.ConnectionParameters).SingleOrDefault(c => c.DeploymentId == deployment.DeploymentId && c.ConnectionName == name)
            ?? throw new KeyNotFoundException($"There is no connection named {name}.");

        private static ConnectionType TypeOf(ConnectionEntity c) => ConnectionType.Undefined.FromUiFriendlyString(c.Type ?? string.Empty);

        /// <summary>
        /// The same name keys both the invocation grid that is stopped and started and the
        /// connector's state entry. Renaming a connection or changing its type therefore changes
        /// both keys.
        /// </summary>
        private static string IgName(ConnectionEntity c) => Helper.CreateConnectorIGName(c.ConnectionName, TypeOf(c).ToString());

        /// <summary>
        /// A new cache handle is built on each call, over the connector metadata namespace, with
        /// entries stored as camel-case JSON.
        /// </summary>
        private static Cache<string, ConnectorMetadata> StateCache(GridConnection grid) =>
            new CacheBuilder<string, ConnectorMetadata>(ConnectorConstants.ConnectorMetadataNamespace, grid)
                .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<ConnectorMetadata>).Build();

        /// <summary>
        /// The state entry is written as Enabled before the worker is started, so it already exists
        /// when the worker runs. The parameters travel as a UTF-8 JSON object mapping names to
        /// arguments. For a type X, the worker is Aldator.Connectors.X.exe from
        /// Aldator.Connectors.X, in the invocation grid named by IgName.
        /// </summary>
        private static async Task StartAsync(GridConnection grid, ConnectionEntity c)
        {
            var type = TypeOf(c).ToString();
            await StateCache(grid).AddOrUpdateAsync(IgName(c), new ConnectorMetadata { Id = c.ConnectionName, ConnectorState = ConnectorState.Enabled });
            var parameters = JsonSerializer.SerializeToUtf8Bytes(c.ConnectionParameters.ToDictionary(p => p.ParameterName, p => p.Argument));
            InvocationGridManager.StartPreinstalledIG(grid, IgName(c), $"Aldator.Connectors.{type}.exe", "", $"Aldator.Connectors.{type}", parameters);
        }

        /// <summary>
        /// Throws InvalidOperationException when the state entry cannot be read, as happens before
        /// StartAsync first writes it. The command changes the entry read from the grid, which is
        /// written back before the stored status changes.
        /// </summary>
        private async Task SetStateAsync(string userId, ExternalDeploymentKey deploymentKey, string connectionName, ConnectorControlCommand command, ConnectionStatus status)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var c = Find(deployment, connectionName);
            var states = StateCache(grid);
            var read = await states.ReadAsync(IgName(c));
            if (read.Result != ServerResult.Retrieved) throw new InvalidOperationException($"The connection {connectionName} has not been deployed.");
            ConnectorMetadata.ModifyConnectorState(command, read.Value);
            await states.UpdateAsync(IgName(c), read.Value);
            c.Status = status;
            _context.SaveChanges();
        }
    }
}

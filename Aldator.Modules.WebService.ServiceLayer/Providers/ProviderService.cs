/*
 * Registers persistence and alert provider connections for a deployment in two places: a
 * connection row with its parameters in the database, and a settings definition plus a directory
 * entry in the deployment's grid. Adding rejects a name already used in the deployment, rewrites
 * the type to the casing of the available-provider lists, writes to the grid and only then saves
 * the row. Deleting clears the grid entries before removing the row, and DeployAllProviders
 * rewrites the grid from the saved rows. Every directory change goes through UpdateDirectoryAsync,
 * which keeps one list per provider kind.
 */
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text.Json.Nodes;
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.Common.AlertProviderDefinitions;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Connection;
using Microsoft.EntityFrameworkCore;
using ConnectionEntity = Aldator.Modules.WebService.DataLayer.EfClasses.Connection;

namespace Aldator.Modules.WebService.ServiceLayer.Providers
{
    public interface IProviderService
    {
        bool IsPersistenceProviderByType(string type);
        bool IsAlertProviderByType(string type);
        Task AddProviderAsync(string userId, ExternalDeploymentKey deploymentKey, ConnectionDetails provider);
        ConnectionEntity? GetProviderByName(string userId, ExternalDeploymentKey deploymentKey, string name);
        Task DeleteProviderAsync(string userId, ExternalDeploymentKey deploymentKey, ConnectionEntity provider);
        Task DeployAllProviders(string userId, ExternalDeploymentKey deploymentKey);
    }

    /// <summary>
    /// Persistence and alert providers: kept as the deployment's connections, and in the grid where the module hosts
    /// look them up (the provider directory: name and type; the definitions: the settings as JSON under the name).
    /// </summary>
    public class ProviderService : IProviderService
    {
        private readonly DataContext _context;

        public ProviderService(DataContext context)
        {
            _context = context;
        }

        public bool IsPersistenceProviderByType(string type) => PersistenceProviderStatics.IsPersistenceProvider(type);

        public bool IsAlertProviderByType(string type) => AlertProviderStatics.IsAlertProvider(type);

        /// <summary>
        /// The grid is written before the row is saved, so a grid write that throws leaves no
        /// connection row behind.
        /// </summary>
        public async Task AddProviderAsync(string userId, ExternalDeploymentKey deploymentKey, ConnectionDetails provider)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            // Names are unique per deployment; a taken name throws DuplicateNameException before
            // anything is written.
            if (_context.Connections.Any(c => c.DeploymentId == deployment.DeploymentId && c.ConnectionName == provider.ConnectionName))
                throw new DuplicateNameException($"A connection named {provider.ConnectionName} already exists.");
            // First throws InvalidOperationException when the type matches no available
            // persistence or alert type. Otherwise the caller's spelling is replaced by the list's
            // own, so an all-lowercase type takes the list's casing, and that spelling is both
            // written to the grid and stored.
            provider.Type = PersistenceProviderStatics.GetAvailableProviders().Concat(AlertProviderStatics.GetAvailableProviders())
                .First(t => string.Equals(t, provider.Type, StringComparison.OrdinalIgnoreCase));
            await WriteToGridAsync(grid, provider.ConnectionName, provider.Type, provider.Parameters!);

            // Stored as Deployed because the grid write above has already succeeded; each
            // parameter becomes a child row.
            _context.Connections.Add(new ConnectionEntity
            {
                DeploymentId = deployment.DeploymentId, ConnectionName = provider.ConnectionName, Type = provider.Type, Status = ConnectionStatus.Deployed,
                ConnectionParameters = provider.Parameters.Select(p => new ConnectionParameter { ParameterName = p.Key, Argument = p.Value }).ToList()
            });
            _context.SaveChanges();
        }

        public ConnectionEntity? GetProviderByName(string userId, ExternalDeploymentKey deploymentKey, string name)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            var connection = _context.Connections.SingleOrDefault(c => c.DeploymentId == deployment.DeploymentId && c.ConnectionName == name);
            // Returns null both when no connection has that name and when one does but its type is
            // neither a persistence nor an alert provider. SingleOrDefault relies on
            // AddProviderAsync keeping names unique per deployment.
            return connection != null && (IsPersistenceProviderByType(connection.Type!) || IsAlertProviderByType(connection.Type!)) ? connection : null;
        }

        public async Task DeleteProviderAsync(string userId, ExternalDeploymentKey deploymentKey, ConnectionEntity provider)
        {
            var (_, grid) = _context.Open(userId, deploymentKey);
            // Any type that is not a persistence provider is treated as an alert provider, here
            // and in WriteToGridAsync.
            var kind = IsPersistenceProviderByType(provider.Type!) ? ProviderType.Persistence : ProviderType.Alerting;
            await UpdateDirectoryAsync(grid, kind, list => list.RemoveAll(p => p.Name == provider.ConnectionName));
            await ProviderDefinitions.GetCache(grid, kind).RemoveAsync(provider.ConnectionName);
            // The row is removed only after both grid removals have completed.
            _context.Connections.Remove(provider);
            _context.SaveChanges();
        }

        /// <summary>Writes the deployment's providers to its grid again as they were added (a grid that restarted has none).</summary>
        public async Task DeployAllProviders(string userId, ExternalDeploymentKey deploymentKey)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            // Include loads the parameters that ToDictionary needs, and ToList ends the database
            // query before the loop awaits grid writes. Connections of other types are skipped.
            foreach (var c in _context.Connections.Include(c => c.ConnectionParameters).Where(c => c.DeploymentId == deployment.DeploymentId).ToList())
                if (IsPersistenceProviderByType(c.Type!) || IsAlertProviderByType(c.Type!))
                    await WriteToGridAsync(grid, c.ConnectionName, c.Type!, c.ConnectionParameters.ToDictionary(p => p.ParameterName, p => p.Argument));
        }

        /// <summary>The definition (each setting as its definition class declares it) and the directory entry, where the module hosts read them.</summary>
        private async Task WriteToGridAsync(GridConnection grid, string name, string type, IDictionary<string, string?> parameters)
        {
            var kind = IsPersistenceProviderByType(type) ? ProviderType.Persistence : ProviderType.Alerting;
            var settings = kind == ProviderType.Persistence ? PersistenceProviderStatics.GetProviderDefinitionType(type) : AlertProviderStatics.GetProviderDefinitionType(type);
            var definition = new JsonObject();
            foreach (var (key, value) in parameters)
                definition[JsonNamingPolicyName(key)] = Setting(settings.GetProperty(key.Replace(" ", ""), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.PropertyType, value);
            await ProviderDefinitions.GetCache(grid, kind).AddOrUpdateAsync(name, definition.ToJsonString());
            // Removing any old entry before adding keeps redeploys from duplicating a provider in
            // the directory.
            await UpdateDirectoryAsync(grid, kind, list =>
            {
                list.RemoveAll(p => p.Name == name);
                list.Add(new ProviderDirectoryItem { Name = name, Type = type });
            });
        }

        /// <summary>A setting as the module hosts read a definition: flags and numbers as such, choices by their number; any other (or unknown) setting as text.</summary>
        private static JsonNode? Setting(Type? declared, string? value)
        {
            // Unwraps Nullable, so an int? setting is treated as int; no declared type means
            // string.
            var type = declared == null ? typeof(string) : Nullable.GetUnderlyingType(declared) ?? declared;
            if (type == typeof(bool)) return JsonValue.Create(bool.Parse(value!));
            if (type == typeof(int)) return JsonValue.Create(int.Parse(value!, CultureInfo.InvariantCulture));
            // Enum.Parse accepts the member name in any case or a number, and the member is stored
            // as its int value.
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt32(Enum.Parse(type, value!, ignoreCase: true)));
            // A null value gives a null node.
            return JsonValue.Create(value);
        }

        /// <summary>
        /// Strips spaces, then camel-cases: "Max Connections" becomes "maxConnections".
        /// </summary>
        private static string JsonNamingPolicyName(string name) => System.Text.Json.JsonNamingPolicy.CamelCase.ConvertName(name.Replace(" ", ""));

        private static async Task UpdateDirectoryAsync(GridConnection grid, ProviderType kind, Action<List<ProviderDirectoryItem>> change)
        {
            var cache = ProviderDirectory.GetCache(grid);
            var key = kind == ProviderType.Persistence ? Constants.PersistenceProviderDirectoryKey : Constants.AlertProviderDirectoryKey;
            // Each provider kind has one directory list under its own key. A missing or null value
            // starts as an empty list, which change then edits.
            var read = await cache.ReadExclusiveOrAddAsync(key, () => new List<ProviderDirectoryItem>());
            var list = read.Value ?? new List<ProviderDirectoryItem>();
            change(list);
            // When the read reports Retrieved, the list is written back with
            // UpdateAndReleaseExclusiveAsync and the read's lock token. Any other result writes it
            // with AddOrUpdateAsync.
            if (read.Result == ServerResult.Retrieved) await cache.UpdateAndReleaseExclusiveAsync(key, list, read.LockToken);
            else await cache.AddOrUpdateAsync(key, list);
        }
    }
}

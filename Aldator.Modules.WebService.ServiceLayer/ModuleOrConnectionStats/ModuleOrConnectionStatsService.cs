/*
 * Works out per-module and per-connection message counts, rates and sizes from the metrics
 * snapshots that hosts keep in the grid's metrics namespace. Each public method opens the
 * deployment and takes names from the database. It reads every snapshot once with ReadMetrics and
 * hands them to ModuleStatsAsync or ConnectionStatsAsync, which filter them by kind and name. Both
 * go through TotalsAsync, which sums the matching snapshots and derives a rate against the last
 * Sample stored under a prefixed key in SamplesNamespace. Every statistics call therefore also
 * writes to the grid, and the next call's rate depends on that write. ResetAldatorConnection
 * clears the namespace.
 */
using System.Text.Json;
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Modules.Common;
using Aldator.Modules.Common.AlertProviderDefinitions;
using Aldator.Modules.Common.Diagnostics;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Module;

namespace Aldator.Modules.WebService.ServiceLayer.ModuleOrConnectionStats
{
    public class ModuleStatistics
    {
        public string ModuleName { get; set; } = string.Empty;
        /// <summary>
        /// The number of keys in the module's own grid namespace, counted whether or not each value
        /// could be read.
        /// </summary>
        public long InstanceCount { get; set; }
        public long MessagesProcessed { get; set; }
        /// <summary>
        /// Messages per second since the previous stored reading, from TotalsAsync; it is 0 on the
        /// first reading.
        /// </summary>
        public decimal MessagesPerSecond { get; set; }
        /// <summary>Bytes per message.</summary>
        public decimal AverageMessageSize { get; set; }
        /// <summary>Bytes per instance.</summary>
        public decimal AverageSize { get; set; }
    }

    public class ConnectionStatistics
    {
        public string ConnectionName { get; set; } = string.Empty;
        public long MessagesProcessed { get; set; }
        public decimal MessagesPerSecond { get; set; }
        public decimal AverageMessageSize { get; set; }
    }

    public interface IModuleOrConnectionStatsService
    {
        Task<IEnumerable<ModuleStatistics>> GetAllModuleStatisticsAsync(string userId, ExternalDeploymentKey deploymentKey, bool twins = false);
        Task<ModuleStatistics?> GetModuleStatisticsAsync(string userId, ExternalDeploymentKey deploymentKey, string moduleName);
        Task<IEnumerable<ConnectionStatistics>> GetAllConnectionStatisticsAsync(string userId, ExternalDeploymentKey deploymentKey);
        Task<ConnectionStatistics?> GetConnectionStatisticsAsync(string userId, ExternalDeploymentKey deploymentKey, string connectionName);
        void ResetAldatorConnection(string userId, ExternalDeploymentKey deploymentKey);
    }

    /// <summary>
    /// Statistics from the metrics the module and connector hosts publish to the grid (one object per name and host).
    /// The rate is the change in the message count since the previous reading, which is kept in the grid too.
    /// </summary>
    public class ModuleOrConnectionStatsService : IModuleOrConnectionStatsService
    {
        /// <summary>
        /// The grid namespace that holds one serialized Sample per "module:" or "connection:" key.
        /// </summary>
        internal const string SamplesNamespace = "__aldator_stats_samples";
        private readonly DataContext _context;

        public ModuleOrConnectionStatsService(DataContext context)
        {
            _context = context;
        }

        public async Task<IEnumerable<ModuleStatistics>> GetAllModuleStatisticsAsync(string userId, ExternalDeploymentKey deploymentKey, bool twins = false)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            int kind = twins ? ModuleKinds.DigitalTwin : ModuleKinds.ModulePackage;
            // The database picks the names by deployment and module type. A name with no published
            // metrics still gets an entry, with zero counts.
            var names = _context.Modules.Where(m => m.DeploymentId == deployment.DeploymentId && m.ModuleType == kind).Select(m => m.Name).ToList();
            var metrics = ReadMetrics(grid);
            var result = new List<ModuleStatistics>();
            // Awaited one at a time, so the sample writes for different names happen in sequence
            // against the same metrics list.
            foreach (var name in names) result.Add(await ModuleStatsAsync(grid, metrics, name));
            return result;
        }

        public async Task<ModuleStatistics?> GetModuleStatisticsAsync(string userId, ExternalDeploymentKey deploymentKey, string moduleName)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            // The module is matched by name only, whatever its type, so this also answers for
            // twins; a name not in the deployment gives null.
            if (!_context.Modules.Any(m => m.DeploymentId == deployment.DeploymentId && m.Name == moduleName)) return null;
            return await ModuleStatsAsync(grid, ReadMetrics(grid), moduleName);
        }

        public async Task<IEnumerable<ConnectionStatistics>> GetAllConnectionStatisticsAsync(string userId, ExternalDeploymentKey deploymentKey)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            // AsEnumerable is needed because IsMessaging is a C# method. The deployment filter
            // runs in the database, and the provider filter runs in memory.
            var connections = _context.Connections.Where(c => c.DeploymentId == deployment.DeploymentId).AsEnumerable().Where(IsMessaging).ToList();
            var metrics = ReadMetrics(grid);
            var result = new List<ConnectionStatistics>();
            foreach (var c in connections) result.Add(await ConnectionStatsAsync(grid, metrics, c));
            return result;
        }

        public async Task<ConnectionStatistics?> GetConnectionStatisticsAsync(string userId, ExternalDeploymentKey deploymentKey, string connectionName)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var connection = _context.Connections.SingleOrDefault(c => c.DeploymentId == deployment.DeploymentId && c.ConnectionName == connectionName);
            // A provider connection gives null, the same as a missing name.
            return connection == null || !IsMessaging(connection) ? null : await ConnectionStatsAsync(grid, ReadMetrics(grid), connection);
        }

        /// <summary>Forgets the previous readings, so the next rates start afresh.</summary>
        public void ResetAldatorConnection(string userId, ExternalDeploymentKey deploymentKey) =>
            GridAccess.Bytes(_context.Open(userId, deploymentKey).Grid, SamplesNamespace).ClearAsync().GetAwaiter().GetResult();

        internal static List<MetricsSnapshot> ReadMetrics(GridConnection grid)
        {
            var cache = GridAccess.Bytes(grid, Constants.MetricsNamespace);
            // Each key is read synchronously, and entries that are not Retrieved, such as one
            // removed after the keys were listed, are skipped. The JSON is read with camel-case
            // names.
            return cache.ReadLocalKeys().Select(k => cache.Read(k)).Where(r => r.Result == ServerResult.Retrieved)
                .Select(r => CamelCaseJsonSerialization.Deserialize<MetricsSnapshot>(System.Text.Encoding.UTF8.GetString(r.Value))).ToList();
        }

        private static async Task<ModuleStatistics> ModuleStatsAsync(GridConnection grid, List<MetricsSnapshot> metrics, string name)
        {
            // Both module and twin metric kinds are accepted, whichever list the name came from.
            var mine = metrics.Where(m => m.Name == name && (m.Kind == "Module" || m.Kind == "DigitalTwin")).ToList();
            // The "module:" prefix keeps a module's sample apart from that of a connection with
            // the same name.
            var (messages, bytes, rate) = await TotalsAsync(grid, "module:" + name, mine);
            var objects = GridAccess.Bytes(grid, name);
            var keys = objects.ReadLocalKeys();
            long size = 0;
            // The size sums the byte length of every value that is still there. Example: three
            // instances of 100, 200 and 300 bytes give AverageSize 600 / 3 = 200.
            foreach (var k in keys)
            {
                var r = await objects.ReadAsync(k);
                if (r.Result == ServerResult.Retrieved) size += r.Value.Length;
            }
            return new ModuleStatistics
            {
                ModuleName = name, InstanceCount = keys.Count(), MessagesProcessed = messages, MessagesPerSecond = rate,
                AverageMessageSize = messages == 0 ? 0 : (decimal)bytes / messages,
                AverageSize = keys.Any() ? (decimal)size / keys.Count() : 0
            };
        }

        /// <summary>Providers are kept as connections too; they have no connector and no statistics.</summary>
        private static bool IsMessaging(DataLayer.EfClasses.Connection c) =>
            !PersistenceProviderStatics.IsPersistenceProvider(c.Type!) && !AlertProviderStatics.IsAlertProvider(c.Type!);

        private static async Task<ConnectionStatistics> ConnectionStatsAsync(GridConnection grid, List<MetricsSnapshot> metrics, DataLayer.EfClasses.Connection connection)
        {
            // A null type maps from an empty string. The enum name then feeds the derived
            // connector name.
            var type = ConnectionType.Undefined.FromUiFriendlyString(connection.Type ?? string.Empty).ToString();
            var igName = Helper.CreateConnectorIGName(connection.ConnectionName, type);
            // A connector's metrics may be published under the plain connection name or under the
            // derived name, and both are summed.
            var mine = metrics.Where(m => m.Kind == "Connector" && (m.Name == connection.ConnectionName || m.Name == igName)).ToList();
            var (messages, bytes, rate) = await TotalsAsync(grid, "connection:" + connection.ConnectionName, mine);
            return new ConnectionStatistics
            {
                ConnectionName = connection.ConnectionName, MessagesProcessed = messages, MessagesPerSecond = rate,
                AverageMessageSize = messages == 0 ? 0 : (decimal)bytes / messages
            };
        }

        /// <summary>
        /// Rate is stored so that a reading taken too soon after this one can return it unchanged.
        /// </summary>
        private record Sample(long Messages, long Bytes, DateTimeOffset At, decimal Rate);

        /// <summary>The totals over all hosts, and the rate since the previous reading (the last rate when readings come too close).</summary>
        internal static async Task<(long Messages, long Bytes, decimal Rate)> TotalsAsync(GridConnection grid, string key, List<MetricsSnapshot> snapshots)
        {
            // Sums across all hosts; an empty list gives 0 messages and 0 bytes.
            long messages = snapshots.Sum(s => s.MessagesProcessed), bytes = snapshots.Sum(s => s.BytesProcessed);
            var samples = GridAccess.Bytes(grid, SamplesNamespace);
            var read = await samples.ReadAsync(key);
            var now = DateTimeOffset.UtcNow;
            decimal rate = 0;
            if (read.Result == ServerResult.Retrieved)
            {
                var previous = JsonSerializer.Deserialize<Sample>(read.Value)!;
                var seconds = (decimal)(now - previous.At).TotalSeconds;
                // Under one second since the stored sample, the previous rate comes back and
                // nothing is written. The older sample stays as the baseline, so the next rate is
                // measured from it.
                if (seconds < 1) return (messages, bytes, previous.Rate);
                // Only messages count toward the rate. A drop in the total is clamped to 0.
                // Example: 1000 messages 10 s ago and 1500 now give 500 / 10 = 50 per second.
                rate = Math.Max(0, messages - previous.Messages) / seconds;
            }
            // This write becomes the baseline for the next call on the same key. On the first
            // reading it stores rate 0.
            await samples.AddOrUpdateAsync(key, JsonSerializer.SerializeToUtf8Bytes(new Sample(messages, bytes, now, rate)));
            return (messages, bytes, rate);
        }
    }
}

/*
 * Keeps a capped log per category for each deployment, stored in that deployment's grid. Each list
 * is a UTF-8 JSON array of AlertMessageDetails in one byte namespace. Every public call first
 * resolves the deployment and its grid for the user, then works on the key the category maps to.
 * Appends read the list under an exclusive lock and write it back with that lock. The synchronous
 * methods wrap LogAsync and turn failures into application-log warnings. Reading a category first
 * moves in the alert a module's host left in the log-message namespace, at most one per read.
 */
using System.Text.Json;
using Aldator.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.WebService.ServiceLayer.GridLogging
{
    public interface IGridLogger
    {
        void LogInformation(string userId, ExternalDeploymentKey deploymentKey, string message, string? metaCategory = null);
        void LogInformation(string userId, string orgExtId, string deploymentExtId, string message, string metaCategory);
        void LogWarning(string userId, ExternalDeploymentKey deploymentKey, string message);
        void LogError(string userId, ExternalDeploymentKey deploymentKey, string message);
        Task LogAsync(string userId, ExternalDeploymentKey deploymentKey, UIAlertSeverity severity, string message, string? metaCategory = null);
        Task ClearLogHistoryAsync(string userId, ExternalDeploymentKey deploymentKey, string? metaCategory = null);
        Task<IEnumerable<AlertMessageDetails>> GetLogHistoryAsync(string userId, ExternalDeploymentKey deploymentKey, DateTimeOffset? from = null, string? metaCategory = null);
    }

    /// <summary>
    /// The log of a deployment, kept in its grid: one list per category (a module or twin model; the
    /// deployment's own log has none). A module's alerts, which its host leaves in the log-message
    /// namespace under the module's name, join the module's list when it is read.
    /// </summary>
    public class GridLogger : IGridLogger
    {
        internal const string HistoryNamespace = "__aldator_log_history";
        /// <summary>
        /// Key of the deployment's own list, used when no category is given.
        /// </summary>
        private const string DeploymentCategory = "__deployment";
        /// <summary>
        /// Appending past this cap drops the oldest entries. For example, 998 stored plus 5 added
        /// keeps the last 1000 by removing the first 3.
        /// </summary>
        private const int MaxEntries = 1000;

        private readonly DataContext _context;
        private readonly ILogger<GridLogger> _logger;

        public GridLogger(DataContext context, ILogger<GridLogger> logger)
        {
            _context = context;
            _logger = logger;
        }

        public void LogInformation(string userId, ExternalDeploymentKey deploymentKey, string message, string? metaCategory = null) =>
            Log(userId, deploymentKey, UIAlertSeverity.Info, message, metaCategory);

        public void LogInformation(string userId, string orgExtId, string deploymentExtId, string message, string metaCategory) =>
            Log(userId, new ExternalDeploymentKey(orgExtId, deploymentExtId), UIAlertSeverity.Info, message, metaCategory);

        public void LogWarning(string userId, ExternalDeploymentKey deploymentKey, string message) =>
            Log(userId, deploymentKey, UIAlertSeverity.Warning, message, null);

        public void LogError(string userId, ExternalDeploymentKey deploymentKey, string message) =>
            Log(userId, deploymentKey, UIAlertSeverity.Error, message, null);

        /// <summary>A note that cannot be kept must not fail the request it belongs to.</summary>
        private void Log(string userId, ExternalDeploymentKey key, UIAlertSeverity severity, string message, string? metaCategory)
        {
            try
            {
                // Blocks on the async call. Any exception, including one from resolving the
                // deployment, is logged as a warning and not rethrown.
                LogAsync(userId, key, severity, message, metaCategory).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "The grid log of {Deployment} could not be written: {Message}", key, message);
            }
        }

        public async Task LogAsync(string userId, ExternalDeploymentKey deploymentKey, UIAlertSeverity severity, string message, string? metaCategory = null)
        {
            var (_, grid) = _context.Open(userId, deploymentKey);
            // The entry is stamped with the current UTC time in Unix milliseconds, which
            // GetLogHistoryAsync filters on.
            await AppendAsync(History(grid), Key(metaCategory), new[] { Entry(severity.ToString(), message, metaCategory) });
        }

        public async Task ClearLogHistoryAsync(string userId, ExternalDeploymentKey deploymentKey, string? metaCategory = null)
        {
            var (_, grid) = _context.Open(userId, deploymentKey);
            // Clearing a category also removes any alert its host left pending, so the alert does
            // not come back on the next read. Clearing the deployment's own list leaves the alert
            // namespace untouched.
            await History(grid).RemoveAsync(Key(metaCategory));
            if (metaCategory != null)
                await GridAccess.Bytes(grid, Constants.LogMessagesNamespace).RemoveAsync(metaCategory);
        }

        public async Task<IEnumerable<AlertMessageDetails>> GetLogHistoryAsync(string userId, ExternalDeploymentKey deploymentKey, DateTimeOffset? from = null, string? metaCategory = null)
        {
            var (_, grid) = _context.Open(userId, deploymentKey);
            var history = History(grid);
            if (metaCategory != null)
                await HarvestModuleAlertAsync(grid, history, metaCategory);
            var read = await history.ReadAsync(Key(metaCategory));
            var entries = read.Result == ServerResult.Retrieved ? Parse(read.Value) : new List<AlertMessageDetails>();
            // from is exclusive, so an entry stamped exactly at from is left out. Without from,
            // every entry is returned.
            long after = from?.ToUnixTimeMilliseconds() ?? long.MinValue;
            return entries.Where(e => e.Timestamp > after).ToList();
        }

        /// <summary>Moves the alert the module's host left under the module's name into the module's list.</summary>
        private static async Task HarvestModuleAlertAsync(GridConnection grid, Cache<string, byte[]> history, string moduleName)
        {
            var alerts = GridAccess.Bytes(grid, Constants.LogMessagesNamespace);
            // Read under a lock so the alert is appended once and then removed with the same lock
            // token.
            var read = await alerts.ReadExclusiveAsync(moduleName);
            if (read.Result != ServerResult.Retrieved) return;
            AlertMessage alert;
            using (var ms = new MemoryStream(read.Value)) alert = AlertMessageHelper.Deserialize(ms);
            await AppendAsync(history, Key(moduleName), new[] { Entry(alert.Severity.ToString(), alert.Text, moduleName) });
            // Removal comes after the append. If the append throws, this line is not reached and
            // the alert stays in the namespace.
            await alerts.RemoveLockedAsync(moduleName, read.LockToken);
        }

        private static async Task AppendAsync(Cache<string, byte[]> history, string key, IEnumerable<AlertMessageDetails> added)
        {
            // When the result is Retrieved, the existing list is read under a lock that the
            // write-back releases. Otherwise the list starts empty and is written with a plain
            // add-or-update.
            var read = await history.ReadExclusiveOrAddAsync(key, () => Serialize(new List<AlertMessageDetails>()));
            var entries = read.Result == ServerResult.Retrieved ? Parse(read.Value) : new List<AlertMessageDetails>();
            entries.AddRange(added);
            if (entries.Count > MaxEntries) entries.RemoveRange(0, entries.Count - MaxEntries);
            if (read.Result == ServerResult.Retrieved)
                await history.UpdateAndReleaseExclusiveAsync(key, Serialize(entries), read.LockToken);
            else
                await history.AddOrUpdateAsync(key, Serialize(entries));
        }

        private static AlertMessageDetails Entry(string severity, string message, string? category) => new()
        {
            Severity = severity, Message = message, Category = category, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
        };

        /// <summary>
        /// Null and empty categories both map to the deployment's own list.
        /// </summary>
        private static string Key(string? metaCategory) => string.IsNullOrEmpty(metaCategory) ? DeploymentCategory : metaCategory;

        private static Cache<string, byte[]> History(GridConnection grid) => GridAccess.Bytes(grid, HistoryNamespace);

        private static byte[] Serialize(List<AlertMessageDetails> entries) => JsonSerializer.SerializeToUtf8Bytes(entries);

        /// <summary>
        /// A stored JSON null reads as an empty list.
        /// </summary>
        private static List<AlertMessageDetails> Parse(byte[] bytes) => JsonSerializer.Deserialize<List<AlertMessageDetails>>(bytes) ?? new();
    }
}

/*
 * Keeps a bounded history of each query's results in a named cache on the deployment's data grid,
 * keyed by query name. Each method opens a new grid connection and cache handle for the user and
 * deployment, so no connection is held between calls. Appending reads the stored history, adds the
 * new result at the end, trims from the front and writes the whole object back. Reading and
 * removing use the same key.
 */
using Aldator.Client;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Grid;
using Aldator.Modules.WebService.ServiceLayer.Query;

namespace Aldator.Modules.WebService.ServiceLayer.QueryHistoricalData
{
    /// <summary>The results of a query kept over time for anomaly detection.</summary>
    public class QueryHistoricalDataResult
    {
        /// <summary>
        /// Set only when the history is created from the first appended result; later appends do
        /// not change it.
        /// </summary>
        public string QueryName { get; set; } = string.Empty;
        public string ModelName { get; set; } = string.Empty;
        /// <summary>
        /// Oldest first, because AppendAsync adds at the end and trims from the start.
        /// </summary>
        public List<QueryResult> Results { get; set; } = new();
    }

    public interface IQueryHistoricalDataService
    {
        Task<QueryHistoricalDataResult?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string queryName);
        Task AppendAsync(string userId, ExternalDeploymentKey deploymentKey, QueryResult result, int maxDataPoints);
        Task RemoveAsync(string userId, ExternalDeploymentKey deploymentKey, string queryName);
    }

    /// <summary>Keeps each query's historical results in the deployment's grid, under the query's name.</summary>
    public class QueryHistoricalDataService : IQueryHistoricalDataService
    {
        /// <summary>
        /// Every instance of this service reaches the same grid cache for a deployment through this
        /// name.
        /// </summary>
        internal const string CacheName = "__aldator_query_historical_data";
        private readonly DataContext _context;

        public QueryHistoricalDataService(DataContext context) { _context = context; }

        /// <summary>
        /// Builds a fresh connection and cache handle on every call from the user id and deployment
        /// key.
        /// </summary>
        private Cache<string, QueryHistoricalDataResult> Cache(string userId, ExternalDeploymentKey key) =>
            DeploymentGrid.NamedObjects<QueryHistoricalDataResult>(DeploymentGrid.Connect(_context, userId, key), CacheName);

        public async Task<QueryHistoricalDataResult?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string queryName)
        {
            // A null or empty name is refused before the grid is contacted.
            if (string.IsNullOrEmpty(queryName)) throw new ArgumentNullException(nameof(queryName));
            var response = await Cache(userId, deploymentKey).ReadAsync(queryName);
            // Any result other than Retrieved, such as a missing key, gives null rather than an
            // exception.
            return response.Result == ServerResult.Retrieved ? response.Value : null;
        }

        /// <summary>Adds a result to the query's history, keeping the newest <paramref name="maxDataPoints"/> (all when 0).</summary>
        public async Task AppendAsync(string userId, ExternalDeploymentKey deploymentKey, QueryResult result, int maxDataPoints)
        {
            var cache = Cache(userId, deploymentKey);
            var response = await cache.ReadAsync(result.QueryName);
            // A miss starts a new history named after the result's query and model.
            var history = response.Result == ServerResult.Retrieved
                ? response.Value
                : new QueryHistoricalDataResult { QueryName = result.QueryName, ModelName = result.ModelName };
            history.Results.Add(result);
            // Trims only for a positive limit, so zero or a negative value keeps every result.
            // Example: a limit of 3 with 4 results after the add removes 4 - 3 = 1 entry at index
            // 0, which is the oldest.
            if (maxDataPoints > 0 && history.Results.Count > maxDataPoints)
            {
                history.Results.RemoveRange(0, history.Results.Count - maxDataPoints);
            }
            // Writes the whole history back under the query name, replacing what was read.
            await cache.AddOrUpdateAsync(result.QueryName, history);
        }

        public async Task RemoveAsync(string userId, ExternalDeploymentKey deploymentKey, string queryName)
        {
            await Cache(userId, deploymentKey).RemoveAsync(queryName);
        }
    }
}

/*
 * Keeps two kinds of per-query objects in a deployment's grid, keyed by query name: the specs of
 * continuous queries and their latest results. A shared base class reaches the grid through
 * DeploymentGrid on every call. The two subclasses differ only in cache name and stored type, and
 * each takes the key from the stored object's QueryName.
 */
using Aldator.Client;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Grid;

namespace Aldator.Modules.WebService.ServiceLayer.Query
{
    /// <summary>The continuous queries that run in a deployment's grid, by name.</summary>
    public interface IContinuousQueryGridService
    {
        Task AddOrUpdateAsync(string userId, ExternalDeploymentKey deploymentKey, QuerySpec querySpec);
        Task<QuerySpec?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string queryName);
        Task RemoveAsync(string userId, ExternalDeploymentKey deploymentKey, string queryName);
    }

    /// <summary>The latest results of each continuous query in a deployment's grid, by name.</summary>
    public interface IContinuousQueryResultGridService
    {
        Task SetAsync(string userId, ExternalDeploymentKey deploymentKey, QueryResult result);
        Task<QueryResult?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string queryName);
        Task RemoveAsync(string userId, ExternalDeploymentKey deploymentKey, string queryName);
    }

    /// <summary>Grid objects of one kind, stored under their names in the deployment's grid.</summary>
    public abstract class NamedGridObjectService<T> where T : class
    {
        private readonly DataContext _context;
        private readonly string _cacheName;

        protected NamedGridObjectService(DataContext context, string cacheName)
        {
            _context = context;
            _cacheName = cacheName;
        }

        /// <summary>
        /// Connects to the deployment's grid anew on each call; _cacheName chooses the named cache.
        /// </summary>
        protected Cache<string, T> Cache(string userId, ExternalDeploymentKey key) =>
            DeploymentGrid.NamedObjects<T>(DeploymentGrid.Connect(_context, userId, key), _cacheName);

        /// <summary>
        /// Adds the value, or replaces the one stored under that name.
        /// </summary>
        protected async Task SetAsync(string userId, ExternalDeploymentKey key, string name, T value) =>
            await Cache(userId, key).AddOrUpdateAsync(name, value);

        public async Task<T?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string name)
        {
            var response = await Cache(userId, deploymentKey).ReadAsync(name);
            // Any result other than Retrieved, such as a missing name, gives null.
            return response.Result == ServerResult.Retrieved ? response.Value : null;
        }

        public async Task RemoveAsync(string userId, ExternalDeploymentKey deploymentKey, string name) =>
            await Cache(userId, deploymentKey).RemoveAsync(name);
    }

    public class ContinuousQueryGridService : NamedGridObjectService<QuerySpec>, IContinuousQueryGridService
    {
        /// <summary>
        /// The two services differ only in these cache names, so the spec and the results of the
        /// same query never share a cache.
        /// </summary>
        public ContinuousQueryGridService(DataContext context) : base(context, "__aldator_continuous_queries") { }

        /// <summary>
        /// Keyed by querySpec.QueryName, so that name must be set before the call; QueryService
        /// first sets it from its own parameter.
        /// </summary>
        public Task AddOrUpdateAsync(string userId, ExternalDeploymentKey deploymentKey, QuerySpec querySpec) =>
            SetAsync(userId, deploymentKey, querySpec.QueryName, querySpec);
    }

    public class QueryResultGridService : NamedGridObjectService<QueryResult>, IContinuousQueryResultGridService
    {
        public QueryResultGridService(DataContext context) : base(context, "__aldator_continuous_query_results") { }

        /// <summary>
        /// Resolves to the protected four-argument SetAsync of the base, not to itself, and keys
        /// the result by its QueryName.
        /// </summary>
        public Task SetAsync(string userId, ExternalDeploymentKey deploymentKey, QueryResult result) =>
            SetAsync(userId, deploymentKey, result.QueryName, result);
    }
}

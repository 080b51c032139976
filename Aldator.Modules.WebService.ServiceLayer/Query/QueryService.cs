/*
 * Manages a deployment's saved queries, which are rows in the database converted to and from
 * QuerySpec by CopyToEntity and ToSpec. Validation and execution read the module's published
 * properties and objects from the deployment's grid through DeploymentGrid. Every save of a
 * query's running state is followed by SyncGridAsync, so the grid holds a spec only for continuous
 * queries that are running. Reading the results of a running continuous query reruns it and stores
 * the result in the grid. At the configured interval it also appends the result to the history. A
 * stopped query returns its last stored result.
 */
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Grid;
using Aldator.Modules.WebService.ServiceLayer.QueryHistoricalData;
using Microsoft.EntityFrameworkCore;
using QueryEntity = Aldator.Modules.WebService.DataLayer.EfClasses.Query;

namespace Aldator.Modules.WebService.ServiceLayer.Query
{
    public interface IQueryService
    {
        Task<IEnumerable<string>> IsModuleQueryable(string userId, ExternalDeploymentKey deploymentKey, string moduleName);
        Task<(QuerySpec?, List<string>?)> EnsureQueryIsValid(string userId, ExternalDeploymentKey deploymentKey, QuerySpec querySpec);
        Task<QueryResult?> Query(string userId, ExternalDeploymentKey deploymentKey, QuerySpec querySpec);
        Task<QueryResult?> RunQuery(string userId, ExternalDeploymentKey deploymentKey, string queryName);
        Task<bool> UpdateQueryInDb(string userId, ExternalDeploymentKey deploymentKey, string queryName, QuerySpec querySpec);
        QuerySpec? LoadQueryFromDb(string userId, ExternalDeploymentKey deploymentKey, string queryName);
        Task DeleteQueryFromDb(string userId, ExternalDeploymentKey deploymentKey, string queryName);
        Task DeleteAllQueriesFromDb(string userId, ExternalDeploymentKey deploymentKey);
        IEnumerable<QuerySpec> GetQueriesFromDb(string userId, ExternalDeploymentKey deploymentKey);
        IEnumerable<QuerySpec> GetContinuousQueries(string userId, ExternalDeploymentKey deploymentKey);
        IEnumerable<QuerySpec> GetMapQueries(string userId, ExternalDeploymentKey deploymentKey);
        Task<QueryResult?> GetContinuousQueryResults(string userId, ExternalDeploymentKey deploymentKey, string queryName);
        Task<IEnumerable<QueryResult>> GetAllContinuousQueryResults(string userId, ExternalDeploymentKey deploymentKey);
        Task StopExistingContinuousQuery(string userId, ExternalDeploymentKey deploymentKey, string queryName);
        Task ResumeExistingContinuousQuery(string userId, ExternalDeploymentKey deploymentKey, string queryName);
    }

    /// <summary>
    /// Saved queries live in the database; a query runs over the objects the module keeps in the
    /// deployment's grid. A running continuous query is rerun whenever its results are read, and
    /// its latest results (and, with anomaly detection, its history) are kept in the grid.
    /// </summary>
    public class QueryService : IQueryService
    {
        private readonly DataContext _context;
        private readonly IContinuousQueryGridService _continuousQueries;
        private readonly IContinuousQueryResultGridService _results;
        private readonly IQueryHistoricalDataService _history;

        public QueryService(DataContext context, IContinuousQueryGridService continuousQueries,
            IContinuousQueryResultGridService results, IQueryHistoricalDataService history)
        {
            _context = context;
            _continuousQueries = continuousQueries;
            _results = results;
            _history = history;
        }

        /// <summary>
        /// Reports problems as a list rather than a flag: empty when the module has published
        /// properties to the grid, one message when it has not. The work is synchronous and
        /// returned as a completed task.
        /// </summary>
        public Task<IEnumerable<string>> IsModuleQueryable(string userId, ExternalDeploymentKey deploymentKey, string moduleName)
        {
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            IEnumerable<string> errors = DeploymentGrid.GetModuleProperties(conn, moduleName) == null
                ? new[] { $"The module '{moduleName}' has published no properties to the data grid; deploy it before querying it" }
                : Array.Empty<string>();
            return Task.FromResult(errors);
        }

        /// <summary>
        /// Returns the spec with null errors on success, or null with every error found, so the
        /// caller sees all problems at once.
        /// </summary>
        public Task<(QuerySpec?, List<string>?)> EnsureQueryIsValid(string userId, ExternalDeploymentKey deploymentKey, QuerySpec querySpec)
        {
            var errors = new List<string>();
            // An empty model name skips the grid lookup and fails as a module with no known
            // properties.
            var properties = string.IsNullOrEmpty(querySpec.ModelName) ? null
                : DeploymentGrid.GetModuleProperties(DeploymentGrid.Connect(_context, userId, deploymentKey), querySpec.ModelName);
            if (properties == null)
            {
                errors.Add($"The module '{querySpec.ModelName}' has no known properties.");
                return Task.FromResult<(QuerySpec?, List<string>?)>((null, errors));
            }
            // Maps each property name to itself under a case-insensitive comparer, so a lookup
            // returns the declared spelling.
            var known = new Dictionary<string, string>(properties.Keys.Select(k => KeyValuePair.Create(k, k)), StringComparer.OrdinalIgnoreCase);

            var names = new List<string>();
            foreach (string name in querySpec.PropertyNames)
            {
                // For example, "speed" is accepted when the module declares "Speed", and "Speed"
                // is the spelling kept.
                if (known.TryGetValue(name, out string? declared)) names.Add(declared);
                else errors.Add($"'{name}' is not a property of '{querySpec.ModelName}'.");
            }
            try
            {
                // Where-clause names are only checked, ignoring case; they are not rewritten. A
                // clause that WhereClause cannot parse throws FormatException, and its message
                // becomes one error.
                foreach (string name in new WhereClause(querySpec.Where).PropertyNames.Where(n => !known.ContainsKey(n)))
                {
                    errors.Add($"The where clause names '{name}', which is not a property of '{querySpec.ModelName}'.");
                }
            }
            catch (FormatException ex)
            {
                errors.Add(ex.Message);
            }
            // Zero is allowed and means no limit in Query.
            if (querySpec.RowLimit < 0) errors.Add("The row limit must not be negative.");

            if (errors.Count > 0) return Task.FromResult<(QuerySpec?, List<string>?)>((null, errors));
            // The corrected names replace the caller's list only on success.
            querySpec.PropertyNames = names;
            return Task.FromResult<(QuerySpec?, List<string>?)>((querySpec, null));
        }

        /// <summary>
        /// Builds a new result on every call and stores nothing; RunQuery and
        /// GetContinuousQueryResults build on it. The timestamp is taken once, in Unix seconds,
        /// before the scan.
        /// </summary>
        public Task<QueryResult?> Query(string userId, ExternalDeploymentKey deploymentKey, QuerySpec querySpec)
        {
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            var where = new WhereClause(querySpec.Where);
            var result = new QueryResult
            {
                QueryName = querySpec.QueryName,
                ModelName = querySpec.ModelName,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            // Objects are visited in ordinal key order, so for the same objects a row limit keeps
            // the same rows on every run.
            foreach (var (key, obj) in DeploymentGrid.ReadModuleObjects(conn, querySpec.ModelName).OrderBy(o => o.Key, StringComparer.Ordinal))
            {
                if (!where.Matches(obj)) continue;
                // Each row starts with the object's key under "Id"; a selected property also named
                // Id would replace it.
                var row = new Dictionary<string, object?> { ["Id"] = key };
                foreach (string name in querySpec.PropertyNames)
                {
                    // A property the object lacks is returned as null rather than left out.
                    row[name] = DeploymentGrid.TryGetProperty(obj, name, out var value) ? DeploymentGrid.ToPlainValue(value) : null;
                }
                result.Items.Add(row);
                // With RowLimit 2 the scan stops after the second matching object; with 0 every
                // matching object is returned.
                if (querySpec.RowLimit > 0 && result.Items.Count >= querySpec.RowLimit) break;
            }
            return Task.FromResult<QueryResult?>(result);
        }

        /// <summary>
        /// Runs the saved spec whether or not it is continuous or running, and stores no result.
        /// </summary>
        public async Task<QueryResult?> RunQuery(string userId, ExternalDeploymentKey deploymentKey, string queryName)
        {
            var spec = LoadQueryFromDb(userId, deploymentKey, queryName)
                ?? throw new KeyNotFoundException($"No query with the name {queryName} exists.");
            return await Query(userId, deploymentKey, spec);
        }

        /// <summary>
        /// Inserts or updates by name and returns whether the row already existed. The caller's
        /// IsRunning is ignored. A new query runs if it is continuous. An existing one stops when
        /// made non-continuous and starts when it becomes continuous. Otherwise it keeps its state.
        /// </summary>
        public async Task<bool> UpdateQueryInDb(string userId, ExternalDeploymentKey deploymentKey, string queryName, QuerySpec querySpec)
        {
            if (string.IsNullOrEmpty(queryName)) throw new ArgumentNullException(nameof(queryName));
            var deployment = _context.GetDeployment(userId, deploymentKey);
            var entity = _context.Queries.SingleOrDefault(q => q.DeploymentId == deployment.DeploymentId && q.QueryName == queryName);
            bool existed = entity != null;
            if (entity == null)
            {
                entity = new QueryEntity { DeploymentId = deployment.DeploymentId, QueryName = queryName, IsRunning = querySpec.Continuous };
                _context.Queries.Add(entity);
            }
            else if (!querySpec.Continuous)
            {
                entity.IsRunning = false;
            }
            else if (!entity.Continuous)
            {
                // entity.Continuous still holds the saved value here because CopyToEntity runs
                // afterwards; running the copy first would lose the became-continuous case.
                entity.IsRunning = true;
            }
            // The name parameter wins over the spec's own name, and the spec then carries the
            // settled running state into the grid.
            querySpec.QueryName = queryName;
            querySpec.IsRunning = entity.IsRunning;
            // CopyToEntity copies neither the name nor IsRunning; both were set above.
            CopyToEntity(querySpec, entity);
            await _context.SaveChangesAsync();
            // The grid is synced only after the row has been saved.
            await SyncGridAsync(userId, deploymentKey, querySpec);
            return existed;
        }

        public QuerySpec? LoadQueryFromDb(string userId, ExternalDeploymentKey deploymentKey, string queryName)
        {
            // An empty name throws ArgumentNullException just as a null one does; an unknown name
            // gives null.
            if (string.IsNullOrEmpty(queryName)) throw new ArgumentNullException(nameof(queryName));
            var entity = QueriesOf(userId, deploymentKey).SingleOrDefault(q => q.QueryName == queryName);
            return entity == null ? null : ToSpec(entity);
        }

        public async Task DeleteQueryFromDb(string userId, ExternalDeploymentKey deploymentKey, string queryName)
        {
            // An unknown name throws before anything is removed. The row deletion is saved before
            // the spec and the latest result are removed from the grid.
            var entity = QueriesOf(userId, deploymentKey).SingleOrDefault(q => q.QueryName == queryName)
                ?? throw new KeyNotFoundException($"No query with the name {queryName} exists.");
            _context.Queries.Remove(entity);
            await _context.SaveChangesAsync();
            await _continuousQueries.RemoveAsync(userId, deploymentKey, queryName);
            await _results.RemoveAsync(userId, deploymentKey, queryName);
        }

        public async Task DeleteAllQueriesFromDb(string userId, ExternalDeploymentKey deploymentKey)
        {
            // ToList loads all rows first. Each query's grid spec, result and history are removed
            // as the loop goes, and the row deletions are saved together at the end.
            foreach (var entity in QueriesOf(userId, deploymentKey).ToList())
            {
                _context.Queries.Remove(entity);
                await _continuousQueries.RemoveAsync(userId, deploymentKey, entity.QueryName);
                await _results.RemoveAsync(userId, deploymentKey, entity.QueryName);
                await _history.RemoveAsync(userId, deploymentKey, entity.QueryName);
            }
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Sorted by name in the database; AsEnumerable switches to memory because ToSpec splits
        /// the property names in C#.
        /// </summary>
        public IEnumerable<QuerySpec> GetQueriesFromDb(string userId, ExternalDeploymentKey deploymentKey) =>
            QueriesOf(userId, deploymentKey).OrderBy(q => q.QueryName).AsEnumerable().Select(ToSpec).ToList();

        /// <summary>
        /// Loads every query and filters in memory.
        /// </summary>
        public IEnumerable<QuerySpec> GetContinuousQueries(string userId, ExternalDeploymentKey deploymentKey) =>
            GetQueriesFromDb(userId, deploymentKey).Where(q => q.Continuous).ToList();

        /// <summary>The queries whose results are shown on a map.</summary>
        public IEnumerable<QuerySpec> GetMapQueries(string userId, ExternalDeploymentKey deploymentKey) =>
            GetQueriesFromDb(userId, deploymentKey).Where(q => string.Equals(q.ResultsType, "map", StringComparison.OrdinalIgnoreCase)).ToList();

        /// <summary>
        /// Returns null when no continuous query has that name. A stopped query returns the last
        /// stored result, or null if none was stored. A running query is rerun and its result
        /// stored.
        /// </summary>
        public async Task<QueryResult?> GetContinuousQueryResults(string userId, ExternalDeploymentKey deploymentKey, string queryName)
        {
            var entity = QueriesOf(userId, deploymentKey).SingleOrDefault(q => q.QueryName == queryName && q.Continuous);
            if (entity == null) return null;
            if (!entity.IsRunning) return await _results.GetAsync(userId, deploymentKey, queryName);

            var result = await Query(userId, deploymentKey, ToSpec(entity));
            await _results.SetAsync(userId, deploymentKey, result!);
            // With SaveAnomalyDataIntervalSec 60 and LastAnomalyCaptureTime 1000, a result at 1059
            // is not appended and one at 1060 is, which moves the capture time to 1060. An
            // interval of 0 appends on every read.
            if (entity.AnomalyDetectionEnabled && result!.Timestamp - entity.LastAnomalyCaptureTime >= entity.SaveAnomalyDataIntervalSec)
            {
                await _history.AppendAsync(userId, deploymentKey, result, entity.MaxAnomalyDataPoints);
                entity.LastAnomalyCaptureTime = result.Timestamp;
                // The entity is tracked, so saving records the new capture time for the next
                // check.
                await _context.SaveChangesAsync();
            }
            return result;
        }

        public async Task<IEnumerable<QueryResult>> GetAllContinuousQueryResults(string userId, ExternalDeploymentKey deploymentKey)
        {
            var results = new List<QueryResult>();
            // Running queries are rerun one after another, and each call looks its row up again by
            // name.
            foreach (var spec in GetContinuousQueries(userId, deploymentKey))
            {
                var result = await GetContinuousQueryResults(userId, deploymentKey, spec.QueryName);
                if (result != null) results.Add(result);
            }
            return results;
        }

        public Task StopExistingContinuousQuery(string userId, ExternalDeploymentKey deploymentKey, string queryName) =>
            SetRunningAsync(userId, deploymentKey, queryName, false);

        public Task ResumeExistingContinuousQuery(string userId, ExternalDeploymentKey deploymentKey, string queryName) =>
            SetRunningAsync(userId, deploymentKey, queryName, true);

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name and ArgumentException for a
        /// non-continuous query. Stopping removes the spec from the grid but leaves its latest
        /// result there, and GetContinuousQueryResults then returns that result.
        /// </summary>
        private async Task SetRunningAsync(string userId, ExternalDeploymentKey deploymentKey, string queryName, bool running)
        {
            var entity = QueriesOf(userId, deploymentKey).SingleOrDefault(q => q.QueryName == queryName)
                ?? throw new KeyNotFoundException($"No query with the name {queryName} exists.");
            if (!entity.Continuous) throw new ArgumentException($"The query {queryName} is not a continuous query.");
            entity.IsRunning = running;
            await _context.SaveChangesAsync();
            await SyncGridAsync(userId, deploymentKey, ToSpec(entity));
        }

        private async Task SyncGridAsync(string userId, ExternalDeploymentKey deploymentKey, QuerySpec spec)
        {
            // The grid holds the spec only while the query is both continuous and running; any
            // other state removes it.
            if (spec.Continuous && spec.IsRunning) await _continuousQueries.AddOrUpdateAsync(userId, deploymentKey, spec);
            else await _continuousQueries.RemoveAsync(userId, deploymentKey, spec.QueryName);
        }

        private IQueryable<QueryEntity> QueriesOf(string userId, ExternalDeploymentKey deploymentKey)
        {
            // The deployment is resolved when this method is called, and its id is captured in a
            // local that the deferred query reads.
            int deploymentId = _context.GetDeployment(userId, deploymentKey).DeploymentId;
            return _context.Queries.Where(q => q.DeploymentId == deploymentId);
        }

        private static void CopyToEntity(QuerySpec s, QueryEntity e)
        {
            e.ModelName = s.ModelName;
            // Names are joined with commas, so ["Speed", "Heading"] becomes "Speed,Heading".
            // ToSpec splits them back, and an empty list round-trips through "".
            e.PropertyNamesCollection = string.Join(",", s.PropertyNames);
            e.WhereClause = s.Where;
            e.RowLimit = s.RowLimit;
            e.Continuous = s.Continuous;
            e.IconShape = s.IconShape;
            e.IconColor = s.IconColor;
            e.IconName = s.IconName;
            e.IconUrl = s.IconUrl;
            e.ResultsType = s.ResultsType;
            e.AIGenerated = s.AIGenerated;
            e.AnomalyDetectionEnabled = s.AnomalyDetectionEnabled;
            e.AnomalyPrompt = s.AnomalyPrompt;
            e.AnomalyPropertyNames = s.AnomalyPropertyNames;
            e.LastAnomalyCaptureTime = s.LastAnomalyCaptureTime;
            e.MaxAnomalyDataPoints = s.MaxAnomalyDataPoints;
            e.SaveAnomalyDataIntervalSec = s.SaveAnomalyDataIntervalSec;
            e.RelatesToDigitalTwin = s.RelatesToDigitalTwin;
        }

        /// <summary>
        /// IsRunning comes from the row, so callers see the state settled by UpdateQueryInDb and
        /// SetRunningAsync.
        /// </summary>
        private static QuerySpec ToSpec(QueryEntity e) => new()
        {
            QueryName = e.QueryName,
            ModelName = e.ModelName,
            PropertyNames = e.PropertyNamesCollection.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList(),
            Where = e.WhereClause,
            RowLimit = e.RowLimit,
            Continuous = e.Continuous,
            IsRunning = e.IsRunning,
            IconShape = e.IconShape,
            IconColor = e.IconColor,
            IconName = e.IconName,
            IconUrl = e.IconUrl,
            ResultsType = e.ResultsType,
            AIGenerated = e.AIGenerated,
            AnomalyDetectionEnabled = e.AnomalyDetectionEnabled,
            AnomalyPrompt = e.AnomalyPrompt,
            AnomalyPropertyNames = e.AnomalyPropertyNames,
            LastAnomalyCaptureTime = e.LastAnomalyCaptureTime,
            MaxAnomalyDataPoints = e.MaxAnomalyDataPoints,
            SaveAnomalyDataIntervalSec = e.SaveAnomalyDataIntervalSec,
            RelatesToDigitalTwin = e.RelatesToDigitalTwin
        };
    }
}

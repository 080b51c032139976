/*
 * Lets the web service read and change the machine-learning retraining state in a deployment's
 * grid. The settings service reads, lists and updates per-algorithm retraining settings in the
 * grid's settings cache. It also copies updated settings into the database and starts retraining
 * when a setting asks for it at once. The data service reads, counts and deletes the training data
 * gathered for one model's algorithm, and reads or replaces the trained algorithm, asking the
 * model's worker to reload after a replacement. Both address an algorithm by the store key built
 * from the model name and the algorithm reference name.
 */
using Aldator.Client;
using Aldator.Client.QuerySupport;
using Aldator.Modules.Common;
using Aldator.Modules.MachineLearning;
using Aldator.Modules.MLRetraining.Client;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Grid;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.WebService.ServiceLayer.ContinuousMachineLearning
{
    public interface IContinuousMachineLearningSettingsService
    {
        Task<MachineLearningAlgorithmRetrainingSettings> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string storeKey);
        Task<bool> UpdateAsync(string userId, ExternalDeploymentKey deploymentKey, MachineLearningAlgorithmRetrainingSettings settings);
        Task<IEnumerable<string>> GetKeysAsync(string userId, ExternalDeploymentKey deploymentKey);
    }

    public interface IContinuousMachineLearningDataService
    {
        Task<string> GetNewTrainingDataAsCsvFileAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName);
        Task<int> GetNewTrainingDatapointsCountAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName);
        Task DeleteTrainingDataAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName);
        Task<Stream?> GetCurrentAlgorithmFromStoreAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName);
        Task UpdateAlgorithmToStoreAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName, Stream algorithm);
    }

    /// <summary>
    /// The retraining settings of each model's algorithms, kept in the deployment's grid by the
    /// machine learning library (Aldator.Modules.MachineLearning). Settings asking for immediate retraining have the
    /// retraining client (Aldator.Modules.MLRetraining.Client) start the retraining worker (Aldator.Modules.MLRetraining.IgHost) in the grid.
    /// </summary>
    public class ContinuousMachineLearningSettingsService : IContinuousMachineLearningSettingsService
    {
        private readonly DataContext _context;
        private readonly ILogger _logger;

        public ContinuousMachineLearningSettingsService(DataContext context, ILogger<ContinuousMachineLearningSettingsService> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<MachineLearningAlgorithmRetrainingSettings> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string storeKey)
        {
            var cache = AnomalyDetectionManager.GetAlgoRetrainingSettingsCache(DeploymentGrid.Connect(_context, userId, deploymentKey));
            var response = await cache.ReadAsync(storeKey);
            // A missing entry throws KeyNotFoundException instead of returning a default.
            return response.Result == ServerResult.Retrieved
                ? response.Value
                : throw new KeyNotFoundException($"No retraining settings exist for {storeKey}.");
        }

        public async Task<bool> UpdateAsync(string userId, ExternalDeploymentKey deploymentKey, MachineLearningAlgorithmRetrainingSettings settings)
        {
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            // The store key comes from the settings' own model and algorithm names, so the
            // settings object alone decides which entry is updated.
            string key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(settings.DigitalTwinModelName, settings.AlgorithmReferenceName);
            var response = await AnomalyDetectionManager.GetAlgoRetrainingSettingsCache(conn).UpdateAsync(key, settings);
            // When the grid does not report Updated, nothing is synchronized and no retraining
            // starts.
            if (response.Result != ServerResult.Updated) return false;
            // The database's copy keeps the settings for the model's next deploy, restart or resync.
            await new DbSynchronizationManager(_context, this, _logger).SyncMlAlgorithmEntriesFromStoreToDb(userId, deploymentKey);
            // Retraining starts only after the database copy is written, and only at the Immediate
            // level.
            if (settings.AutoRetrainingLevel == RetrainingLevel.Immediate)
            {
                MLRetrainingManager.StartAutomaticRetraining(conn, _logger);
            }
            return true;
        }

        public Task<IEnumerable<string>> GetKeysAsync(string userId, ExternalDeploymentKey deploymentKey)
        {
            var cache = AnomalyDetectionManager.GetAlgoRetrainingSettingsCache(DeploymentGrid.Connect(_context, userId, deploymentKey));
            // Ordinal sorting gives a stable, culture-independent key order. The query runs
            // synchronously, and its result is wrapped in a completed task.
            return Task.FromResult<IEnumerable<string>>(cache.QueryObjects().SelectKeys(cache).OrderBy(k => k, StringComparer.Ordinal).ToList());
        }
    }

    /// <summary>
    /// The data the twins gathered for retraining an algorithm, and the trained algorithm itself,
    /// read and written through the machine learning library (Aldator.Modules.MachineLearning) in the deployment's grid. A
    /// replaced algorithm is reloaded by the model's worker through the retraining client (Aldator.Modules.MLRetraining.Client).
    /// </summary>
    public class ContinuousMachineLearningDataService : IContinuousMachineLearningDataService
    {
        private readonly DataContext _context;
        private readonly ILogger _logger;

        public ContinuousMachineLearningDataService(DataContext context, ILogger<ContinuousMachineLearningDataService> logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// A deployment without a grid connection string fails here with InvalidOperationException,
        /// before any grid access.
        /// </summary>
        private string ConnectionString(string userId, ExternalDeploymentKey deploymentKey) =>
            _context.GetDeployment(userId, deploymentKey).AldatorConnectionString
            ?? throw new InvalidOperationException($"Deployment {deploymentKey} has no data grid connection string.");

        /// <summary>
        /// Builds a manager bound to one model's algorithm and the deployment's grid connection
        /// string; each call builds a new one.
        /// </summary>
        private AnomalyDetectionManager Load(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName)
        {
            // Empty names are rejected like null ones, with ArgumentNullException.
            if (string.IsNullOrEmpty(modelName)) throw new ArgumentNullException(nameof(modelName));
            if (string.IsNullOrEmpty(algorithmReferenceName)) throw new ArgumentNullException(nameof(algorithmReferenceName));
            return new AnomalyDetectionManager(modelName, algorithmReferenceName, ConnectionString(userId, deploymentKey), _logger);
        }

        public Task<string> GetNewTrainingDataAsCsvFileAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName) =>
            Load(userId, deploymentKey, modelName, algorithmReferenceName).GetNewTrainingDataAsCsvFileAsync();

        public async Task<int> GetNewTrainingDatapointsCountAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName)
        {
            // Unlike the methods going through Load, this passes the names on without checking
            // them.
            var data = await new RetrainingDataManager(ConnectionString(userId, deploymentKey), _logger).GetDataAsync(modelName, algorithmReferenceName);
            return data.Count;
        }

        public async Task DeleteTrainingDataAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName)
        {
            // Removes the entry under the same store key from the retraining data namespace. The
            // values are plain byte arrays, so no serializer is configured.
            var cache = new CacheBuilder<string, byte[]>(Constants.MachineLearningRetrainingDataNamespace, DeploymentGrid.Connect(_context, userId, deploymentKey)).Build();
            await cache.RemoveAsync(MachineLearningTrainedAlgorithmInfo.GetStoreKey(modelName, algorithmReferenceName));
        }

        public async Task<Stream?> GetCurrentAlgorithmFromStoreAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName) =>
            await Load(userId, deploymentKey, modelName, algorithmReferenceName).GetAlgorithmFromStoreAsync();

        /// <summary>
        /// Replaces a stored algorithm by the zip the user uploads (its metadata .json and the trained
        /// algorithm), which must be the same algorithm; the model's worker is then asked to reload it.
        /// </summary>
        public async Task UpdateAlgorithmToStoreAsync(string userId, ExternalDeploymentKey deploymentKey, string modelName, string algorithmReferenceName, Stream algorithm)
        {
            // conn serves the existence check and the reload request; the store call connects
            // through the connection string instead.
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            // The upload is buffered once so it can be read twice, by the name check and by the
            // store, each from a fresh MemoryStream over the same bytes.
            var zip = new MemoryStream();
            await algorithm.CopyToAsync(zip);
            byte[] content = zip.ToArray();
            string referenceName;
            // Any failure to read the reference name, other than an ArgumentNullException itself,
            // is rethrown as ArgumentNullException carrying the original message. An unreadable
            // file therefore surfaces as that one type.
            try
            {
                referenceName = AnomalyDetectionManager.GetAlgorithmReferenceNameFromResourceFile(new MemoryStream(content)).referenceName;
            }
            catch (Exception ex) when (ex is not ArgumentNullException)
            {
                throw new ArgumentNullException(nameof(algorithm), ex.Message);
            }
            // A file holding another algorithm is refused the same way, with both algorithm names
            // in the message.
            if (referenceName != algorithmReferenceName)
            {
                throw new ArgumentNullException(nameof(algorithmReferenceName), $"The file holds algorithm {referenceName}, not {algorithmReferenceName}.");
            }
            string key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(modelName, algorithmReferenceName);
            // Only an algorithm that already has an info entry in the grid can be replaced;
            // otherwise KeyNotFoundException is thrown.
            if ((await AnomalyDetectionManager.GetAlgoInfoCache(conn).ReadAsync(key)).Result != ServerResult.Retrieved)
            {
                throw new KeyNotFoundException($"Model {modelName} has no algorithm {algorithmReferenceName}.");
            }

            // Errors matched by SLHelper.AldaTorUnavailableCatchFilter pass through unchanged;
            // every other error is wrapped in an ApplicationException with its message.
            try
            {
                // The new algorithm is stored before the reload request goes out, so the
                // replacement is already in the store when the worker is asked to reload.
                AnomalyDetectionManager.AddCodeBasedAlgorithmFileAndMetadataToStore(modelName, ConnectionString(userId, deploymentKey), new MemoryStream(content), _logger);
                MLRetrainingManager.SendMachineLearningAlgorithmReloadRequest(conn, modelName, new List<string> { key }, _logger);
            }
            catch (Exception ex) when (!SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                throw new ApplicationException(ex.Message, ex);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Aldator.Client;
using Aldator.Modules.Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Aldator.Modules.MachineLearning
{
    /// <summary>
    /// Keeps the data points twins report for retraining an algorithm (in the grid under the
    /// algorithm's store key, or in memory when there is no grid), and stores retrained algorithms.
    /// </summary>
    public class RetrainingDataManager
    {
        private readonly GridConnection? _connection;
        private readonly ILogger? _logger;
        private readonly Dictionary<string, List<RetrainingData>> _localData = new Dictionary<string, List<RetrainingData>>();

        public RetrainingDataManager(ILogger? logger)
        {
            _logger = logger;
        }

        public RetrainingDataManager(string aldatorConnectionString, ILogger? logger)
        {
            _logger = logger;
            _connection = GridConnection.Connect(aldatorConnectionString);
        }

        public async Task AddDataAsync(string dtModelName, string algoReferenceName, RetrainingData data)
        {
            var key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(dtModelName, algoReferenceName);
            var points = (await GetDataAsync(dtModelName, algoReferenceName)).ToList();
            points.Add(data);
            if (_connection == null)
            {
                _localData[key] = points;
                return;
            }

            var result = await GetDataCache().AddOrUpdateAsync(key, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(points)));
            if (result.Result != ServerResult.Added && result.Result != ServerResult.Updated)
            {
                _logger?.LogError($"The retraining data for {key} could not be stored ({result.Result}).");
            }
        }

        public async Task<IReadOnlyList<RetrainingData>> GetDataAsync(string dtModelName, string algoReferenceName, DateTimeOffset? since = null)
        {
            var key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(dtModelName, algoReferenceName);
            List<RetrainingData> points;
            if (_connection == null)
            {
                points = _localData.TryGetValue(key, out var local) ? local : new List<RetrainingData>();
            }
            else
            {
                var result = await GetDataCache().ReadAsync(key);
                points = result.Result == ServerResult.Retrieved
                    ? JsonConvert.DeserializeObject<List<RetrainingData>>(Encoding.UTF8.GetString(result.Value)) ?? new List<RetrainingData>()
                    : new List<RetrainingData>();
            }

            return points.Where(p => since == null || p.Timestamp > since.Value).ToList();
        }

        /// <summary>Stores a retrained algorithm as the algorithm's current version and records the time of the update.</summary>
        public async Task<bool> SaveRetrainedAlgorithm(string dtModelName, string algoReferenceName, MemoryStream algorithm)
        {
            if (_connection == null)
            {
                _logger?.LogError("The retrained algorithm cannot be saved without a connection to the grid.");
                return false;
            }

            var key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(dtModelName, algoReferenceName);
            var contentResult = await AnomalyDetectionManager.GetAlgoContentCache(_connection).AddOrUpdateAsync(key, algorithm.ToArray());
            if (contentResult.Result != ServerResult.Added && contentResult.Result != ServerResult.Updated)
            {
                _logger?.LogError($"The retrained algorithm {key} could not be stored ({contentResult.Result}).");
                return false;
            }

            var settingsCache = AnomalyDetectionManager.GetAlgoRetrainingSettingsCache(_connection);
            var settings = await settingsCache.ReadAsync(key);
            if (settings.Result == ServerResult.Retrieved)
            {
                settings.Value.TimeOfLastUpdate = DateTimeOffset.UtcNow;
                await settingsCache.AddOrUpdateAsync(key, settings.Value);
            }

            return true;
        }

        private Cache<string, byte[]> GetDataCache()
        {
            return new CacheBuilder<string, byte[]>(Constants.MachineLearningRetrainingDataNamespace, _connection!).Build();
        }
    }
}

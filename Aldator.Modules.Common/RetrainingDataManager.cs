/*
 * Collects the data points that twins report for retraining. They are keyed by GetStoreKey, for
 * example "Pump__failure", and kept in the grid's retraining-data namespace. When the manager is
 * built without a connection string, they are kept in a dictionary of this process instead. In the
 * grid, AddDataAsync does its read-add-write under the object's exclusive lock, so concurrent
 * reports do not overwrite each other. SaveRetrainedAlgorithm only works with a grid connection.
 */
using Aldator.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aldator.Modules.Common;

/// <summary>
/// Keeps the data points that twins report for retraining an algorithm, in the grid under the
/// algorithm's store key, and stores a retrained algorithm. Without a grid connection the data
/// points are kept in this process only.
/// </summary>
public class RetrainingDataManager
{
    private readonly ILogger _logger;
    private readonly GridConnection? _conn;
    private readonly Cache<string, List<RetrainingData>>? _dataCache;
    private readonly Dictionary<string, List<RetrainingData>> _localData = new();

    /// <summary>
    /// This constructor chains to the logger constructor first, so _logger is set before the
    /// connection is opened.
    /// </summary>
    public RetrainingDataManager(string gridConnectionString, ILogger? logger)
        : this(logger)
    {
        _conn = GridConnection.Connect(gridConnectionString);
        _dataCache = new CacheBuilder<string, List<RetrainingData>>(Constants.MachineLearningRetrainingDataNamespace, _conn)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<List<RetrainingData>>)
            .Build();
    }

    public RetrainingDataManager(ILogger? logger)
    {
        _logger = logger ?? NullLogger.Instance;
    }

    public async Task AddDataAsync(string digitalTwinModelName, string algorithmReferenceName, RetrainingData data)
    {
        var key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(digitalTwinModelName, algorithmReferenceName);
        if (_dataCache == null)
        {
            // Without a grid, one lock guards the whole dictionary and every list in it.
            lock (_localData)
            {
                if (!_localData.TryGetValue(key, out var list))
                {
                    _localData[key] = list = new List<RetrainingData>();
                }
                list.Add(data);
            }
            return;
        }

        // The exclusive read locks the key, adding an empty list if none exists, so no other adder
        // can write between this read and the update.
        var read = await _dataCache.ReadExclusiveOrAddAsync(key, () => new List<RetrainingData>()).ConfigureAwait(false);
        if (read.Result != ServerResult.Retrieved && read.Result != ServerResult.Added)
        {
            _logger.LogError("The retraining data of {Key} could not be read: {Result}", key, read.Result);
            // On a failed read, the point is dropped; the failure is only logged, and the caller
            // is not told.
            return;
        }
        var points = read.Value ?? new List<RetrainingData>();
        points.Add(data);
        // The lock token from the read is needed to write the key and release it.
        var update = await _dataCache.UpdateAndReleaseExclusiveAsync(key, points, read.LockToken).ConfigureAwait(false);
        if (update.Result != ServerResult.Updated)
        {
            _logger.LogError("The retraining data of {Key} could not be saved: {Result}", key, update.Result);
        }
    }

    public async Task<IReadOnlyList<RetrainingData>> GetDataAsync(string digitalTwinModelName, string algorithmReferenceName)
    {
        var key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(digitalTwinModelName, algorithmReferenceName);
        if (_dataCache == null)
        {
            lock (_localData)
            {
                // A copy is returned, so callers can enumerate it while other threads keep adding.
                return _localData.TryGetValue(key, out var list) ? list.ToList() : new List<RetrainingData>();
            }
        }
        var read = await _dataCache.ReadAsync(key).ConfigureAwait(false);
        // A missing key or any failed read gives an empty list rather than an error.
        return read.Result == ServerResult.Retrieved && read.Value != null ? read.Value : new List<RetrainingData>();
    }

    /// <summary>The data points reported after <paramref name="since"/>.</summary>
    public async Task<IEnumerable<RetrainingData>> GetDataAsync(string digitalTwinModelName, string algorithmReferenceName, DateTimeOffset since)
    {
        var all = await GetDataAsync(digitalTwinModelName, algorithmReferenceName).ConfigureAwait(false);
        // The comparison is strict: a point stamped exactly at since is left out.
        return all.Where(d => d.Timestamp > since).ToList();
    }

    /// <summary>
    /// Stores a retrained algorithm's bytes in place of the old ones, and its settings' time of
    /// last update, so that the next retraining takes only the data reported after this one.
    /// </summary>
    public async Task<bool> SaveRetrainedAlgorithm(string digitalTwinModelName, string algorithmReferenceName, MemoryStream algorithm)
    {
        if (_conn == null)
        {
            _logger.LogError("A retrained algorithm cannot be stored without a grid connection.");
            return false;
        }
        var key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(digitalTwinModelName, algorithmReferenceName);
        var cache = new CacheBuilder<string, byte[]>(Constants.MachineLearningAlgorithmsNamespace, _conn).Build();
        // ToArray copies the whole stream, whatever its current position.
        var result = await cache.AddOrUpdateAsync(key, algorithm.ToArray()).ConfigureAwait(false);
        // Once the bytes are stored, any later failure returns false with the new algorithm
        // already in place.
        if (result.Result != ServerResult.Added && result.Result != ServerResult.Updated) return false;

        var settingsCache = new CacheBuilder<string, MachineLearningAlgorithmRetrainingSettings>(Constants.MachineLearningRetrainingSettingsNamespace, _conn)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MachineLearningAlgorithmRetrainingSettings>)
            .Build();
        var settings = await settingsCache.ReadAsync(key).ConfigureAwait(false);
        if (settings.Result != ServerResult.Retrieved)
        {
            _logger.LogError("The retraining settings of {Key} could not be read: {Result}", key, settings.Result);
            return false;
        }
        settings.Value.TimeOfLastUpdate = DateTimeOffset.UtcNow;
        return (await settingsCache.UpdateAsync(key, settings.Value).ConfigureAwait(false)).Result == ServerResult.Updated;
    }
}

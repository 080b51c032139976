/*
 * Runs automatic retraining of binary-classification algorithms whenever a cache object expires. A
 * background loop registers an expiration handler on a sync cache, then adds a single timer object
 * with a 60-second absolute timeout. When that object expires, the handler reads every algorithm's
 * retraining settings, retrains each one that qualifies using data newer than its last update, and
 * asks each model to reload the algorithms that retrained successfully. The registration flag is
 * static and so shared by all instances, and the loop adds the timer object only after
 * registration has succeeded.
 */
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Client.QuerySupport;
using Aldator.Modules.Common;
using Aldator.Modules.MachineLearning;
using Aldator.Modules.MLRetraining.Client;

namespace Aldator.Modules.MLRetraining
{
    public class MachineLearningRetrainingExpirationEventHandler
    {
        ILogger _logger;
        GridConnection _connection;

        /// <summary>
        /// Because it is static, an instance created after a successful registration skips
        /// registering its own handler. It stays false if registration throws, so the next loop
        /// pass tries again.
        /// </summary>
        private static bool _isObjExpirationEventRegistered = false;

        /// <summary>
        /// The timer object reserved key
        /// </summary>
        static readonly Guid _timerObjectKey = Guid.Parse("{10fac005-f878-47b7-a538-d83484dd424f}");

        /// <summary>
        /// How often the existence of the timer object is ensured
        /// </summary>
        static readonly TimeSpan _ensureTimerObjectExistsFrequency = TimeSpan.FromHours(12);

        /// <summary>
        /// Values are stored as camel-case JSON, and the only key used is the timer object key, so
        /// this cache serves to carry the expiration that triggers retraining.
        /// </summary>
        private Cache<Guid, object?>? _cacheSync;

        public MachineLearningRetrainingExpirationEventHandler(GridConnection connection, ILogger logger)
        {
            _logger = logger;
            _connection = connection;

            _cacheSync = new CacheBuilder<Guid, dynamic?>(
                Constants.MachineLearningRetrainingSyncObjectNamespace,
                connection)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<dynamic?>,
                    CamelCaseJsonSerialization.Deserialize<dynamic?>)
                .Build();

            // The loop started below is never awaited and runs for the life of the process,
            // catching its own exceptions on each pass.
            _logger.LogTrace("MachineLearningRetrainingExpirationEventHandler service is initializing.");

            // Launch management Task asynchronously:
            _ = EnsureTimerObjectExistsAsync(connection);
        }

        /// <summary>
        /// Ignores which key expired and how, and scans all retraining settings on every call.
        /// Failures are logged rather than thrown, and the result is always LeaveAlone.
        /// </summary>
        private async Task<ObjectDisposition> MachineLearningRetrainingObjectExpiredAsync(Guid expiringKey, ExpirationType expirationType)
        {
            var retrainedAlgoKeys = new List<string>();

            try
            {
                // Let's first fetch all the algorithms that are registered for auto-retraining.
                var algoRetrainingSettingsCache = AnomalyDetectionManager.GetAlgoRetrainingSettingsCache(_connection);
                // Lists every key in the settings cache; if the cache lookup gives null, algoKeys
                // is null and nothing is retrained.
                var algoKeys = algoRetrainingSettingsCache?.QueryObjects().SelectKeys(algoRetrainingSettingsCache).ToList();

                string? digitalTwinName = string.Empty;

                if (algoKeys != null && algoKeys.Any())
                {
                    foreach (var algoKey in algoKeys)
                    {
                        if (algoRetrainingSettingsCache != null)
                        {
                            var algoSettingsResponse = await algoRetrainingSettingsCache.ReadAsync(algoKey);

                            // A read that does not come back as Retrieved skips that key without
                            // logging.
                            if (algoSettingsResponse.Result == ServerResult.Retrieved)
                            {
                                MachineLearningAlgorithmRetrainingSettings algoSettings = algoSettingsResponse.Value;

                                digitalTwinName = algoSettings.DigitalTwinModelName;
                                var minimumNumberOfDataPointsForRetraining = algoSettings.MinimumNumberOfDataPointsForRetraining;
                                var minimumTimeBetweenRetrainings = TimeSpan.FromMinutes(algoSettings.MinimumTimeBetweenRetrainingsInMinutes);
                                var algoReferenceName = algoSettings.AlgorithmReferenceName;
                                var timeOfLastUpdateOfAlgo = algoSettings.TimeOfLastUpdate;

                                // Checks run in this order: algorithm type, retraining level,
                                // presence of new data, time since the last update, then data
                                // point count. The first failing check moves on to the next key.
                                if (algoSettings.AlgorithmType == BinaryClassificationAlgorithm.TensorFlowModel)
                                {
                                    _logger.LogInformation("Skipping - Tensorflow algorithms are not supported for auto-retraining.");
                                    continue;
                                }

                                if (algoSettings.AutoRetrainingLevel != RetrainingLevel.Immediate)
                                {
                                    _logger.LogInformation("Skipping - This algorithm is not set for auto-retraining.");
                                    continue;
                                }

                                try
                                {
                                    var retrainingDataMngr = new RetrainingDataManager(_connection.ConnectionString, _logger);

                                    if (retrainingDataMngr != null)
                                    {
                                        // Only data newer than the algorithm's last update is
                                        // requested, so the count check below measures points
                                        // gathered since the previous training.
                                        var newTrainingData = await retrainingDataMngr.GetDataAsync(digitalTwinName, algoReferenceName, timeOfLastUpdateOfAlgo);
                                        if (newTrainingData == null || !newTrainingData.Any())
                                        {
                                            _logger.LogInformation("No new training data was found.");
                                            continue;
                                        }

                                        var now = DateTimeOffset.UtcNow;

                                        // Check whether enough time has elapsed since the last update of the algorithm and do not
                                        // execute the next query if haven't:
                                        var timeSinceLastUpdateOfAlgo = now.Subtract(timeOfLastUpdateOfAlgo);
                                        // Example: last update at 10:00, now 10:30, and a
                                        // 60-minute minimum give 30 minutes elapsed, so retraining
                                        // is skipped; from 11:00 on, this check passes.
                                        if (timeSinceLastUpdateOfAlgo < minimumTimeBetweenRetrainings)
                                        {
                                            _logger.LogInformation($"No need to retrain {algoKey} yet. Last retraining was {timeOfLastUpdateOfAlgo.ToString("F")}. Time since last update is {timeSinceLastUpdateOfAlgo.TotalMinutes} minutes and the minimum time between retrainings is {minimumTimeBetweenRetrainings}.");
                                            continue;
                                        }

                                        // Check there are enough new data points:
                                        if (newTrainingData.Count() < minimumNumberOfDataPointsForRetraining)
                                        {
                                            // A count equal to the minimum passes; with a minimum
                                            // of 500, 499 new points land here.
                                            _logger.LogInformation($"No need to retrain {algoKey} yet. Number of new datapoints since last retraining: {newTrainingData.Count()}.");
                                            continue;
                                        }

                                        // Create an an ML algorithm instance and Retrain it with the new datapoints:
                                        var anomalyDetectionManager = new AnomalyDetectionManager(digitalTwinName, algoReferenceName, _connection.ConnectionString, _logger);

                                        // Retraining needs at least one column mapping from the
                                        // loaded algorithm info; without one, nothing is retrained
                                        // and an error is logged.
                                        if (anomalyDetectionManager != null && anomalyDetectionManager.AlgorithmInfo?.ColumnMappings?.Count > 0)
                                        {
                                            _logger.LogInformation("Retraining algorithm with new data points...");

                                            // Only a true result records the key for reload; a
                                            // false result is not logged.
                                            bool result = await anomalyDetectionManager.RetrainBinaryClassificationModelAsync(newTrainingData.ToList(), anomalyDetectionManager.AlgorithmInfo.ColumnMappings);
                                            if (result)
                                            {
                                                // Successful (re)training, remember the algorithm so it gets reloaded.
                                                retrainedAlgoKeys.Add(algoKey);
                                            }
                                        }
                                        else
                                        {
                                            _logger.LogError("Something else happened.");
                                        }
                                    }
                                    else
                                    {
                                        _logger.LogError("The retraining data manager is not configured.");
                                    }
                                }
                                catch (Exception eInner)
                                {
                                    // Catching here confines a failure to one algorithm, so the
                                    // remaining keys are still processed and earlier successes are
                                    // still reloaded.
                                    _logger.LogError($"An error occurred while processing algorithm {algoReferenceName} for model {digitalTwinName}: {eInner.Message}");
                                }

                                algoReferenceName = null;
                            }
                        }
                    }
                }

                // Then request a reload of the algorithms that were successfully retrained and stored, each from its own model:
                if (retrainedAlgoKeys.Count() > 0)
                {
                    // Keys are grouped by the text before the first "__". Example: Pump__A,
                    // Pump__B and Fan__C give two requests, Pump with [Pump__A, Pump__B] and Fan
                    // with [Fan__C]; a key without "__" forms its own group.
                    foreach (var model in retrainedAlgoKeys.GroupBy(k => k.Split("__")[0]))
                        MLRetrainingManager.SendMachineLearningAlgorithmReloadRequest(_connection, model.Key, model.ToList(), _logger);
                }
                else
                {
                    _logger.LogTrace("No ML algorithm needs to be reloaded.");
                }

                algoRetrainingSettingsCache = null;
                digitalTwinName = null;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the return below still runs, so no failure
                // escapes the expiration callback.
                _logger.LogCritical(ex.Message);
            }

            return ObjectDisposition.LeaveAlone;
        }

        private async Task EnsureOBEventHandlerIsRegistered(GridConnection conn)
        {
            if (!_isObjExpirationEventRegistered)
            {
                try
                {
                    _logger.LogTrace("MachineLearningRetrainingExpirationEventHandler service: setting up the expiration handler.");

                    // Binds the retraining method to expirations in _cacheSync, so the timer
                    // object's timeout is what triggers retraining.
                    ServiceEvents.SetExpirationHandler(_cacheSync, MachineLearningRetrainingObjectExpiredAsync);

                    _logger.LogTrace("MachineLearningRetrainingExpirationEventHandler service: the expiration handler is registered.");

                    _isObjExpirationEventRegistered = true;
                }
                catch (Exception e)
                {
                    _logger.LogError($"EnsureOBEventHandlerIsRegistered exception: {e.Message}.");
                }
            }
        }

        /// <summary>
        /// Runs forever: each pass makes sure the handler is registered, adds the timer object if
        /// registration has succeeded, then waits 12 hours.
        /// </summary>
        private async Task EnsureTimerObjectExistsAsync(GridConnection conn)
        {
            while (true)
            {
                try
                {
                    await EnsureOBEventHandlerIsRegistered(conn);

                    if (_isObjExpirationEventRegistered && _cacheSync != null)
                    {
                        var retrainingPolicyBuilder = _cacheSync.GetPolicyBuilder();
                        retrainingPolicyBuilder.Timeout = TimeSpan.FromSeconds(60);
                        // With an absolute timeout, the object expires 60 seconds after it is
                        // added, whether or not it is accessed, and that expiration fires the
                        // retraining handler.
                        retrainingPolicyBuilder.TimeoutType = TimeoutType.Absolute;

                        var response = await _cacheSync.AddAsync(_timerObjectKey, "MLRetrainingSyncObject", retrainingPolicyBuilder.Build());
                        if (response.Result == ServerResult.Added)
                        {
                            _logger.LogTrace($"Machine Learning Retraining - EnsureTimerObjectExistsAsync: a new object with the key {_timerObjectKey} was added to the store.");
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions whose inner exception comes from System.Net.Sockets are not
                    // logged. Every exception is absorbed, so the loop always reaches the delay
                    // and continues.
                    if (e.InnerException == null || (e.InnerException != null && e.InnerException.Source != "System.Net.Sockets"))
                    {
                        _logger.LogError($"Machine Learning Retraining - EnsureTimerObjectExistsAsync exception: {e.Message}.");
                    }
                }

                await Task.Delay(_ensureTimerObjectExistsFrequency).ConfigureAwait(false);
            }
        }
    }
}

/*
 * Builds the set of anomaly detectors for a module. The module's configuration lists algorithm
 * reference names, and for each one the trained algorithm's metadata and serialized bytes are read
 * from two grid caches under the same store key. Each pair is wrapped in an
 * AnomalyDetectionManager and registered in a dictionary keyed by reference name. Each detector is
 * then run once on an all-zero input so its lazy setup happens before the first real detection. A
 * failure for one algorithm is logged and skipped, so the returned dictionary holds only the
 * detectors that were built and may be empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.MachineLearning;
using Aldator.Modules.DigitalTwin.Abstractions;
using System.Linq;

namespace Aldator.Modules.Hosting
{
    internal static class AnomalyDetectionProviderConfig
    {
        public static IDictionary<string, IAnomalyDetectionProvider> Retrieve(string modelName, ModulePackage modulePackage, ILogger logger)
        {
            // A concurrent dictionary is handed back to callers, so it supports reads and updates
            // from several threads after this method returns. When nothing is configured it is
            // returned empty, never null.
            IDictionary<string, IAnomalyDetectionProvider> anomalyDetectionProviders = new ConcurrentDictionary<string, IAnomalyDetectionProvider>();

            // The parameter named modelName is used here as the module configuration key.
            var moduleConfigCacheResponse = modulePackage.ModuleConfigCache.Read(modelName);
            if (moduleConfigCacheResponse.Result != ServerResult.Retrieved)
            {
                logger.LogInformation("Unable to read module configuration for module '{ModuleName}' from the AldaTor service. Result: {Result}", modelName, moduleConfigCacheResponse.Result);
                return anomalyDetectionProviders;
            }

            if (moduleConfigCacheResponse.Value.MachineLearningAlgorithms.Count == 0)
            {
                logger.LogInformation("No machine learning algorithm has been set for module '{ModuleName}'.", modelName);
                return anomalyDetectionProviders;
            }

            foreach (var providerString in moduleConfigCacheResponse.Value.MachineLearningAlgorithms)
            {
                // Registrations run one after another. A failure for one algorithm only logs and
                // returns, so the remaining algorithms are still tried.
                CreateAnomalyDetectionProviderFromStoreAndRegister(modelName, providerString, modulePackage, modulePackage.GridConnection, anomalyDetectionProviders, logger);
            }

            return anomalyDetectionProviders;
        }

        internal static void CreateAnomalyDetectionProviderFromStoreAndRegister(string modelName,
                                                                      string algorithmReferenceName,
                                                                      ModulePackage modulePackage,
                                                                      GridConnection conn,
                                                                      IDictionary<string, IAnomalyDetectionProvider> anomalyDetectionProviders,
                                                                      ILogger logger)
        {
            // Metadata and content share the key built from the model name and algorithm reference
            // name, so both must be present under that key. If either read fails, nothing is
            // registered.
            var metadataResponse = AnomalyDetectionManager.GetAlgoInfoCache(modulePackage.GridConnection).Read(MachineLearningTrainedAlgorithmInfo.GetStoreKey(modelName, algorithmReferenceName));

            if (metadataResponse.Result != ServerResult.Retrieved)
            {
                logger.LogError($"Unable to retrieve metadata for algorithm {algorithmReferenceName} and model {modelName}.");
                return;
            }

            MachineLearningTrainedAlgorithmInfo info = metadataResponse.Value;

            var contentResponse = AnomalyDetectionManager.GetAlgoContentCache(modulePackage.GridConnection).Read(MachineLearningTrainedAlgorithmInfo.GetStoreKey(modelName, algorithmReferenceName));

            if (contentResponse.Result != ServerResult.Retrieved)
            {
                logger.LogError($"Unable to retrieve algorithm bytes for algorithm {algorithmReferenceName}.");
                return;
            }

            byte[] algoBytes = contentResponse.Value;

            RegisterAnomalyProvider(modelName, info, algoBytes, anomalyDetectionProviders, modulePackage.GridConnection, logger);
        }

        internal static void RegisterAnomalyProvider(string modelName,
                                            MachineLearningTrainedAlgorithmInfo algoInfo,
                                            byte[] algoBytes,
                                            IDictionary<string, IAnomalyDetectionProvider> anomalyDetectionProviders,
                                            GridConnection gridConnection,
                                            ILogger logger)
        {
            AnomalyDetectionManager? detector;

            logger.LogInformation("Attempting to register Anomaly Provider for DT Model: " + modelName + " - " + algoInfo.ReferenceName);

            try
            {
                detector = new AnomalyDetectionManager(algoInfo, algoBytes, gridConnection, logger);
                // Stored under the ReferenceName from the algorithm's own metadata, so a later
                // registration with the same name replaces the earlier detector rather than
                // failing.
                anomalyDetectionProviders[algoInfo.ReferenceName] = detector;
            }
            catch (Exception e)
            {
                logger.LogError(e, $"Failed to initialize the anomaly detection provider. Verify that the anomaly detection manager entries are correct in the store.");
                return;
            }

            logger.LogInformation("The Anomaly Detection Provider has been successfully initialized.");

            // Test detection to "warm up" the anomaly detection processing model. Since the underlying model uses lazy initialization, we can speed it up slightly by doing a test detection
            // when we initialize the detector. This will help us improve performance of the first detection call.
            try
            {
                var warmUpDictionary = new Dictionary<string, float>();

                // The lifted comparison is false when detector or AlgorithmInfo is null, so
                // warm-up is skipped in that case. It is also skipped when there are no column
                // mappings.
                if (detector?.AlgorithmInfo?.ColumnMappings.Count() > 0)
                {
                    foreach (var column in detector.AlgorithmInfo.ColumnMappings)
                    {
                        // Only mapped columns, those whose InternalIndex is not -1, get a zero
                        // input. For mappings A at 0, B at -1 and C at 1, the warm-up input is {A:
                        // 0, C: 0}. A repeated column name makes Add throw, and the catch below
                        // logs it.
                        if (column.InternalIndex != -1) { warmUpDictionary.Add(column.ColumnName, 0.0f); }
                    }

                    anomalyDetectionProviders[detector.AlgorithmInfo.ReferenceName].DetectAnomaly(warmUpDictionary);

                    logger.LogInformation("The Anomaly Detection Provider has been warmed up for optimal performance from the first call.");
                }
            }
            catch (Exception ex)
            {
                // A warm-up failure is only logged; the detector stays registered and usable.
                logger.LogError("Failed to warm up the Anomaly Detection Provider: " + ex.Message + ".");
            }
        }
    }
}

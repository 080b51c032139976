/*
 * Builds a map from algorithm reference name to anomaly detection provider for one module. The
 * module's config lists algorithm reference names. For each one, the trained algorithm's metadata
 * and model bytes are read from two grid caches under the same store key, used to construct an
 * AnomalyDetectionManager, and registered in the map. Each new provider is then called once with
 * zero-valued features to warm it up. A failure for one algorithm is logged and skips only that
 * algorithm, so the returned dictionary may be empty or partial but is never null.
 */
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.MachineLearning;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace Aldator.Modules.Hosting;

static class AnomalyDetectionProviderConfig
{
    /// <summary>
    /// modelName keys the module config read here and, below, the algorithm store keys. Both early
    /// exits return the empty dictionary rather than null.
    /// </summary>
    public static Dictionary<string, IAnomalyDetectionProvider> Retrieve(string modelName, ModulePackage modulePackage, ILogger logger)
    {
        Dictionary<string, IAnomalyDetectionProvider> anomalyDetectionProviders = [];

        var configResponse = modulePackage.ModuleConfigCache.Read(modelName);

        if (configResponse.Result != ServerResult.Success)
        {
            logger.LogInformation("Unable to read module configuration for module '{ModuleName}' from the AldaTor service. Result: {Result}",
            modelName, configResponse.Result);

            return anomalyDetectionProviders;
        }

        if (configResponse.Value.MachineLearningAlgorithms.Count == 0)
        {
            logger.LogInformation("No machine learning algorithm has been set for module '{ModuleName}'.", modelName);

            return anomalyDetectionProviders;
        }

        // Names are processed in list order into the same dictionary. Registration assigns by the
        // stored ReferenceName, so entries that resolve to the same reference name leave only the
        // last one.
        foreach (var algorithmReferenceName in configResponse.Value.MachineLearningAlgorithms)
        {
            CreateAnomalyDetectionProviderFromStoreAndRegister(modelName, algorithmReferenceName, modulePackage, modulePackage.GridConnection, anomalyDetectionProviders, logger);
        }

        return anomalyDetectionProviders;
    }

    /// <summary>
    /// Both reads use the same key built from model name and reference name, one against the
    /// metadata cache and one against the content cache. Metadata must be read successfully before
    /// the bytes are fetched, and either failure logs and leaves the dictionary unchanged.
    /// </summary>
    internal static void CreateAnomalyDetectionProviderFromStoreAndRegister(string modelName, string algorithmReferenceName, ModulePackage modulePackage, GridConnection conn, Dictionary<string, IAnomalyDetectionProvider> anomalyDetectionProviders, ILogger logger)
    {
        // Fetch algorithm definition from Store
        CacheResponse<string, MachineLearningTrainedAlgorithmInfo> algorithmInfoGetResponse =
            AnomalyDetectionManager.GetAlgoInfoCache(modulePackage.GridConnection).Read(MachineLearningTrainedAlgorithmInfo.GetStoreKey(modelName, algorithmReferenceName));

        if (algorithmInfoGetResponse.Result != ServerResult.Success)
        {
            logger.LogError($"Unable to retrieve metadata for algorithm {algorithmReferenceName} and model {modelName}.");
            return;
        }

        var algoInfo = algorithmInfoGetResponse.Value;

        CacheResponse<string, byte[]> algoBytesResponse =
                AnomalyDetectionManager.GetAlgoContentCache(modulePackage.GridConnection).Read(MachineLearningTrainedAlgorithmInfo.GetStoreKey(modelName, algorithmReferenceName));

        if (algoBytesResponse.Result != ServerResult.Success)
        {
            logger.LogError("Unable to retrieve algorithm bytes for algorithm " + algorithmReferenceName + ".");
            return;
        }

        byte[] algoBytes = algoBytesResponse.Value;

        RegisterAnomalyProvider(modelName, algoInfo, algoBytes, anomalyDetectionProviders, modulePackage.GridConnection, logger);
    }

    internal static void RegisterAnomalyProvider(string modelName, MachineLearningTrainedAlgorithmInfo algoInfo, byte[] algoBytes, Dictionary<string, IAnomalyDetectionProvider> anomalyDetectionProviders, GridConnection gridConnection, ILogger logger)
    {
        logger.LogInformation("Attempting to register Anomaly Provider for DT Model: " + modelName + " - " + algoInfo.ReferenceName);

        AnomalyDetectionManager? provider;

        // The provider enters the map only if construction succeeds. A throwing constructor leaves
        // no entry and skips the warm-up.
        try
        {
            provider = new AnomalyDetectionManager(algoInfo, algoBytes, gridConnection, logger);
            anomalyDetectionProviders[algoInfo.ReferenceName] = provider;
        }
        catch (System.Exception e)
        {
            logger.LogError(e, "Failed to initialize the anomaly detection provider. Verify that the anomaly detection manager entries are correct in the store.");
            return;
        }

        logger.LogInformation("The Anomaly Detection Provider has been successfully initialized.");

        // Warm-up errors are caught separately, so a provider that was built but fails its test
        // call stays registered in the map.
        try
        {
            Dictionary<string, float> testFeatures = [];
            // Warm-up runs only when at least one column mapping exists. A null provider or null
            // AlgorithmInfo makes the lifted comparison false, which skips it.
            if (provider?.AlgorithmInfo?.ColumnMappings.Count() > 0)
            {
                foreach (var columnMapping in provider.AlgorithmInfo.ColumnMappings)
                {
                    // Mappings with InternalIndex -1 are left out of the test input. For mappings
                    // A at index 0 and B at -1, the warm-up call receives just {A: 0}.
                    if (columnMapping.InternalIndex != -1)
                    {
                        testFeatures.Add(columnMapping.ColumnName, 0.0f);
                    }
                }

                // this warm up ensures that first call has the same performance as all the nexts
                anomalyDetectionProviders[provider.AlgorithmInfo.ReferenceName].DetectAnomaly(testFeatures);

                logger.LogInformation("The Anomaly Detection Provider has been warmed up for optimal performance from the first call.");
            }
        }
        catch (System.Exception e)
        {
            logger.LogError($"Failed to warm up the Anomaly Detection Provider: {e.Message}.");
            return;
        }
    }
}

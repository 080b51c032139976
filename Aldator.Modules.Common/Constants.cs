using Aldator.Client.KeyEncoding;

namespace Aldator.Modules.Common;

/// <summary>Names of the grid namespaces and keys that the modules, the connectors and the tools share.</summary>
public static class Constants
{
    public const string LogMessagesNamespace = "__aldator_log_messages";
    public const string ProviderDirectoryNamespace = "__aldator_provider_directory";
    public const string PersistenceProviderDirectoryKey = "PersistenceProviders";
    public const string AlertProviderDirectoryKey = "AlertProviders";
    public const string PersistenceProviderDefinitionsNamespace = "__aldator_persistence_provider_definitions";
    public const string AlertProviderDefinitionsNamespace = "__aldator_alert_provider_definitions";
    public const string ModuleConfigsNamespace = "__aldator_module_configs";
    public const string SydavanObjectPropertyInfoNamespace = "__aldator_object_property_info";
    public const string CsvPropertyInfoNamespace = "__aldator_csv_property_info";
    public const string ModuleAiMetadataNamespace = "__aldator_module_ai_metadata";
    public const string RulesEngineModelDefinitionsNamespace = "__aldator_rules_engine_model_definitions";
    public const string StatsMetadataNamespace = "__aldator_stats_metadata";
    public const string MetricsNamespace = "__aldator_metrics";
    public const string MachineLearningAlgorithmMetadataNamespace = "__aldator_ml_algorithm_metadata";
    public const string MachineLearningAlgorithmsNamespace = "__aldator_ml_algorithms";
    public const string MachineLearningRetrainingSettingsNamespace = "__aldator_ml_retraining_settings";
    public const string MachineLearningRetrainingDataNamespace = "__aldator_ml_retraining_data";
    public const string MachineLearningRetrainingSyncObjectNamespace = "__aldator_ml_retraining_sync";

    /// <summary>How many timers one twin instance may run at once.</summary>
    public const int MAX_NUMBER_OF_TIMERS = 5;

    /// <summary>The namespace of the message recording player's twins, whose messages are replays.</summary>
    public static readonly uint MessagePlayerAppId = CacheNameExtensions.ToAppId("MessageRecordingPlayer");

    /// <summary>The name of the invocation grid that hosts a twin model or module.</summary>
    public static string CreateModuleIGName(string moduleName)
    {
        return "__aldator_module_IG_" + moduleName;
    }
}

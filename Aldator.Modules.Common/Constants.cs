namespace Aldator.Modules.Common;

/// <summary>
/// Names of the grid caches and invocation grids the modules share.
/// </summary>
public static class Constants
{
    /// <summary>Rule-based model definitions, by model name.</summary>
    public const string RulesEngineModelDefinitionsNamespace = "__aldator_rules_engine_model_definitions";

    /// <summary>Per model, the CSV column types ("double", "boolean", "string", ...) for loading twins from a CSV file.</summary>
    public const string CsvPropertyInfoNamespace = "__aldator_csv_property_info";

    /// <summary>Trained algorithms' metadata, by store key ("{model}__{algorithm}").</summary>
    public const string MachineLearningAlgorithmMetadataNamespace = "__aldator_ml_algorithm_metadata";

    /// <summary>Trained algorithms' retraining settings, by store key.</summary>
    public const string MachineLearningRetrainingSettingsNamespace = "__aldator_ml_retraining_settings";

    /// <summary>Trained algorithms' content (ML.NET zip or ONNX file), by store key.</summary>
    public const string MachineLearningAlgorithmsNamespace = "__aldator_ml_algorithms";

    /// <summary>Data points reported for retraining, by store key.</summary>
    public const string MachineLearningRetrainingDataNamespace = "__aldator_ml_retraining_data";

    /// <summary>The name of the invocation grid that runs a module (or a rule-based model).</summary>
    public static string CreateModuleIGName(string moduleName) => $"__aldator_{moduleName}_IG";
}

namespace Aldator.Modules.Common;

/// <summary>The ML.NET binary-classification trainers, and ONNX models (<see cref="TensorFlowModel"/>).</summary>
public enum BinaryClassificationAlgorithm
{
    AveragedPerceptron,
    FastForest,
    FastTree,
    FieldAwareFactorizationMachine,
    LightGBM,
    LbfgsLogisticRegression,
    LinearSupportVectorMachine,
    SdcaLogisticRegression,
    SgdCalibrated,
    SymbolicSgdLogisticRegression,
    TensorFlowModel
}

/// <summary>How far a trained algorithm is kept up to date with the data its twins report.</summary>
public enum RetrainingLevel
{
    /// <summary>No data is gathered and the algorithm is not retrained.</summary>
    None,
    /// <summary>Reported data is kept, but the algorithm is not retrained.</summary>
    GatherDataOnly,
    /// <summary>Reported data is kept and the algorithm is retrained with it automatically.</summary>
    Immediate
}

/// <summary>Maps a column of the training file to a twin property; an <see cref="InternalIndex"/> of -1 marks the label column.</summary>
public class MachineLearningColumnMapping
{
    public string ColumnName { get; set; } = string.Empty;

    public int ColumnPositionInFile { get; set; }

    public int InternalIndex { get; set; }
}

/// <summary>Describes a trained algorithm stored in the grid for one twin model.</summary>
public class MachineLearningTrainedAlgorithmInfo
{
    public string ReferenceName { get; set; } = string.Empty;

    public string DigitalTwinModelName { get; set; } = string.Empty;

    public BinaryClassificationAlgorithm AlgorithmType { get; set; }

    public List<MachineLearningColumnMapping> ColumnMappings { get; set; } = new();

    /// <summary>The key of a model's algorithm in the ML namespaces: "{model}__{referenceName}".</summary>
    public static string GetStoreKey(string digitalTwinModelName, string referenceName)
    {
        return digitalTwinModelName + "__" + referenceName;
    }
}

/// <summary>When and how a trained algorithm is retrained.</summary>
public class MachineLearningAlgorithmRetrainingSettings
{
    public string DigitalTwinModelName { get; set; } = string.Empty;

    public string AlgorithmReferenceName { get; set; } = string.Empty;

    public BinaryClassificationAlgorithm AlgorithmType { get; set; }

    public RetrainingLevel AutoRetrainingLevel { get; set; }

    public int MinimumNumberOfDataPointsForRetraining { get; set; }

    public int MaximumNumberOfDataPointsToHold { get; set; }

    public int MinimumTimeBetweenRetrainingsInMinutes { get; set; }

    public DateTimeOffset TimeOfLastUpdate { get; set; }

    /// <summary>Whether the trainer can be fed new data: every ML.NET trainer, but not an imported ONNX model.</summary>
    public static bool SupportsAutomatedRetraining(BinaryClassificationAlgorithm algorithm)
    {
        return algorithm != BinaryClassificationAlgorithm.TensorFlowModel;
    }
}

/// <summary>One data point reported by a twin for retraining: the feature values and whether they were an anomaly.</summary>
public class RetrainingData
{
    public IEnumerable<float> Values { get; set; } = Array.Empty<float>();

    public bool IsAnomaly { get; set; }

    public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.UtcNow;
}

using Microsoft.ML.Data;

namespace Aldator.Modules.MachineLearning
{
    /// <summary>
    /// Base of the rows given to a trained algorithm: Count is the number of property values the row holds.
    /// </summary>
    public abstract class MachineLearningData
    {
        [NoColumn]
        public int Count { get; protected set; }
    }

    /// <summary>
    /// Whether an algorithm runs in ML.NET or is an imported ONNX model (exported from TensorFlow).
    /// </summary>
    public enum PredictionModelType
    {
        MLDotNet,
        TensorFlow
    }
}

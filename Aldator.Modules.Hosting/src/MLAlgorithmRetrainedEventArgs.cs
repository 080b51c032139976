namespace Aldator.Modules.Hosting;

/// <summary>Names the model and the algorithm that the retraining worker asked this worker to reload.</summary>
public class MLAlgorithmRetrainedEventArgs : EventArgs
{
    public required string ModelName { get; init; }

    public required string AlgorithmName { get; init; }
}

namespace Aldator.Modules.DigitalTwin.Abstractions.Exceptions;

/// <summary>Thrown when a model's simulation cannot go on.</summary>
public class ModelSimulationException : Exception
{
    public ModelSimulationException(string message) : base(message)
    {
    }

    public ModelSimulationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/*
 * Exception type with the three standard constructors: no arguments, a message, or a message and
 * an inner exception.
 */
namespace Aldator.Modules.DigitalTwin.Common;

public class AzureDigitalTwinsProviderException : Exception
{
    public AzureDigitalTwinsProviderException()
    {
    }

    public AzureDigitalTwinsProviderException(string message) : base(message)
    {
    }

    public AzureDigitalTwinsProviderException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

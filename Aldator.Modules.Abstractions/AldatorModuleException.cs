/*
 * An Exception subclass that adds nothing beyond passing a message, and optionally an inner
 * exception, to its base.
 */
namespace Aldator.Modules.Abstractions;

public class AldatorModuleException : Exception
{
    public AldatorModuleException(string message) : base(message)
    {
    }

    public AldatorModuleException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

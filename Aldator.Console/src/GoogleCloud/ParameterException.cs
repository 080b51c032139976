using System;

namespace Aldator.Console.GoogleCloud
{
/// <summary>
/// An exception that is throw when there is a problem with a parameter to a function.
/// </summary>
///
class ParameterException : Exception
    {
/// <summary>
/// Constructs a ParameterException with the specified message.
/// </summary>
///
    internal ParameterException(string message) 
        : base(message)
        { }
    }
}

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions;

/// <summary>
/// Exception for use when something goes wrong when doing operations in the mock environment provided during linting.
/// </summary>
public class MockEnvironmentException : Exception
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public MockEnvironmentException() : base()
    { }
}

namespace Aldator.Modules.DigitalTwin.RulesEngine.Client
{
    /// <summary>
    /// Represents startup parameters for the Rules Engine client, containing the model name.
    /// </summary>
    /// <param name="ModelName">The name of the model.</param>
    public record RulesEngineStartupParams(string ModelName);
}

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser;

/// <summary>
/// Represents a single validation error produced when parsing a rule.
/// </summary>
public class ValidationError
{
    /// <summary>
    /// Gets or sets the position (index) in the rule text where the error occurs.
    /// </summary>
    public int Position { get; set; }

    /// <summary>
    /// Gets or sets the name of the rule that contains the error.
    /// </summary>
    public string RuleName { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the human-readable error message.
    /// </summary>
    public string ErrorMessage { get; set; } = string.Empty;
}

using System.Collections.Generic;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser;

/// <summary>
/// Represents a parsed rule expression.
/// </summary>
public class ParsedRule
{
    /// <summary>
    /// Gets or sets the name of the rule.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets the original text of the rule.
    /// </summary>
    public string? OriginalRuleText { get; set; }

    /// <summary>
    /// Gets or sets the condition expression for the rule.
    /// </summary>
    public Expression? Condition { get; set; }

    /// <summary>
    /// Gets or sets the actions to be performed if the rule condition is met.
    /// </summary>
    public List<Expression>? Actions { get; set; }
}

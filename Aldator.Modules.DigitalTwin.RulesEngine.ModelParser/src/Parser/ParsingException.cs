/*
 * Exception for rule parsing errors that records where the error occurred, which rule it was in,
 * and the offending token text.
 */
using System;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser;

public class ParsingException : Exception
{
    /// <summary>
    /// Defaults to 0 when the thrower does not set it.
    /// </summary>
    public int Position { get; set; }
    public string RuleName { get; set; } = string.Empty;
    public string TokenValue { get; set; } = string.Empty;

    public ParsingException(string message) : base(message) {}
}

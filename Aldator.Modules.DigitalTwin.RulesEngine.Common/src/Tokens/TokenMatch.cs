namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.Tokens
{
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

    /// <summary>
    /// The result of matching one token definition at the start of the remaining rule text.
    /// </summary>
    public class TokenMatch
    {
        public bool IsMatch { get; set; }

        public TokenType TokenType { get; set; }

        public string Value { get; set; } = string.Empty;

        public string RemainingText { get; set; } = string.Empty;
    }
}

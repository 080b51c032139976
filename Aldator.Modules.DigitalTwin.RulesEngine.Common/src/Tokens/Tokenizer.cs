/*
 * Turns rule text into a list of DslToken. Each token's position is its character offset in the
 * original text. The definitions set by InitializeTokenDefinitions are tried in order at the start
 * of the remaining text after leading whitespace is skipped. Matched text is trimmed into the
 * token value, and unmatched text becomes Invalid tokens so scanning continues.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.Tokens
{
    using System;
    using System.Collections.Generic;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

    /// <summary>
    /// Splits a rule's text into tokens. Text that no definition matches becomes an Invalid token
    /// (which the parser reports); the list always ends with a None token.
    /// </summary>
    public class Tokenizer
    {
        /// <summary>
        /// Empty until InitializeTokenDefinitions runs. With no definitions, every run of
        /// non-whitespace text becomes an Invalid token.
        /// </summary>
        private List<TokenDefinition> _tokenDefinitions = new List<TokenDefinition>();

        public void InitializeTokenDefinitions(List<TokenDefinition> tokenDefinitions)
        {
            _tokenDefinitions = tokenDefinitions ?? throw new ArgumentNullException(nameof(tokenDefinitions));
        }

        /// <summary>
        /// Null text is read as empty and gives just the None token at position 0.
        /// </summary>
        public List<DslToken> Tokenize(string text)
        {
            var tokens = new List<DslToken>();
            var remainingText = text ?? string.Empty;
            var position = 0;

            while (remainingText.Length > 0)
            {
                // Skipped whitespace still advances position, so positions stay offsets into the
                // original text. Trailing whitespace ends the loop here.
                var trimmed = remainingText.TrimStart();
                position += remainingText.Length - trimmed.Length;
                remainingText = trimmed;
                if (remainingText.Length == 0)
                {
                    break;
                }

                var match = FindMatch(remainingText);
                if (!match.IsMatch)
                {
                    // Unmatched text is cut at the next space, tab, CR or LF. For example, "a @b
                    // c" gives an identifier a, Invalid "@b" and an identifier c.
                    var end = remainingText.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
                    var invalidText = end < 0 ? remainingText : remainingText.Substring(0, end);
                    tokens.Add(new DslToken(TokenType.Invalid, invalidText, position));
                    position += invalidText.Length;
                    remainingText = remainingText.Substring(invalidText.Length);
                    continue;
                }

                var value = match.Value;
                if (match.TokenType == TokenType.StringLiteral)
                {
                    // Drops both quote characters, so 'abc' becomes abc.
                    value = value.Substring(1, value.Length - 2);
                }
                else if (match.TokenType == TokenType.Function)
                {
                    // Removes inner blanks, so "max (" is stored as "max(".
                    value = value.Replace(" ", string.Empty).Replace("\t", string.Empty);
                }

                tokens.Add(new DslToken(match.TokenType, value, position));
                // Advances by the matched source text rather than the trimmed value, so a string's
                // quotes are still counted.
                position += match.Value.Length;
                remainingText = match.RemainingText;
            }

            // The sentinel None token's position equals the length of the text.
            tokens.Add(new DslToken(TokenType.None, string.Empty, position));
            return tokens;
        }

        private TokenMatch FindMatch(string text)
        {
            foreach (var definition in _tokenDefinitions)
            {
                var match = definition.Match(text);
                if (match.IsMatch)
                {
                    return match;
                }
            }

            return new TokenMatch { IsMatch = false, RemainingText = text };
        }
    }
}

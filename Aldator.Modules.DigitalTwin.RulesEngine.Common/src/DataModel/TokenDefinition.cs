/*
 * Pairs a token type with a case-insensitive regular expression. Match reports whether the
 * expression matches the given text and returns the matched value along with the text left after
 * it.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.Tokens;
    using System.Text.RegularExpressions;

    public class TokenDefinition
    {
        private readonly Regex _regex;
        private readonly TokenType _returnsToken;

        public TokenDefinition(TokenType returnsToken, string regexPattern)
        {
            _regex = new Regex(regexPattern, RegexOptions.IgnoreCase);
            _returnsToken = returnsToken;
        }

        internal TokenMatch Match(string inputString)
        {
            var match = _regex.Match(inputString);
            if (match.Success)
            {
                var remainingText = string.Empty;
                // Remaining text drops the first match.Length characters. That is the text after
                // the token only when the match begins at index 0, as with a pattern starting with
                // ^: "^\d+" on "12 > x" gives "12" and " > x". A match that covers the whole input
                // leaves empty text.
                if (match.Length != inputString.Length)
                {
                    remainingText = inputString.Substring(match.Length);
                }

                return new TokenMatch
                {
                    IsMatch = true,
                    RemainingText = remainingText,
                    TokenType = _returnsToken,
                    Value = match.Value
                };
            }
            return new TokenMatch
            {
                IsMatch = false
            };
        }
    }
}

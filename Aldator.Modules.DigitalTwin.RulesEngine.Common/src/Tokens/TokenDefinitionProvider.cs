/*
 * Gives the ordered token definitions that the tokenizer tries at the start of the remaining text.
 * The first definition that matches wins, so order decides between overlapping patterns.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.Tokens
{
    using System;
    using System.Collections.Generic;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

    /// <summary>
    /// The token definitions of the rule language, tried in order at the start of the remaining text.
    /// Language versions 1 and 2 share the same tokens.
    /// </summary>
    public static class TokenDefinitionProvider
    {
        /// <summary>
        /// Only "1" or "2" passes. "3", "1.0", null and text that is not a number throw
        /// ArgumentException.
        /// </summary>
        public static List<TokenDefinition> GetTokenDefinitions(string languageVersion)
        {
            if (!int.TryParse(languageVersion, out var version) || version < 1 || version > 2)
            {
                throw new ArgumentException($"We do not support the provided language version '{languageVersion}'");
            }

            // The order matters. Comment comes before Division, so "// note" is one comment.
            // Keywords use \b and come before identifiers, so "if" is If while "iffy" is an
            // identifier. Function comes before both identifier kinds, so "abs (" is one Function
            // token. The dotted form comes before the plain one, so "msg.value" stays whole. ">="
            // and "<=" come before ">" and "<", and "<>" comes before "<". Strings have no
            // escapes, so a string cannot hold its own quote character. "-3" becomes Minus
            // followed by NumberLiteral.
            return new List<TokenDefinition>
            {
                new TokenDefinition(TokenType.Comment, @"^//.*"),
                new TokenDefinition(TokenType.If, @"^if\b"),
                new TokenDefinition(TokenType.Then, @"^then\b"),
                new TokenDefinition(TokenType.Do, @"^do\b"),
                new TokenDefinition(TokenType.And, @"^and\b"),
                new TokenDefinition(TokenType.Or, @"^or\b"),
                new TokenDefinition(TokenType.BoolLiteral, @"^(true|false)\b"),
                new TokenDefinition(TokenType.NullLiteral, @"^null\b"),
                new TokenDefinition(TokenType.Function, @"^[a-z_][a-z0-9_]*\s*\("),
                new TokenDefinition(TokenType.MessagePropertyIdentifier, @"^[a-z_][a-z0-9_]*\.[a-z_][a-z0-9_]*"),
                new TokenDefinition(TokenType.ModelPropertyIdentifier, @"^[a-z_][a-z0-9_]*"),
                new TokenDefinition(TokenType.StringLiteral, "^\"[^\"]*\""),
                new TokenDefinition(TokenType.StringLiteral, @"^'[^']*'"),
                new TokenDefinition(TokenType.NumberLiteral, @"^[0-9]+(\.[0-9]+)?"),
                new TokenDefinition(TokenType.GreaterOrEqual, @"^>="),
                new TokenDefinition(TokenType.LessOrEqual, @"^<="),
                new TokenDefinition(TokenType.Different, @"^(!=|<>)"),
                new TokenDefinition(TokenType.Equal, @"^==?"),
                new TokenDefinition(TokenType.Greater, @"^>"),
                new TokenDefinition(TokenType.Less, @"^<"),
                new TokenDefinition(TokenType.Add, @"^\+"),
                new TokenDefinition(TokenType.Minus, @"^-"),
                new TokenDefinition(TokenType.Multiply, @"^\*"),
                new TokenDefinition(TokenType.Division, @"^/"),
                new TokenDefinition(TokenType.OpenParenthesis, @"^\("),
                new TokenDefinition(TokenType.ClosedParenthesis, @"^\)"),
                new TokenDefinition(TokenType.ParameterSeparator, @"^,"),
            };
        }
    }
}

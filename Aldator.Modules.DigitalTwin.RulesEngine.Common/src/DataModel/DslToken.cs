/*
 * Holds one lexed token and sorts it into operator families, so parsing code can ask whether a
 * token is a logical, comparison, arithmetic or assignment operator without listing token types
 * itself. ParsingBlock takes its Position from the token it wraps.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    /// <summary>
    /// One token of a rule's text, with its position (character index) in that text.
    /// </summary>
    public class DslToken
    {
        /// <summary>
        /// Value stays the empty string rather than null.
        /// </summary>
        public DslToken()
        {
        }

        public DslToken(TokenType tokenType, string value, int position)
        {
            TokenType = tokenType;
            Value = value;
            Position = position;
        }

        public TokenType TokenType { get; set; }

        public string Value { get; set; } = string.Empty;

        public int Position { get; set; }

        /// <summary>
        /// Equal counts as both a comparison operator and an assignment operator, so the caller's
        /// context decides which reading applies. OperatorType.None, and any value not listed,
        /// returns false.
        /// </summary>
        public bool IsOperator(OperatorType operatorType)
        {
            switch (operatorType)
            {
                case OperatorType.Logical:
                    return TokenType == TokenType.And || TokenType == TokenType.Or;
                case OperatorType.Comparison:
                    return TokenType == TokenType.Equal || TokenType == TokenType.Different
                        || TokenType == TokenType.Greater || TokenType == TokenType.GreaterOrEqual
                        || TokenType == TokenType.Less || TokenType == TokenType.LessOrEqual;
                case OperatorType.Arithmetic:
                    return TokenType == TokenType.Add || TokenType == TokenType.Minus
                        || TokenType == TokenType.Multiply || TokenType == TokenType.Division;
                case OperatorType.Assignment:
                    return TokenType == TokenType.Equal;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Example: a Greater token with Value "&gt;" at index 4 prints as Greater '&gt;' at 4.
        /// </summary>
        public override string ToString() => $"{TokenType} '{Value}' at {Position}";
    }
}

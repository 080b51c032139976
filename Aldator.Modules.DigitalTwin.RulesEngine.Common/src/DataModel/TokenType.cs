/*
 * Token kinds of the rule language. The tokenizer ends every token list with None and marks text
 * that no definition matches as Invalid.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum TokenType
    {
        /* Reserved words */
        None,

        If,
        Then,
        Do,
        Equal,
        Different,
        Greater,
        Less,
        GreaterOrEqual,
        LessOrEqual,
        Add,
        Minus,
        Multiply,
        Division,
        And,
        Or,
        /// <summary>
        /// A plain name such as temp. A dotted name such as incoming.temp is a
        /// MessagePropertyIdentifier instead.
        /// </summary>
        ModelPropertyIdentifier,

        /* Expression Literals*/
        MessagePropertyIdentifier,

        StringLiteral,
        BoolLiteral,
        NullLiteral,
        NumberLiteral,
        DateTimeLiteral,

        OpenParenthesis,

        ClosedParenthesis,

        Invalid,

        Comment,

        /* Functions */
        ParameterSeparator,
        Function,
        ClosingFunction,
        PossibleFunction
    }
}

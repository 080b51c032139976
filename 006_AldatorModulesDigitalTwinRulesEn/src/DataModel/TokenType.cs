namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum TokenType
    {
        /* Reserved words */
        SequenceTerminator,

        If,
        Then,
        Do,
        Equals,
        NotEquals,
        GreaterThan,
        LowerThan,
        GreaterOrEqualTo,
        LowerOrEqualTo,
        Addition,
        Subtraction,
        Multiplication,
        Division,
        And,
        Or,
        PropertyNameOrAction,

        /* Expression Literals*/
        MessageProperty,

        StringValue,
        BooleanValueTrue,
        BooleanValueFalse,
        NumberValue,
        IntegerValue,

        LeftParenthesis,

        RightParenthesis,

        Invalid,

        CommentSection,

        /* Functions */
        Comma,
        Function,
        FunctionParameterClosingParenthesis
    }
}

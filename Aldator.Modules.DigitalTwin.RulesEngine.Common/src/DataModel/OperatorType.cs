/*
 * Operator families that DslToken.IsOperator tests; None matches no token.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum OperatorType
    {
        Arithmetic,
        Logical,
        Comparison,
        Assignment,
        None
    }
}

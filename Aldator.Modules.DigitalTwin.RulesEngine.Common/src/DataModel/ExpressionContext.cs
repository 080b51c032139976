/*
 * Where an expression sits: in a condition, or in an action or comparison.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum ExpressionContext
    {
        ConditionExpression,
        ActionOrComparison,
        Undefined
    }
}

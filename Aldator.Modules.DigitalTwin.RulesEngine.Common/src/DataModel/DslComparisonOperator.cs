/*
 * Comparison operators with Undefined as the zero default; Assigns is grouped with them.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum DslComparisonOperator
    {
        Undefined,
        Equals,
        NotEquals,
        GreaterThan,
        LowerThan,
        GreaterOrEqualTo,
        LowerOrEqualTo,
        Assigns
    }
}

/*
 * Logical operators that join conditions; Undefined is the zero default.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum DslLogicalOperator
    {
        Undefined,
        And,
        Or
    }
}

/*
 * Arithmetic operators; Undefined is last, so the default value is Add.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum DslArithmeticOperator
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        Undefined
    }
}

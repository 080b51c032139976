namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum OperatorType
    {
        ArithmeticOperator,
        LogicalOperator,
        ComparisonOperator,
        AssignmentOperator,
        Undefined
    }
}

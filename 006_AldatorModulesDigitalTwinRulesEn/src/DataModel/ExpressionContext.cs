namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum ExpressionContext
    {
        Condition,
        Action,
        Undefined
    }
}

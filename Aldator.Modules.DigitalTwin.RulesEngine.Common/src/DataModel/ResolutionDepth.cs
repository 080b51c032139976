/*
 * How far resolution goes: to an expression only, or on to a value.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum ResolutionDepth
    {
        ToExpression,
        ToValue
    }
}

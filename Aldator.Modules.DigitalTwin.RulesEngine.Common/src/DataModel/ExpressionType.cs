/*
 * Kinds of parsed expression node; Undefined comes last for nodes not yet classified.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum ExpressionType
    {
        Arithmetic,
        Comparison,
        Logical,
        Literal,
        Property,
        Action,
        Function,
        Undefined
    }
}

/*
 * Operand kinds the rule language handles, with property references kept apart from literals of
 * each value type.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum DslSupportedType
    {
        NumberProperty,
        StringProperty,
        BooleanProperty,
        StringLiteral,
        NumberLiteral,
        BooleanLiteral,
        DateProperty,
        NotDefined,
        NullLiteral
    }
}

namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    /// <summary>
    /// A simple operand of a rule: either a property (instance property, or message property as
    /// "Incoming.Name") or a literal value.
    /// </summary>
    public class DslOperand
    {
        public string PropertyName { get; set; }

        public string LiteralValue { get; set; }

        public DslSupportedType Type { get; set; } = DslSupportedType.NotDefined;

        public bool IsProperty() => !string.IsNullOrEmpty(PropertyName);

        public bool IsLiteral() => !IsProperty();

        public override string ToString() => IsProperty() ? PropertyName : LiteralValue;
    }
}

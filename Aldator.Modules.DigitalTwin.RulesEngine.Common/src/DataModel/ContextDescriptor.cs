namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using Aldator.Modules.DigitalTwin.Abstractions;

    /// <summary>
    /// What an expression or a built-in function runs against: the twin instance, the host's
    /// processing context and the properties of the message being processed (if any).
    /// </summary>
    public class ContextDescriptor
    {
        public RuleBasedDigitalTwinModel DigitalTwinInstance { get; set; }

        public ProcessingContext<RuleBasedDigitalTwinModel> ProcessingContext { get; set; }

        public ModelPropertyCollection IncomingProperties { get; set; } = new ModelPropertyCollection();
    }
}

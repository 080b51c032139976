namespace Aldator.Modules.DigitalTwin.RulesEngine.Common
{
    using System;
    using System.Collections.Generic;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

    /// <summary>
    /// A message to or from a rule-based twin: named property values and the time the message was
    /// created at its source. A message without properties only initializes the twin (starts its timers).
    /// </summary>
    public class RuleBasedTwinMessage
    {
        public RuleBasedTwinMessage()
        {
        }

        public RuleBasedTwinMessage(RuleBasedModelDefinition? modelDefinition, DateTimeOffset originationTimestamp)
            : this(modelDefinition, originationTimestamp, false)
        {
        }

        /// <param name="createPropertiesFromModel">When true, the message gets one property (with its
        /// default value) for each incoming message property of the model definition.</param>
        public RuleBasedTwinMessage(RuleBasedModelDefinition? modelDefinition, DateTimeOffset originationTimestamp, bool createPropertiesFromModel)
        {
            OriginationTimestamp = originationTimestamp;
            if (createPropertiesFromModel && modelDefinition?.MessagePropertiesDefinition?.Incoming != null)
            {
                foreach (var property in modelDefinition.MessagePropertiesDefinition.Incoming)
                {
                    Properties[property.Name] = ModelPropertyObject.CreateNewPropertyObject(property.Type);
                }
            }
        }

        public Dictionary<string, ModelPropertyObject> Properties { get; set; } = new Dictionary<string, ModelPropertyObject>();

        public DateTimeOffset OriginationTimestamp { get; set; } = DateTimeOffset.MinValue;

        public bool IsInitializationMessage() => Properties == null || Properties.Count == 0;
    }
}

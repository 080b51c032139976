namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A named set of properties (instance properties, or message properties as "Incoming.Name")
    /// that functions send, store, log or add to event lists together.
    /// </summary>
    public class DataCollectionDefinition
    {
        public string Name { get; set; } = string.Empty;

        public List<string> PropertiesToTrack { get; set; } = new List<string>();

        public static ModelPropertyObject GetProperty(string name, ModelPropertyCollection instance, ModelPropertyCollection overrides)
        {
            return GetProperty(name, instance, overrides, null);
        }

        /// <summary>
        /// Gets a property's value for a data collection: an override set during the current rule
        /// comes first, then the incoming message's property ("Incoming.Name"), then the instance property.
        /// </summary>
        public static ModelPropertyObject GetProperty(string name, ModelPropertyCollection instance, ModelPropertyCollection overrides, ModelPropertyCollection incoming)
        {
            if (overrides?.Properties != null && overrides.Properties.TryGetValue(name, out var overridden))
            {
                return overridden;
            }

            var prefix = MessageTypes.Incoming + ".";
            if (name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
            {
                var messagePropertyName = name.Substring(prefix.Length);
                if (incoming?.Properties != null && incoming.Properties.TryGetValue(messagePropertyName, out var messageProperty))
                {
                    return messageProperty;
                }

                throw new Exception($"The message property '{messagePropertyName}' is not part of the incoming message.");
            }

            if (instance?.Properties != null && instance.Properties.TryGetValue(name, out var instanceProperty))
            {
                return instanceProperty;
            }

            throw new Exception($"The property '{name}' is not an instance property.");
        }
    }
}

/*
 * Describes a rule-based twin model as JSON: its instance and message properties; its message,
 * simulation and timer rules; event lists, data collections, anomaly detection settings and
 * machine-learning data. Every list starts empty and the strings start empty, so a model built in
 * code has no null members unless one is assigned. The static helpers deserialize a JSON model
 * with Newtonsoft.Json and reduce a property list to a map from property name to type text.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using Aldator.Modules.Common;

    public class RuleBasedModelDefinition
    {
        public string ModelName { get; set; } = string.Empty;

        public string LanguageVersion { get; set; } = string.Empty;

        public List<ModelPropertyDefinition> InstancePropertyDefinitions { get; set; } = new List<ModelPropertyDefinition>();

        public MessagePropertiesDefinition MessagePropertiesDefinition { get; set; } = new MessagePropertiesDefinition();

        public List<ModelRule> MessageRules { get; set; } = new List<ModelRule>();

        public List<ModelRule> SimulationRules { get; set; } = new List<ModelRule>();

        public List<RulesEngineTimerDefinition> TimerDefinitions { get; set; } = new List<RulesEngineTimerDefinition>();

        public List<EventListDefinition> EventListDefinitions { get; set; } = new List<EventListDefinition>();

        public List<DataCollectionDefinition> DataCollectionDefinitions { get; set; } = new List<DataCollectionDefinition>();

        public List<PropertyAnomalyDetectionDefinition> PropertyAnomalyDetectionDefinitions { get; set; } = new List<PropertyAnomalyDetectionDefinition>();

        public List<DataCollectionAnomalyDetectionDefinition> DataCollectionAnomalyDetectionDefinitions { get; set; } = new List<DataCollectionAnomalyDetectionDefinition>();

        public List<MachineLearningTrainedAlgorithmInfo> MachineLearningTrainedAlgorithmInfos { get; set; } = new ();

        public List<MachineLearningAlgorithmRetrainingSettings> MachineLearningAlgorithmRetrainingSettings { get; set; } = new ();

        public string AzureDigitalTwinModelName { get; set; } = string.Empty;


        /// <summary>
        /// Returns an empty map for null or empty text and for a JSON null; malformed JSON throws
        /// from the deserializer.
        /// </summary>
        public static Dictionary<string, string> GetRulesEngineProperties(string jsonModel)
        {
            if (!string.IsNullOrEmpty(jsonModel))
            {
                var ruleModel = JsonConvert.DeserializeObject<RuleBasedModelDefinition>(jsonModel);
                if (ruleModel != null)
                {
                    return GetProperties(ruleModel.InstancePropertyDefinitions, false);
                }
            }

            return new Dictionary<string, string>();
        }

        public static Dictionary<string, string> GetRulesEngineMessageProperties(string jsonModel)
        {
            if (string.IsNullOrEmpty(jsonModel))
            {
                return new Dictionary<string, string>();
            }

            var ruleModel = JsonConvert.DeserializeObject<RuleBasedModelDefinition>(jsonModel);
            // The null check covers JSON that sets this member to null explicitly, which replaces
            // the empty object from the initializer.
            if (ruleModel != null
                && ruleModel.MessagePropertiesDefinition != null)
            {
                return GetProperties(ruleModel.MessagePropertiesDefinition.Incoming, false);
            }
            
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Maps each property to "number", "boolean" or "string", with numbers written as "double"
        /// when isForCsv is true. DateTimeString and NotDefined properties are left out. Example:
        /// temp as Number and ts as DateTimeString give {temp: number}, or {temp: double} for CSV.
        /// A repeated name throws from Dictionary.Add, and a null list gives an empty map.
        /// </summary>
        public static Dictionary<string, string> GetProperties(List<ModelPropertyDefinition> properties, bool isForCsv)
        {
            var result = new Dictionary<string, string>();
            if (properties != null)
            {
                foreach (var instanceProperty in properties)
                {
                    string propertyType = null;
                    switch (instanceProperty.Type)
                    {
                        case ModelPropertyType.Number:
                            propertyType = isForCsv ? "double" : "number";
                            break;

                        case ModelPropertyType.Boolean:
                            propertyType = "boolean";
                            break;

                        case ModelPropertyType.String:
                            propertyType = "string";
                            break;

                        // Matched only to keep dates out of the map; NotDefined falls through the
                        // switch with the same result.
                        case ModelPropertyType.DateTimeString:
                            break;
                    }

                    if (propertyType != null)
                    {
                        result.Add(instanceProperty.Name, propertyType);
                    }
                }
            }
            return result;
        }
    }
}

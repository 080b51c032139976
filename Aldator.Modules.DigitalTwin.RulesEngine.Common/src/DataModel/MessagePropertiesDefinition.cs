/*
 * Lists the property definitions of incoming messages, which
 * RuleBasedModelDefinition.GetRulesEngineMessageProperties reads.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    public class MessagePropertiesDefinition
    {
        /// <summary>
        /// DataMember gives the member the name "incoming" for serializers that honor the
        /// attribute.
        /// </summary>
        [DataMember(Name = "incoming")]
        public List<ModelPropertyDefinition> Incoming { get; set; } = new List<ModelPropertyDefinition>();
    }
}

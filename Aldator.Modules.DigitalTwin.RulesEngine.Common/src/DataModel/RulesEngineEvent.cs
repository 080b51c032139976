/*
 * A timestamped set of named property values. It maps to JSON through Newtonsoft.Json attribute
 * names and also implements ISerializable. The ISerializable path writes the timestamp plus one
 * entry per property value and reads them back. Property types aren't kept, so every restored
 * property has type NotDefined.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common;
    using System.Runtime.Serialization;
    using Newtonsoft.Json.Linq;

    [JsonObject]
    public class RulesEngineEvent : ISerializable
    {
        [JsonProperty(PropertyName = "eventTimeStamp")]

        public DateTime EventTimeStamp { get; set; }

        [JsonProperty(PropertyName = "properties")]
        public Dictionary<string, ModelPropertyObject> Properties { get; set; }

        /// <summary>
        /// Without a given time, the event is stamped with the minimum date in UTC.
        /// </summary>
        public RulesEngineEvent()
        {
            this.Properties = new Dictionary<string, ModelPropertyObject>();
            this.EventTimeStamp = DateTimeOffset.MinValue.UtcDateTime;
        }

        public RulesEngineEvent(DateTime creationTime)
        {
            this.EventTimeStamp = creationTime;
            this.Properties = new Dictionary<string, ModelPropertyObject>();
        }

        private RulesEngineEvent(SerializationInfo info, StreamingContext context)
        {
            this.DeserializeObject(info);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            this.SerializeObject(info);
        }

        private void SerializeObject(SerializationInfo info)
        {
            info.AddValue(nameof(this.EventTimeStamp), this.EventTimeStamp);
            foreach (var prop in this.Properties)
            {
                // Only each property's Value text is written, keyed by property name. Property
                // names must therefore differ from EventTimeStamp, since AddValue rejects a name
                // that was already added.
                info.AddValue(prop.Key, JToken.FromObject(prop.Value.Value));
            }
        }

        private void DeserializeObject(SerializationInfo info)
        {
            this.Properties = new Dictionary<string, ModelPropertyObject>();
            // The timestamp is read back as text and parsed; if parsing fails, the field keeps the
            // zero DateTime.
            if (DateTime.TryParse(info.GetString(nameof(this.EventTimeStamp)), out DateTime timeStamp))
            {
                this.EventTimeStamp = timeStamp;
            }

            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Skips the timestamp entry by a case-insensitive name match; every other entry
                // becomes a NotDefined property that holds the entry's value as text.
                if (enumerator.Name.ToLower() != nameof(this.EventTimeStamp).ToLower())
                {
                    this.Properties.Add(enumerator.Name, ModelPropertyObject.CreateNewPropertyObject(ModelPropertyType.NotDefined, enumerator.Value));
                }
            }
        }
    }
}
